/*
 * One row of the quote table, holding one QuoteCell per column of the owning QuoteList. The
 * constructor builds the cells in column order, keeping them both in a list and in a map by column
 * name. Init sizes the row, lays out the cells through InitPos and fills previous close. GotTick
 * refills the cells from a tick plus the security's fixed figures, then asks the whole QuoteList
 * to repaint. Cell positions depend on QuoteList.BeginRowId and the column arrays at the moment
 * InitPos runs, so they stay unchanged until it runs again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.QuoteGroup
{
	/// <summary>
	/// 行情表格一行的UI封装
	/// </summary>
	public class QuoteRow : Control
	{
		/// <summary>
		/// 所有列的数据映射
		/// </summary>
		private readonly Dictionary<string, QuoteCell> _columnCellMap = new Dictionary<string, QuoteCell>();
		/// <summary>
		/// 所有列数据
		/// </summary>
		private readonly List<QuoteCell> _quoteCellList;

		#region Property
		/// <summary>
		/// 关联的证券
		/// </summary>
		public Security RelatedSecurity { get; set; }
		/// <summary>
		/// 这是所属列表中的第几行
		/// </summary>
		public int RowId { get; set; }
		/// <summary>
		/// 所属行情表格
		/// </summary>
		private QuoteList QuoteList { get; set; }
		/// <summary>
		/// 索引器，可以直接通过名字拿到具体的某个列数据
		/// </summary>
		/// <param name="columnname">列名称</param>
		/// <returns>列对象</returns>
		public QuoteCell this[string columnname]
		{
			get
			{
				// Dictionary lookup: a name not in ColumNames at construction time throws
				// KeyNotFoundException instead of returning null.
				return _columnCellMap[columnname];
			}
		}
		/// <summary>
		/// 当前行起点纵坐标
		/// </summary>
		public double _posY { set; get; }
		/// <summary>
		/// 表格总宽度
		/// </summary>
		public double realWidth { set; get; }
		#endregion

		#region Constructor
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="quoteList">行情表格</param>
		/// <param name="security">关联的证券</param>
		/// <param name="rowId">在行情表格中的序号</param>
		public QuoteRow(QuoteList quoteList, Security security, int rowId)
		{
			this.QuoteList = quoteList;
			RelatedSecurity = security;
			RowId = rowId;
			_posY = 0;
			_quoteCellList = new List<QuoteCell>();
			// The list keeps ColumNames order, so index i lines up with IsColumnShow(i),
			// ColumnStartX[i] and ColumnWidth[i]. A duplicate column name makes Dictionary.Add
			// throw ArgumentException.
			for (int i = 0; i < this.QuoteList.ColumNames.Length; i++)
			{
				QuoteCell cell = new QuoteCell(quoteList, this.QuoteList.ColumNames[i], security);
				_quoteCellList.Add(cell);
				_columnCellMap.Add(this.QuoteList.ColumNames[i], cell);
			}
		}
		#endregion

		#region Function

		/// <summary>
		/// 初始化行，计算每一列数据的位置
		/// </summary>
		public void Init(double width)
		{
			Width = width;
			// 28 is the same row height InitPos uses for row spacing and cell height.
			Height = 28;
			InitPos();

			// Previous close comes from the security rather than a tick, so it is filled here;
			// GotTick never writes this cell.
			this[QuoteListConst.Preclose].Value = (decimal)RelatedSecurity.PrevClose;
			this[QuoteListConst.Preclose].ValueStr = QuoteUtil.GetPrice(RelatedSecurity.PrevClose, RelatedSecurity.Decimals, true);
			this[QuoteListConst.Preclose].FontBrush = CoreResource.FindRsource("QuoteValueBrush") as Brush;
		}

		/// <summary>
		/// 初始化位置信息
		/// </summary>
		public void InitPos()
		{
			// Rows are placed relative to the first visible row, e.g. ContentRect.Y 30, BeginRowId
			// 10, RowId 12 gives 30 + 2 * 28 = 86. A row with RowId below BeginRowId lands above
			// ContentRect.Y.
			_posY = QuoteList.ContentRect.Y + (RowId - QuoteList.BeginRowId) * 28;
			realWidth = 0;
			for (int i = 0; i < _quoteCellList.Count; i++)
			{
				// Hidden columns keep whatever CellRect they had and add nothing to realWidth.
				if (!QuoteList.IsColumnShow(i))
				{
					continue;
				}
				// Width is taken by absolute value, so a negative stored width still gives a
				// positive rectangle and a positive contribution to realWidth.
				_quoteCellList[i].CellRect = new Rect(QuoteList.ColumnStartX[i], _posY, Math.Abs(QuoteList.ColumnWidth[i]), 28);
				realWidth = realWidth + Math.Abs(QuoteList.ColumnWidth[i]);
			}
		}

		/// <summary>
		/// 当前这行是否有单元格有变颜色
		/// </summary>
		/// <returns></returns>
		public bool HasCellColorChange()
		{
			foreach (var item in _quoteCellList)
			{
				// Stops at the first cell that reports a change.
				if (item.HasCellColorChange())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 鼠标是否在名字这个格子里面
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public bool IsInMarkedPos(Point pos)
		{
			return this[QuoteListConst.Name].IsInMarkedPos(pos);
		}

		/// <summary>
		/// 获取标红的数据
		/// </summary>
		/// <returns></returns>
		public string GetMarkedText()
		{
			return this[QuoteListConst.Name].GetMarkedText();
		}

		/// <summary>
		/// 重置数据
		/// </summary>
		public void ResetRow()
		{
			foreach (var item in _quoteCellList)
			{
				item.ResetCell();
			}
		}

		/// <summary>
		/// 重绘方法
		/// </summary>
		/// <param name="dc">drawing context</param>
		public void Draw(DrawingContext dc)
		{
			for (int i = 0; i < _quoteCellList.Count; i++)
			{
				if (QuoteList.IsColumnShow(i))
				{
					// Skips hidden columns, matching the cells InitPos lays out.
					_quoteCellList[i].Draw(dc);
				}
			}
		}

		/// <summary>
		/// 收到行情推送之后，重新画
		/// </summary>
		/// <param name="tick">推送的tick</param>
		/// <param name="isAutoPush">是否是主推推送</param>
		public void GotTick(Tick tick, bool isAutoPush)
		{
			if (tick == null)
			{
				// A null tick leaves every cell unchanged and triggers no repaint.
				return;
			}
			// Lookups use "as", so a missing or differently typed resource yields a null brush.
			SolidColorBrush yellowBrush = CoreResource.FindRsource("QuoteValueYellowBrush") as SolidColorBrush;
			Brush qutoteValueBrush = CoreResource.FindRsource("QuoteValueBrush") as Brush;

			this[QuoteListConst.New].IsAutoPush = isAutoPush;
			// Each (decimal) cast of a double throws OverflowException for NaN, infinity or a
			// magnitude beyond decimal range.
			this[QuoteListConst.New].Value = (decimal)tick.NewPrice;
			this[QuoteListConst.New].ValueStr = QuoteUtil.GetPrice(tick.NewPrice, RelatedSecurity.Decimals, true);
			this[QuoteListConst.New].FontBrush = QuoteUtil.GetPriceColor(tick.NewPrice, RelatedSecurity.PrevClose);

			// E.g. NewPrice 10.5 and PrevClose 10 give 0.5; a NewPrice of zero or below gives 0
			// and the text "--".
			this[QuoteListConst.Risefall].Value = tick.NewPrice > 0 ? ((decimal)(tick.NewPrice - RelatedSecurity.PrevClose)) : 0;
			this[QuoteListConst.Risefall].ValueStr = tick.NewPrice > 0 ? QuoteUtil.GetPrice(tick.NewPrice - RelatedSecurity.PrevClose, RelatedSecurity.Decimals, false) : "--";
			this[QuoteListConst.Risefall].FontBrush = QuoteUtil.GetPriceColor(tick.NewPrice, RelatedSecurity.PrevClose);

			this[QuoteListConst.Increase].IsAutoPush = isAutoPush;
			if (tick.NewPrice > 0 && RelatedSecurity.PrevClose > 0)
			{
				// E.g. (10.5 - 10) / 10 * 100 = 5. The guard leaves Value null when either price
				// is not positive, so nothing divides by zero.
				this[QuoteListConst.Increase].Value = (decimal)((tick.NewPrice - RelatedSecurity.PrevClose) / RelatedSecurity.PrevClose * 100);
			}
			else
			{
				this[QuoteListConst.Increase].Value = null;
			}			
			this[QuoteListConst.Increase].ValueStr = QuoteUtil.GetPriceRiseDownPer(tick.NewPrice, RelatedSecurity.PrevClose, "0.00");
			this[QuoteListConst.Increase].FontBrush = QuoteUtil.GetPriceColor(tick.NewPrice, RelatedSecurity.PrevClose);

			this[QuoteListConst.Current].IsAutoPush = isAutoPush;
			this[QuoteListConst.Current].Value = (decimal)tick.CurrentByHand;
			this[QuoteListConst.Current].ValueStr = QuoteUtil.GetHand(tick.CurrentByHand);
			this[QuoteListConst.Current].FontBrush = yellowBrush;

			this[QuoteListConst.Bid].Value = (decimal)tick.BuyPrice1;
			this[QuoteListConst.Bid].ValueStr = QuoteUtil.GetPrice(tick.BuyPrice1, RelatedSecurity.Decimals, true);
			this[QuoteListConst.Bid].FontBrush = QuoteUtil.GetPriceColor(tick.BuyPrice1, RelatedSecurity.PrevClose);

			// One brush is shared by both size columns.
			Brush valueBrushBlue = DrawingColors.GetBrush(DrawingColors.QuoteValueBlue);

			this[QuoteListConst.Bidsize].Value = (decimal)tick.BuyCount1;
			this[QuoteListConst.Bidsize].ValueStr = QuoteUtil.DealCount(tick.BuyCount1, 0, "--");
			this[QuoteListConst.Bidsize].FontBrush = valueBrushBlue;

			this[QuoteListConst.Ask].Value = (decimal)tick.SellPrice1;
			this[QuoteListConst.Ask].ValueStr = QuoteUtil.GetPrice(tick.SellPrice1, RelatedSecurity.Decimals, true);
			this[QuoteListConst.Ask].FontBrush = QuoteUtil.GetPriceColor(tick.SellPrice1, RelatedSecurity.PrevClose);

			this[QuoteListConst.Asksize].Value = (decimal)tick.SellCount1;
			this[QuoteListConst.Asksize].ValueStr = QuoteUtil.DealCount(tick.SellCount1, 0, "--");
			this[QuoteListConst.Asksize].FontBrush = valueBrushBlue;

			this[QuoteListConst.Total].Value = (decimal)tick.TotalByHand;
			this[QuoteListConst.Total].ValueStr = QuoteUtil.DealCount(tick.TotalByHand, 0, "0");
			this[QuoteListConst.Total].FontBrush = qutoteValueBrush;

			this[QuoteListConst.Amount].Value = (decimal)tick.TotalAmount;
			this[QuoteListConst.Amount].ValueStr = QuoteUtil.GetTotalMoney(tick.TotalAmount, 1, "0");
			this[QuoteListConst.Amount].FontBrush = yellowBrush;

            if (Math.Abs(RelatedSecurity.CurrencyShare) > 0)
            {
                // Percent of currency shares traded, e.g. Total 5,000,000 over CurrencyShare
                // 100,000,000 gives 5, passed to FormatPriceDouble with 2. With zero shares, Value
                // is null.
                this[QuoteListConst.Turnover].Value = (decimal)CommonUtil.FormatPriceDouble(tick.Total / RelatedSecurity.CurrencyShare * 100, 2);
            }
            else
            {
                this[QuoteListConst.Turnover].Value = null;
            }
			this[QuoteListConst.Turnover].ValueStr = QuoteUtil.GetHuanShou(RelatedSecurity.CurrencyShare, tick.Total, "0.00");
			this[QuoteListConst.Turnover].FontBrush = yellowBrush;

			// A zero Time or FiveDayVol leaves Value null and avoids dividing by zero.
			if (tick.Time == 0 || RelatedSecurity.FiveDayVol == 0)
			{
                this[QuoteListConst.QuantityRatio].Value = null;
			}
			else
			{
                // The 240d literal makes the arithmetic double, e.g. TotalByHand 60,000 * 240 /
                // FiveDayVol 120,000 / Time 120 = 1. The text below passes the same 240 to
                // GetLiangBi.
                this[QuoteListConst.QuantityRatio].Value = (decimal)CommonUtil.FormatPriceDouble(tick.TotalByHand * 240d / RelatedSecurity.FiveDayVol / tick.Time, 2);
			}
            this[QuoteListConst.QuantityRatio].ValueStr = QuoteUtil.GetLiangBi(RelatedSecurity.FiveDayVol, (int)tick.Time, tick.TotalByHand, 240, "--");
            this[QuoteListConst.QuantityRatio].FontBrush = qutoteValueBrush;

            if (Math.Abs(RelatedSecurity.PrevClose) > 0)
            {
                // E.g. high 11, low 10, PrevClose 10 gives 10.
                this[QuoteListConst.Amplitude].Value = (decimal)((tick.MaxPrice - tick.MinPrice) / RelatedSecurity.PrevClose * 100);
            }
            else
            {
                this[QuoteListConst.Amplitude].Value = null;
            }
			this[QuoteListConst.Amplitude].ValueStr = QuoteUtil.GetZF(tick.MaxPrice, tick.MinPrice, RelatedSecurity.PrevClose, "0.00");
			this[QuoteListConst.Amplitude].FontBrush = qutoteValueBrush;
						
			// In this branch only Value is cleared; ValueStr and FontBrush keep whatever they held
			// before.
			if (RelatedSecurity.IsIndex() || tick.Total == 0)
			{
				this[QuoteListConst.Avgprice].Value = null;
			}
			else
			{
				// E.g. TotalAmount 1,050,000 over Total 100,000 gives 10.5.
				double avgPrice = CommonUtil.FormatPriceDouble(tick.TotalAmount / tick.Total, 2);
				this[QuoteListConst.Avgprice].Value = (decimal)avgPrice;
				this[QuoteListConst.Avgprice].ValueStr = QuoteUtil.GetPrice(avgPrice, RelatedSecurity.Decimals, true);
				this[QuoteListConst.Avgprice].FontBrush = QuoteUtil.GetPriceColor(avgPrice, RelatedSecurity.PrevClose);
			}

			this[QuoteListConst.Open].Value = (decimal)tick.Open;
			this[QuoteListConst.Open].ValueStr = QuoteUtil.GetPrice(tick.Open, RelatedSecurity.Decimals, true);
			this[QuoteListConst.Open].FontBrush = QuoteUtil.GetPriceColor(tick.Open, RelatedSecurity.PrevClose);

			this[QuoteListConst.High].Value = (decimal)tick.MaxPrice;
			this[QuoteListConst.High].ValueStr = QuoteUtil.GetPrice(tick.MaxPrice, RelatedSecurity.Decimals, true);
			this[QuoteListConst.High].FontBrush = QuoteUtil.GetPriceColor(tick.MaxPrice, RelatedSecurity.PrevClose);

			this[QuoteListConst.Low].Value = (decimal)tick.MinPrice;
			this[QuoteListConst.Low].ValueStr = QuoteUtil.GetPrice(tick.MinPrice, RelatedSecurity.Decimals, true);
			this[QuoteListConst.Low].FontBrush = QuoteUtil.GetPriceColor(tick.MinPrice, RelatedSecurity.PrevClose);

			// Share counts come from the security, not the tick, but are rewritten on every tick.
			this[QuoteListConst.CurrencyShare].Value = (decimal)RelatedSecurity.CurrencyShare;
			this[QuoteListConst.CurrencyShare].ValueStr = QuoteUtil.DealMoney(RelatedSecurity.CurrencyShare, "--");
			this[QuoteListConst.CurrencyShare].FontBrush = qutoteValueBrush;

			this[QuoteListConst.TotalShare].Value = (decimal)RelatedSecurity.TotalShare;
			this[QuoteListConst.TotalShare].ValueStr = QuoteUtil.DealMoney(RelatedSecurity.TotalShare, "--");
			this[QuoteListConst.TotalShare].FontBrush = qutoteValueBrush;

			// Market value is the latest price times share count, e.g. 10.5 * 100,000,000 =
			// 1,050,000,000.
			this[QuoteListConst.CurrencyMarketValue].Value = (decimal)(tick.NewPrice * RelatedSecurity.CurrencyShare);
			this[QuoteListConst.CurrencyMarketValue].ValueStr = QuoteUtil.GetTotalMoney(tick.NewPrice * RelatedSecurity.CurrencyShare, 1, "--");
			this[QuoteListConst.CurrencyMarketValue].FontBrush = yellowBrush;

			this[QuoteListConst.TotalMarketValue].Value = (decimal)(tick.NewPrice * RelatedSecurity.TotalShare);
			this[QuoteListConst.TotalMarketValue].ValueStr = QuoteUtil.GetTotalMoney(tick.NewPrice * RelatedSecurity.TotalShare, 1, "--");
			this[QuoteListConst.TotalMarketValue].FontBrush = yellowBrush;

			// Repaints the whole owning list rather than just this row.
			QuoteList.InvalidateVisual();
		}
		#endregion
	}

}
