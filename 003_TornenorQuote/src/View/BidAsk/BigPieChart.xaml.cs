/*
 * Defines buy, sell and other deal sides, each tagged with a Description attribute.
 */
namespace Tornenor.Quote.View.BidAsk
{
    public enum DealType
    {
        [System.ComponentModel.Description("B")]
        Buy,
        [System.ComponentModel.Description("S")]
        Sell,
        [System.ComponentModel.Description("")]
        Other
    }
}
