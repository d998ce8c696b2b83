/*
 * Shows market quote lists as tabs, one QuoteList per market type, and only one sits in the grid
 * at a time. Init builds the lists from the quote cache and the portfolio and fills the horizontal
 * menu. Picking a menu entry, by click, Tab or a Switch method, calls ShowQuoteList, which sets
 * CurQuoteList. Ticks go to every list on the UI thread, while repaint messages, the context menu,
 * keys and Excel export act only on CurQuoteList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Base.Core;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Util;

namespace Tornenor.Quote.View.QuoteGroup
{
    public partial class QuoteGroup
    {
        /// <summary>
        /// The list now in the grid, or null when the chosen type has no list; every action below
        /// checks it or reads from it.
        /// </summary>
        private QuoteList CurQuoteList { get; set; }
        /// <summary>
        /// Menu texts in display order, so an entry's position is the value _curMenuIndex holds.
        /// </summary>
        private List<string> menuList;
        /// <summary>
        /// Position in menuList of the selected entry, kept so Tab can step to the next one.
        /// </summary>
        private int _curMenuIndex;

        /// <summary>
        /// One QuoteList per market type; Init fills it, and every method that indexes the
        /// Portfolio entry directly needs Init to have run first.
        /// </summary>
        public Dictionary<UInt16, QuoteList> QuoteGroupDic;
        public QuoteGroup()
        {
            // HideToolTip runs here so the tooltip starts closed and collapsed.
            InitializeComponent();
            HideToolTip();
            // Made focusable so the mouse handlers can take focus, which lets OnPreviewKeyDown
            // receive keys.
            Focusable = true;
            QuoteGroupDic = new Dictionary<UInt16, QuoteList>();
            horizontalMenu.MenuLength = 75;
            menuList = new List<string>();

            // Selecting a menu entry, from a click or from the Select calls in this class, ends in
            // ShowQuoteList.
            horizontalMenu.MenuSelected += new HorizontalMenu.MenuSelectedEventHandler(horizontalMenu_MenuSelected);
            MouseEnter += new System.Windows.Input.MouseEventHandler(QuoteGroup_MouseEnter);
            MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(QuoteGroup_MouseLeftButtonDown);
            //添加注册消息
            Messenger.Default.Register<CtrlMessage>(this, (message) =>
            {
                // All five message types below just repaint the visible list, and nothing happens
                // while no list is shown; hidden lists are not repainted here.
                if (CurQuoteList != null)
                {
                    if (message.Type == MessageType.CandleUpdated)
                    {
                        CurQuoteList.InvalidateVisual();
                    }
                    else if (message.Type == MessageType.PriceListUpdated)
                    {
                        CurQuoteList.InvalidateVisual();
                    }
                    else if (message.Type == MessageType.TickUpdated)
                    {
                        CurQuoteList.InvalidateVisual();
                    }
                    else if (message.Type == MessageType.RefreshLinkList)
                    {
                        CurQuoteList.InvalidateVisual();
                    }
                    else if (message.Type == MessageType.RefershTickData)
                    {
                        CurQuoteList.InvalidateVisual();
                    }
                }
            });
        }

        /// <summary>
        /// 设置光标
        /// </summary>
        /// <param name="quoteList"></param>
        /// <param name="rect"></param>
        public void SetSelectRectangle(QuoteList quoteList, Rect rect)
        {
            // Only the visible list may move the cursor rectangle, so hidden lists that report a
            // rect are ignored.
            if (CurQuoteList == quoteList)
            {
                // The rectangle is placed by a top-left margin, so rect.X and rect.Y are offsets
                // from the grid's corner.
                SelectRectangle.Margin = new Thickness(rect.X, rect.Y, 0, 0);
                SelectRectangle.Width = rect.Width;
                SelectRectangle.Height = rect.Height;
            }
        }

        private void QuoteGroup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering takes focus so keys work without a click first.
            if (!IsFocused)
            {
                Focus();
            }
        }

        /// <summary>
        /// 非行情列表区域点击QuoteGroup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void QuoteGroup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click outside the list rows also takes focus, for the same key handling.
            if (!IsFocused)
            {
                Focus();
            }
        }

        #region tooltip

        public void ShowToolTip(string content)
        {
            _toolTip.IsOpen = true;
            _toolTip.Visibility = Visibility.Visible;
            _toolTip.Content = content;
        }

        public void HideToolTip()
        {
            _toolTip.IsOpen = false;
            _toolTip.Visibility = Visibility.Collapsed;
        }

        #endregion     

        /// <summary>
        /// Maps a market type to its menu text, and these same strings are matched in
        /// horizontalMenu_MenuSelected, so the two must stay in step; unknown types get a generic
        /// label.
        /// </summary>
        private string GetMenuTextByType(ushort type)
        {
            switch (type)
            {
                case (ushort)MarketType.Sh:
                    return "份额行情";
                case (ushort)MarketType.Sp:
                    return "单品行情";
                case (ushort)MarketType.Index:
                    return "指数行情";
                case (ushort)MarketType.Portfolio:
                    return "自选行情";
                default:
                    return "新行情";
            }
        }

        /// <summary>
        /// Linear search for the text's position; a text not in menuList, such as the default
        /// label, gives 0.
        /// </summary>
        private int GetMenuIndex(string text)
        {
            for (int i = 0; i < menuList.Count; ++i)
            {
                if (menuList[i] == text)
                {
                    return i;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Clear runs first so a second Init starts empty; without it Dictionary.Add would throw on
        /// the repeated market keys.
        /// </summary>
        public void Init()
        {
            Clear();

            // The loop makes one list per market type in the cache, adds its securities, then
            // calls Init(this) once they are all present.
            foreach (var item in QuoteCacheInstance.Instance().InitSecurities.Keys)
            {
                QuoteList quoteList = new QuoteList();
                quoteList.MarketType = item;
                List<Security> securities = QuoteCacheInstance.Instance().InitSecurities[item];
                foreach (Security s in securities)
                {
                    quoteList.AddSecurity(s);
                }
                QuoteGroupDic.Add(item, quoteList);
                quoteList.Init(this);

                // The Index text is held back here and added after Portfolio, so Index is always
                // the last menu entry.
                if (item != (ushort) MarketType.Index)
                {
                    menuList.Add(GetMenuTextByType(item));
                }
            }

            // The portfolio list is built apart from the cache. The cache keys must not include
            // Portfolio, as Add throws on a duplicate key.
            QuoteList portfolioListList = new QuoteList();
            portfolioListList.MarketType = (ushort) MarketType.Portfolio;
            QuoteGroupDic.Add((ushort) MarketType.Portfolio, portfolioListList);
            IEnumerable<Security> portfolioSecurity = PortfolioManager.Instance().GetPortfolioSecurity();
            foreach (Security s in portfolioSecurity)
            {
                // initNow is false so the portfolio list is set up once, after the loop, and not
                // once per security.
                AddPortfolioSecutiry(s, false);
            }
            portfolioListList.Init(this);
            menuList.Add(GetMenuTextByType((ushort)MarketType.Portfolio));
            menuList.Add(GetMenuTextByType((ushort)MarketType.Index));

            horizontalMenu.Clear();
            horizontalMenu.Add(menuList);
            horizontalMenu.ResetMenu();
            //默认选中行情菜单
            horizontalMenu.Select(menuList[0]);
            _curMenuIndex = 0;
        }

        /// <summary>
        /// 显示行情列表
        /// </summary>
        /// <param name="marketType"></param>
        private void ShowQuoteList(ushort marketType)
        {
            // With more than two children, the first one is taken to be the list shown before and
            // is removed, so only one list sits at index 0.
            if (QuoteGroupGrid.Children.Count > 2)
            {
                QuoteGroupGrid.Children.RemoveAt(0);
            }

            // A type with no list leaves CurQuoteList null, and the key, context menu and export
            // paths then do nothing, or at most change the menu index.
            if (QuoteGroupDic.ContainsKey(marketType))
            {
                CurQuoteList = QuoteGroupDic[marketType];
                QuoteGroupGrid.Children.Insert(0, CurQuoteList);
                Grid.SetRow(CurQuoteList, 0);
            }
            else
            {
                CurQuoteList = null;
            }

            //设置游标
            if (CurQuoteList != null)
            {
                // The newly shown list places its cursor, which reaches SetSelectRectangle now
                // that CurQuoteList matches it.
                CurQuoteList.SetSelectedRect();
            }
        }

        private void horizontalMenu_MenuSelected(string text)
        {
            // Texts must match GetMenuTextByType; any other text shows nothing and clears
            // CurQuoteList.
            switch (text)
            {
                case "份额行情":
                    ShowQuoteList((ushort)MarketType.Sh);
                    break;
                case "单品行情":
                    ShowQuoteList((ushort)MarketType.Sp);
                    break;
                case "自选行情":
                    ShowQuoteList((ushort)MarketType.Portfolio);
                    break;
                case "指数行情":
                    ShowQuoteList((ushort)MarketType.Index);
                    break;
                
            }
            // Set here as well, so clicks, Switch calls and Tab all keep the same index.
            _curMenuIndex = GetMenuIndex(text);
        }
        
        /// <summary>
        /// Each Switch method selects by menu text, so the chosen list appears through the
        /// MenuSelected handler.
        /// </summary>
        public void SwitchToPortfolio()
        {
            horizontalMenu.Select("自选行情");
        }

        public void SwitchToIndex()
        {
            horizontalMenu.Select("指数行情");
        }

        public void SwitchToSecurity()
        {
            horizontalMenu.Select("份额行情");
        }

        public void SwitchToSingleProduct()
        {
            horizontalMenu.Select("单品行情");
        }

        /// <summary>
        /// 根据指定列排序
        /// </summary>
        /// <param name="colname"></param>
        /// <param name="direction"></param>
        public void SortByField(string colname, QuoteList.Direction direction = QuoteList.Direction.Desc)
        {
            // Sorts only the Sh list, whether or not it is the one shown; it does nothing when
            // that list does not exist.
            QuoteList quoteList;
            if (QuoteGroupDic.TryGetValue((ushort)MarketType.Sh, out quoteList))
            {
                quoteList.SortByField(colname, direction);
            }
        }
        public void SortByFieldSp(string colname, QuoteList.Direction direction = QuoteList.Direction.Desc)
        {
            // Same as SortByField, but for the Sp list.
            QuoteList quoteList;
            if (QuoteGroupDic.TryGetValue((ushort)MarketType.Sp, out quoteList))
            {
                quoteList.SortByField(colname, direction);
            }
        }
        /// <summary>
        /// 添加自选项
        /// </summary>
        /// <param name="secutiry"></param>
        public void AddPortfolioSecutiry(Security secutiry, bool initNow = true)
        {
            // The direct indexer throws if Init has not yet made the Portfolio list.
            QuoteGroupDic[(ushort) MarketType.Portfolio].AddSecurity(secutiry);
            // A security that already has a tick passes it on at once, so its row has values
            // without waiting for the next push.
            if (secutiry.CurrentTick != null)
            {                
                QuoteGroupDic[(ushort) MarketType.Portfolio].GotTick(secutiry.CurrentTick,false);
            }
            //非批量添加
            if (initNow)
            {
                // One-off adds set the list up again at once; Init's batch loop passes false and
                // sets it up once at the end.
                QuoteGroupDic[(ushort) MarketType.Portfolio].Init(this);
            }
        }

        /// <summary>
        /// 删除自选
        /// </summary>
        /// <param name="security"></param>
        public void RemovePortfolioSecurity(Security security)
        {
            // Also needs the Portfolio list to exist, as it uses the indexer directly.
            QuoteGroupDic[(ushort)MarketType.Portfolio].RemoveSecurity(security);
        }
        
        /// <summary>
        /// Each list is cleared before the dictionary drops it. The horizontal menu is left as it
        /// is, and Init clears and refills it.
        /// </summary>
        public void Clear()
        {
            foreach (QuoteList list in QuoteGroupDic.Values)
            {
                list.Clear();
            }
            QuoteGroupDic.Clear();
            menuList.Clear();
        }

        /// <summary>
        /// Every list gets each tick, shown or not, so switching tabs shows current prices.
        /// </summary>
        public override void GotTick(Tick tick,bool isAutoPush)
        {
            base.GotTick(tick, isAutoPush);
            //使用DispatcherHelper.CheckBeginInvokeOnUI，同步dispatcher.BeginInvoke可避免magellan的调用顺序
            //需使用MVVM Light Toolkit的DispatcherHelper
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Runs on the UI thread: CheckBeginInvokeOnUI runs at once when already there, and
                // otherwise queues the work to the dispatcher.
                foreach (QuoteList list in QuoteGroupDic.Values)
                {
                    list.GotTick(tick, isAutoPush);
                }               
            });
        }

        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // With no list shown the menu is left unchanged.
            if (CurQuoteList == null)
            {
                return;
            }

            // An empty list or no selected row closes the menu, since each item acts on the
            // current security.
            if (CurQuoteList.GetCount() == 0 || CurQuoteList.GetCurSecurity() == null)
            {
                ContexMenuCandle.IsOpen = false;
                return;
            }

            ContexMenuCandle.IsOpen = true;

            //添加判断，如果是自选，则无添加自选的菜单项
            if (PortfolioManager.Instance().CheckPortfolio(CurQuoteList.GetCurSecurity().Code))
            {
                AddSelfStockItem.IsEnabled = false;
                DeleteSelfStockItem.IsEnabled = true;
            }
            else
            {
                AddSelfStockItem.IsEnabled = true;
                DeleteSelfStockItem.IsEnabled = false;
            }

            // For index securities the F10, tick and price distribution items are hidden.
            if (CurQuoteList.GetCurSecurity().IsIndex())
            {
                F10Item.Visibility = Visibility.Collapsed;
                TickItem.Visibility = Visibility.Collapsed;
                PriceDistributeItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                F10Item.Visibility = Visibility.Visible;
                TickItem.Visibility = Visibility.Visible;
                PriceDistributeItem.Visibility = Visibility.Visible;
            }
        }

        #region ContextMenu-MenuItem Clicked

        /// <summary>
        /// Handles every context menu item by comparing the sender with each named item. All
        /// branches except ExportFileItem and MarkManagerItem read GetCurSecurity(), which
        /// ContextMenu_OnOpened checked when the menu opened.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (CurQuoteList == null)
            {
                return;
            }

            if (sender == F10Item)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.F10ContextMenuClicked,CurQuoteList.GetCurSecurity()));
            }
            else if (sender == TrendItem)
            {
                // The ":sortlist" suffix goes with the code, and the list's sorted securities go
                // to the cache as the linked list.
                OnForwardTrend(CurQuoteList.GetCurSecurity().Code + ":" + "sortlist");
                QuoteCacheInstance.Instance().AddLinkedSecurityList(CurQuoteList.GetSortSecurityList());
            }
            else if (sender == KLineItem)
            {                
                // Same as the trend branch, but forwards to the candle chart, with 0x10 as the
                // second argument.
                OnForwardCandle(CurQuoteList.GetCurSecurity().Code + ":" + "sortlist", 0x10);
                QuoteCacheInstance.Instance().AddLinkedSecurityList(CurQuoteList.GetSortSecurityList());
            }
            else if (sender == TickItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ForwardTickData, new SymbolField()
                                                                   {
                                                                       Symbol = CurQuoteList.GetCurSecurity().Code
                                                                   }));
            }
            else if (sender == PriceDistributeItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ForwardPriceDistribute, new SymbolField()
                                                                    {
                                                                        Symbol = CurQuoteList.GetCurSecurity().Code
                                                                    }));
            }
            else if (sender == MultiPeriodChartItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ForwardMultiPeriodChart, new SymbolField()
                                                                    {
                                                                        Symbol = CurQuoteList.GetCurSecurity().Code
                                                                    }));
            }
            else if (sender == AddSelfStockItem)
            {
                OnAddPortfolio(CurQuoteList.GetCurSecurity().Code);
            }
            else if (sender == DeleteSelfStockItem)
            {
                OnRemovePortfolio(CurQuoteList.GetCurSecurity().Code);
            }
            else if (sender == MarkCodeCancelItem)
            {
                PortfolioManager.Instance().RemoveMarked(CurQuoteList.GetCurSecurity().Code);
            }
            else if (sender == MarkCode1Item)
            {
                // The six mark items pass levels 1 to 6 with empty text; MarkCodeCancelItem
                // removes the mark.
                PortfolioManager.Instance().AddMarked(CurQuoteList.GetCurSecurity().Code, 1, "");
            }
            else if (sender == MarkCode2Item)
            {
                PortfolioManager.Instance().AddMarked(CurQuoteList.GetCurSecurity().Code, 2, "");
            }
            else if (sender == MarkCode3Item)
            {
                PortfolioManager.Instance().AddMarked(CurQuoteList.GetCurSecurity().Code, 3, "");
            }
            else if (sender == MarkCode4Item)
            {
                PortfolioManager.Instance().AddMarked(CurQuoteList.GetCurSecurity().Code, 4, "");
            }
            else if (sender == MarkCode5Item)
            {
                PortfolioManager.Instance().AddMarked(CurQuoteList.GetCurSecurity().Code, 5, "");
            }
            else if (sender == MarkCode6Item)
            {
                PortfolioManager.Instance().AddMarked(CurQuoteList.GetCurSecurity().Code, 6, "");
            }
            else if (sender == MarkCodeTextItem)
            {
                PortfolioManager.Instance().ShowMarkedTextWindow(CurQuoteList.GetCurSecurity());
            }
            else if (sender == MarkManagerItem)
            {
                PortfolioManager.Instance().ShowMarkedManagerWindow();
            }
            else if (sender == ExportFileItem)
            {
                // Export ignores sender and event args, so null is passed.
                OnExport(null, null);
            }
        }
        #endregion

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (CurQuoteList != null)
            {
                // The visible list sees every key first, so its own keys run before the group's
                // keys below.
                CurQuoteList.QuoteList_KeyDown(e);
            }
            switch (e.Key)
            {
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.F5:
                case System.Windows.Input.Key.F8:
                    OpenTrend();
                    e.Handled = true;
                    break;
                case Key.Tab:
                    if (menuList.Count > 0)
                    {
                        // Tab wraps around: with four entries, index 3 goes to (3 + 1) % 4 = 0,
                        // the first entry.
                        _curMenuIndex = (_curMenuIndex + 1) % menuList.Count;
                        horizontalMenu.Select(menuList[_curMenuIndex]);
                    }
                    // Tab is marked handled even with an empty menu, so focus never moves away.
                    e.Handled = true;
                    break;
                case Key.F1:
                    //Tick
                     if (CurQuoteList != null && CurQuoteList.GetCurSecurity() != null)
                    {
                        Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ForwardTickData, new SymbolField()
                        {
                            Symbol = CurQuoteList.GetCurSecurity().Code
                        }));
                        e.Handled = true;
                    }                  
                    break;
                case Key.F2:
                    //幅度分布
                    if (CurQuoteList != null && CurQuoteList.GetCurSecurity() != null)
                    {
                        Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ForwardPriceDistribute, new SymbolField()
                        {
                            Symbol = CurQuoteList.GetCurSecurity().Code
                        }));
                        e.Handled = true;
                    }
                    break;
                case Key.System:
                    //Alt + F10
                    if (e.SystemKey == Key.F10 && CurQuoteList != null && CurQuoteList.GetCurSecurity() != null)
                    {
                        //F10资料
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.F10ContextMenuClicked, CurQuoteList.GetCurSecurity()));
                        e.Handled = true;
                    }                  
                    break;
                // F3 and F4 are matched but do nothing and are not marked handled.
                case Key.F3:
                case Key.F4:
                    break;
            }
        }

        /// <summary>
        /// Shared by Return, F5 and F8; it works like the TrendItem menu branch but first checks
        /// that a security is selected.
        /// </summary>
        public void OpenTrend()
        {
            if (CurQuoteList != null && CurQuoteList.GetCurSecurity() != null)
            {
                OnForwardTrend(CurQuoteList.GetCurSecurity().Code + ":" + "sortlist");
                QuoteCacheInstance.Instance().AddLinkedSecurityList(CurQuoteList.GetSortSecurityList());
            }
        }

        /// <summary>
        /// 返回迭代器
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetSecurityEnumerator()
        {
            // Walks the visible list, or returns null when none is shown.
            if (CurQuoteList != null)
            {
                return CurQuoteList.GetSecurityEnumerator();
            }

            return null;
        }

        public IEnumerator GetSecurityEnumerator(Security security)
        {
            if (security == null)
            {
                return null;
            }
            // Uses the security's CodeType as the market key, so it walks that type's list whether
            // or not it is shown, and throws if no such list exists.
            return QuoteGroupDic[security.CodeType].GetSecurityEnumerator();
        }

        private void OnExport(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            // The proposed file name and the sheet name are the menu text of the visible list.
            fileDialog.FileName = GetMenuTextByType(CurQuoteList.MarketType);
            fileDialog.DefaultExt = ".xls";
            fileDialog.Filter = "Excel Files (*.xls)|*.xls";
            System.Windows.Forms.DialogResult result = fileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string path = fileDialog.FileName;
                System.Data.DataSet dataSet = new System.Data.DataSet("QuoteListDataSet");
                System.Data.DataTable table = new System.Data.DataTable("QuoteListDataTable");
                // Columns are added in ColumNames order, so table.Columns[i] is the column just
                // added. Quote_Name and Quote_Symbol are typed string and the rest double.
                for (int i = 0; i < CurQuoteList.ColumNames.Length; i++)
                {
                    //列名语言切换
                    string columnText = CoreResource.GetString(CurQuoteList.ColumNames[i]);
                    table.Columns.Add(columnText);
                    if (CurQuoteList.ColumNames[i] == "Quote_Name" || CurQuoteList.ColumNames[i] == "Quote_Symbol")
                    {
                        // table.Columns[i] is the column just added, since columns are added in
                        // ColumNames order; name and symbol are strings and all other columns are
                        // double.
                        table.Columns[i].DataType = typeof(string);
                        continue;
                    }
                    table.Columns[i].DataType = typeof(double);

                }

                // One value buffer is reused for each row, filled in ColumNames order to match the
                // table's columns.
                object[] objArr = new object[CurQuoteList.ColumNames.Length];
                foreach (QuoteRow row in CurQuoteList._quoteRowList)
                {
                    for (int i = 0; i < CurQuoteList.ColumNames.Length; i++)
                    {
                        if (CurQuoteList.ColumNames[i] == "Quote_Symbol")
                        {
                            objArr[i] = row.RelatedSecurity.Code;
                        }
                        else if (CurQuoteList.ColumNames[i] == "Quote_Name")
                        {
                            objArr[i] = row.RelatedSecurity.StockName;
                        }
                        else if (CurQuoteList.ColumNames[i] == "Quote_Current"
                        || CurQuoteList.ColumNames[i] == "Quote_BidSize"
                        || CurQuoteList.ColumNames[i] == "Quote_AskSize"
                        || CurQuoteList.ColumNames[i] == "Quote_Total"
                        || CurQuoteList.ColumNames[i] == "Quote_Amount"
                        || CurQuoteList.ColumNames[i] == "Quote_CurrencyShare"
                        || CurQuoteList.ColumNames[i] == "Quote_TotalShare"
                        || CurQuoteList.ColumNames[i] == "Quote_CurrencyMarketValue"
                        || CurQuoteList.ColumNames[i] == "Quote_TotalMarketValue")
                        {
                            // These columns take the raw numeric Value, not the display text.
                            objArr[i] = row[CurQuoteList.ColumNames[i]].Value;
                        }
                        else
                        {
                            string str = row[CurQuoteList.ColumNames[i]].ValueStr;
                            // The other columns use the display text, and "--" becomes "0" so the
                            // text can convert into the double column.
                            if (str == "--")
                            {
                                objArr[i] = "0";
                            }
                            else
                            {
                                objArr[i] = str;
                            }


                        }
                    }
                    table.Rows.Add(objArr);
                }
                dataSet.Tables.Add(table);

                NpoiHelper np = new NpoiHelper();
                // The result decides which message box the user sees, with the file path named on
                // success.
                bool succeed = np.CreateExcel2003(path, GetMenuTextByType(CurQuoteList.MarketType), dataSet, 0, new NpoiDataType[0]);
                if (succeed)
                {
                    System.Windows.MessageBox.Show("导出到" + path + "成功！", "导出Excel", System.Windows.MessageBoxButton.OK,
                                            System.Windows.MessageBoxImage.Information);
                }
                else
                {
                    System.Windows.MessageBox.Show("导出Excel失败！", "导出Excel", System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
            }
        }
    }
}
