/*
 * String keys that name the columns of the quote table; QuoteRow looks up each cell by these
 * names, so every key it reads must also be an entry in the owning QuoteList's ColumNames.
 */
namespace Tornenor.Quote.View.QuoteGroup
{
	public class QuoteListConst
	{
		public const string Symbol = "Quote_Symbol";
		public const string Name = "Quote_Name";
		public const string New = "Quote_New";
		public const string Increase = "Quote_Increase";
		public const string Current = "Quote_Current";
		public const string Bid = "Quote_Bid";
		public const string Bidsize = "Quote_BidSize";
		public const string Ask = "Quote_Ask";
		public const string Asksize = "Quote_AskSize";

		/// <summary>
		/// The indexer in QuoteRow throws KeyNotFoundException for any key here that is not among
		/// QuoteList.ColumNames when the row is built.
		/// </summary>
		public const string Total = "Quote_Total";
		public const string Amount = "Quote_Amount";
		public const string Risefall = "Quote_Risefall";
		public const string Turnover = "Quote_Turnover";
		public const string Open = "Quote_Open";
		public const string High = "Quote_High";
		public const string Low = "Quote_Low";
		public const string Preclose = "Quote_Preclose";
		public const string QuantityRatio = "Quote_QuantityRatio";
		public const string Amplitude = "Quote_Amplitude";
		public const string Avgprice = "Quote_Avgprice";
		public const string CurrencyMarketValue = "Quote_CurrencyMarketValue";
		public const string TotalMarketValue = "Quote_TotalMarketValue";

		public const string CurrencyShare = "Quote_CurrencyShare";
		public const string TotalShare = "Quote_TotalShare";
	}
}
