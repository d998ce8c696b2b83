/*
 * A status bar that shows up to two index quotes, the current time, icons for three connections,
 * and account menu state. Ticks arrive through GotTick, are posted through SynContext, and are
 * matched against the first two entries of the linked security list for code type 4608. A matching
 * tick fills the first or second set of index text blocks and shows that panel, with the security
 * code stored in its border's Tag. Double-clicking such a border sends that code in a
 * forward-trend message, and clicking the connection image opens the site settings dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using WelreTro.Common;
using WelreTro.Core;
using Border = System.Windows.Controls.Border;

namespace WelreTro.View.Status
{
    /// <summary>
    /// Interaction logic for StatusBar.xaml
    /// </summary>
    public partial class StatusBar : CommonQuoteView
    {
        /// <summary>
        /// Ticks and linked securities are shown only for this code type.
        /// </summary>
        private const ushort StockCodeType = 4608;

        public StatusBar()
        {
            InitializeComponent();
            totalAmount.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueYellow);
            // Both index panels stay hidden until a tick for their security arrives.
            IndexBorder.Visibility = System.Windows.Visibility.Collapsed;
            IndexBorder1.Visibility = System.Windows.Visibility.Collapsed;
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            // The tick is passed as Post's state and unpacked inside the callback, so the text
            // updates run wherever SynContext dispatches them.
            SynContext.Post(state =>
            {
                Tick t = state as Tick;
                if (t.CodeType == StockCodeType)
                {
                    Security security = QuoteCacheInstance.Instance().GetSecurity(t.Code);

                    // A tick is shown only if its security is cached and a linked list exists for
                    // this code type.
                    if (security != null&&QuoteCacheInstance.Instance().InitLinkedSecurities.ContainsKey(StockCodeType))
                    {
                        // The first node feeds the first panel and the next node the second, and
                        // later nodes are ignored; with a list of A, B, C, a tick for B fills the
                        // second panel and a tick for C changes nothing.
                        LinkedListNode<Security> major = QuoteCacheInstance.Instance().InitLinkedSecurities[StockCodeType].First;
                        LinkedListNode<Security> minor = major?.Next;

                        if ((major != null) && t.Code == major.Value.Code)
                        {
                            SetText(IndexName, newPrice, riseFall, increase, totalAmount, t,
                                security,IndexBorder);
                        }
                        if ((minor != null) && t.Code == minor.Value.Code)
                        {
                            SetText(IndexName1, newPrice1, riseFall1, increase1, totalAmount1, tick, security, IndexBorder1);
                        }

                    }
                    
                }
            }, tick);
        }

        /// <summary>
        /// Fills one index panel from a tick and its security. A zero price shows "--" for price,
        /// change and percent in the default colour. For example, a price of 10.5 against a
        /// PrevClose of 10 gives a change of 0.5 and a ratio of 0.05, which FormatPercent renders,
        /// all coloured red.
        /// </summary>
        private void SetText(TextBlock indexNameText, TextBlock newPriceText, TextBlock riseFallText, TextBlock increaseText, TextBlock totalAmountText, Tick tick, Security security, Border border)
        {
            border.Visibility = System.Windows.Visibility.Visible;
            // The double-click handler sends this Tag as the symbol.
            border.Tag = security.Code;
            indexNameText.Text = security.StockName;
            newPriceText.Text = Math.Abs(tick.NewPrice) > 0 ? CommonUtil.FormatPrice(tick.NewPrice) : "--";
            riseFallText.Text = Math.Abs(tick.NewPrice) > 0 ? CommonUtil.FormatPrice((tick.NewPrice - security.PrevClose)) : "--";
            increaseText.Text = Math.Abs(tick.NewPrice) > 0 ? CommonUtil.FormatPercent((tick.NewPrice - security.PrevClose) / security.PrevClose) : "--";
            if (Math.Abs(tick.NewPrice) > 0)
            {
                SetColor(newPriceText, tick.NewPrice, security.PrevClose);
                SetColor(riseFallText, tick.NewPrice, security.PrevClose);
                SetColor(increaseText, tick.NewPrice, security.PrevClose);
            }
            else
            {
                newPriceText.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValue);
                riseFallText.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValue);
                increaseText.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValue);
            }
            totalAmountText.Text = QuoteUtil.GetTotalMoney(tick.TotalAmount, 1,"--");
        }

        /// <summary>
        /// The colour is red above the reference, green below it, and the default quote colour when
        /// equal; for example, 9.8 against 10 is green.
        /// </summary>
        private void SetColor(TextBlock block, double value, double reference)
        {
            if (value > reference)
            {
                block.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueRed);
            }
            else if (value < reference)
            {
                block.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueGreen);
            }
            else
            {
                block.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValue);
            }
        }

        /// <summary>
        /// The time is shown in the current culture's long time format.
        /// </summary>
        public void SetTime(DateTime dateTime)
        {
            this.CurrentTime.Text = dateTime.ToLongTimeString();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border b = sender as Border;
            if (e.ClickCount == 2)
            {
                // The symbol is the security code that SetText stored in the border's Tag.
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ForwardTrend, new SymbolField { Symbol = (string)b.Tag }));
            }
        }

        /// <summary>
        /// Only Connected and DisConnected change an icon and its tooltip, so any other status, or
        /// a link type not listed, leaves them as they are.
        /// </summary>
        public void SetConnStatus(ConnType connType, ConnStatus connStatus)
        {
            switch (connType)
            {
                case ConnType.ConnQuoteSp:
                    if (connStatus == ConnStatus.Connected)
                    {
                        imageQuoteSp.Source = (System.Windows.Media.ImageSource)Resources["Connected"];
                        toolTipQuoteSp.Content = CoreResource.GetString("QuoteSpOk");
                    }
                    else if (connStatus == ConnStatus.DisConnected)
                    {
                        imageQuoteSp.Source = (System.Windows.Media.ImageSource)Resources["DisConnected"];
                        toolTipQuoteSp.Content = CoreResource.GetString("QuoteSpFail");
                    }
                    break;
                case ConnType.ConnTrade:
                    if (connStatus == ConnStatus.Connected)
                    {
                        imageTrade.Source = (System.Windows.Media.ImageSource)Resources["Connected"];
                        toolTipTrade.Content = CoreResource.GetString("TradeOk");
                    }
                    else if (connStatus == ConnStatus.DisConnected)
                    {
                        imageTrade.Source = (System.Windows.Media.ImageSource)Resources["DisConnected"];
                        toolTipTrade.Content = CoreResource.GetString("TradeFail");
                    }
                    break;
                case ConnType.ConnCommon:
                    if (connStatus == ConnStatus.Connected)
                    {
                        imageCommon.Source = (System.Windows.Media.ImageSource)Resources["Connected"];
                        toolTipCommon.Content = CoreResource.GetString("CommonOk");
                    }
                    else if (connStatus == ConnStatus.DisConnected)
                    {
                        imageCommon.Source = (System.Windows.Media.ImageSource)Resources["DisConnected"];
                        toolTipCommon.Content = CoreResource.GetString("CommonFail");
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the site settings dialog modally, owned by the main window, and waits until it
        /// closes.
        /// </summary>
        private void ImageBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SiteSet settingDlg = new SiteSet();
            settingDlg.Owner = Application.Current.MainWindow;
            settingDlg.ShowDialog();
        }

        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The collapse message is sent only when the current user info has no version type
            // entry.
            if (!CoreCache.Instance().CurrentUserInfo.ContainsKey(WelreTro.Attest.LoginConst.VersionType))
            {
                MessageCenter.Instance()
                    .GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
            }
        }

        /// <summary>
        /// Passing true hides and disables both account menu items, and passing false restores
        /// them.
        /// </summary>
        public void SetLockViewShow(bool show)
        {
            if (show)
            {
                MenuAccount.IsEnabled = false;
                MenuManyAccount.IsEnabled = false;
                MenuAccount.Visibility = Visibility.Collapsed;
                MenuManyAccount.Visibility = Visibility.Collapsed;
            }
            else
            {
                MenuAccount.IsEnabled = true;
                MenuManyAccount.IsEnabled = true;
                MenuAccount.Visibility = Visibility.Visible;
                MenuManyAccount.Visibility = Visibility.Visible;
            }
        }
    }
}
