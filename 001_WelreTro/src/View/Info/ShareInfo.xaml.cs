/*
 * Shows information about one security as a set of tabs. On load, the window appends the
 * security's name and code to its title and sends a query. The ShareInfoView created in the
 * constructor receives the response and passes it to a callback, which posts back to the UI thread
 * and adds one tab per returned entry. Closing the window unregisters that view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using WelreTro.Core;
using Tornenor.Base.API;
using Tornenor.Base.Core;

namespace WelreTro.View.Info
{
    public partial class ShareInfo
    {
        private ShareInfoView _shareInfoView;

        public ShareInfo()
        {
            InitializeComponent();
            // Captured on the constructing UI thread, so the response callback, which may run on
            // another thread, can post tab creation back to it.
            var synchronizationContext = SynchronizationContext.Current;
            _shareInfoView = new ShareInfoView(obj =>
            {
                var dataset = obj as WfDataSet;
                if (dataset != null)
                {
                    synchronizationContext.Post(state =>
                    {
                        var rsDataset = (WfDataSet)state;
                        // Only a ReturnCode of 0 builds tabs. Any other code, or Data that is not
                        // a List<object>, leaves the tab control unchanged.
                        if (rsDataset.ReturnCode == 0)
                        {
                            List<Dictionary<string, string>> shareInfoList = null;
                            if (rsDataset.Data != null)
                            {
                                var dataList = rsDataset.Data as List<object>;
                                if (dataList != null)
                                {
                                    shareInfoList = dataList.ConvertAll(tempObject =>
                                    {
                                        var tempDict = tempObject as Dictionary<string, object>;
                                        // Each entry must be a Dictionary<string, object>. Every
                                        // value is converted with ToString so the tab can show it
                                        // as text.
                                        return tempDict.ToDictionary(k => k.Key, k => k.Value.ToString());
                                    });
                                }
                            }
                            if (shareInfoList != null)
                            {
                                foreach (Dictionary<string, string> shareI in shareInfoList)
                                {
                                    // Every entry needs both a Title key and a Message key,
                                    // because a missing key throws when the indexer is read. Title
                                    // becomes the tab header and Message the wrapped body text.
                                    var tab = new TabItem()
                                    {
                                        Height = 36,
                                        Width = 72,
                                        Foreground = CoreResource.FindRsource("WfForegroundBrush") as System.Windows.Media.Brush,
                                        Header = shareI["Title"],
                                        Style = CoreResource.FindRsource("WfTabWithOutCloseableHeaderItemStyle") as Style,
                                        Content = new TextBlock() {
                                            Margin = new Thickness(5,2,0,0),
                                            Text = shareI["Message"],
                                            TextWrapping = TextWrapping.Wrap,
                                            LineHeight = 20,
                                            LineStackingStrategy = LineStackingStrategy.BlockLineHeight
                                        },
                                    };
                                    InfoTab.Items.Add(tab);
                                }
                            }
                        }
                    }, dataset);
                }

            });
            Loaded += (sender, e) =>
            {
                // RelatedSecurity must be set before the window loads; otherwise no query is sent
                // and the window stays empty. For example, name ABC and code 123456 give Title +
                // ":ABC(123456)".
                if (RelatedSecurity != null)
                {
                    Title += ":" + RelatedSecurity.StockName + "(" + RelatedSecurity.Code + ")";
                    CoreComm.Instance().ReqQueryShareInfo(RelatedSecurity.Code);
                }
            };
        }

        /// <summary>
        /// Settable from outside but readable only by this window, which reads it during Loaded.
        /// </summary>
        public Security RelatedSecurity { private get; set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_shareInfoView != null)
            {
                // Stops further responses from reaching the callback after close. Setting the
                // field to null makes a second OnClosed call skip this step.
                _shareInfoView.DoUnRegister();
                _shareInfoView = null;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            base.OnKeyDown(e);
        }
    }
}
