/*
 * Lists each site of each configured server as a bindable row and runs connect, disconnect and
 * speed-test commands against those rows. The constructor copies every SiteItem into a
 * SiteItemViewModel and keeps the copy in step by relaying property changes through reflection.
 * Connecting clears the connected flag on the server's other rows, fetches a session, passes it to
 * the matching communication singleton and remembers the site as that server's default. The speed
 * test opens a throwaway session per row, times it up to its Opened or ConnectTimeout event and
 * writes a rating into the row.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Connection;
using Tornenor.Base.Core;
using Tornenor.Base.Properties;
using Tornenor.Quote.Core;
using WelreTro.Core;

namespace WelreTro.ViewModel
{
    public class CommSetViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region 服务器模块
        /// <summary>
        /// Rows are ordered by server, then by site within each server, and are filled once by the
        /// constructor.
        /// </summary>
        private ObservableCollection<SiteItemViewModel> _siteItems = null;

        public ObservableCollection<SiteItemViewModel> SiteItems
        {
            get { return _siteItems; }
            set { _siteItems = value; }
        }

        #endregion

        #region 构造函数
        public CommSetViewModel()
        {
            _siteItems = new ObservableCollection<SiteItemViewModel>();

            ServerConfig sc = ConnectionManager.Instance().Config;
            // If Servers or a server's Sites is null, that level is skipped and the list is
            // shorter or empty.
            if (sc.Servers != null)
            {
                foreach (ServerItem serverItem in sc.Servers)
                {
                    if (serverItem.Sites != null)
                    {
                        foreach (SiteItem siteItem in serverItem.Sites)
                        {
                            SiteItemViewModel viewSiteItem = new SiteItemViewModel();
                            viewSiteItem.ServerName = serverItem.ServerName;
                            viewSiteItem.SiteName = siteItem.SiteName;
                            viewSiteItem.Host = siteItem.Host;
                            viewSiteItem.Port = siteItem.Port;
                            viewSiteItem.IsConnected = siteItem.IsConnected;
                            viewSiteItem.RoundtripTime = string.Empty;
                            // Mirrors each change on the source site into its row by name: the
                            // value read from the sender is written to the same-named property on
                            // the row, which exists because SiteItemViewModel derives from
                            // SiteItem.
                            siteItem.PropertyChanged += (sender, e) =>
                            {
                                var propertyValue = sender.GetType().GetProperty(e.PropertyName).GetValue(sender, null);
                                viewSiteItem.GetType().GetProperty(e.PropertyName).SetValue(viewSiteItem, propertyValue, null);
                            };

                            this.SiteItems.Add(viewSiteItem);
                        }
                    }
                }
            }
        }
        #endregion 

        #region 命令
        public ICommand Connect
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(this.DoConnect);
            }
        }

        /// <summary>
        /// Marks every other site of the same server as disconnected, so only one site per server
        /// shows as connected; the chosen site's own flag is left as it is.
        /// </summary>
        private void ClearConnectState(string aServerName, string aSiteName)
        {
            for (int i = 0; i < this.SiteItems.Count; i++)
            {
                if (this.SiteItems[i].ServerName == aServerName && this.SiteItems[i].SiteName != aSiteName)
                {
                    this.SiteItems[i].IsConnected = false;
                }
            }
        }

        private void DoConnect(object item)
        {
            if (item != null)
            {
                // Reads the names by reflection, so any bound object with string ServerName and
                // SiteName properties works; if either property is missing, GetProperty returns
                // null and the call throws.
                string serverName = (string)item.GetType().GetProperty("ServerName").GetValue(item, null);
                string siteName = (string)item.GetType().GetProperty("SiteName").GetValue(item, null);

                this.ClearConnectState(serverName, siteName);

                // Passes true where DoDisConnect passes false; a null session ends the command
                // with only the other rows' flags cleared.
                ISession session = ConnectionManager.Instance().GetSession(serverName, siteName, true);
                if (session != null)
                {
                    // A server name matching none of the four cases gets a session but initialises
                    // nothing and stores no default site.
                    switch (serverName)
                    {
                        case ServerName.Trade:
                            CoreComm.Instance().InitTrade(session);
                            Settings.Default.DefaultTradeSite = siteName;
                            break;
                        case ServerName.Common:
                            CoreComm.Instance().InitCommon(session);
                            Settings.Default.DefaultCommonSite = siteName;
                            break;
                        case ServerName.Quote:
                            QuoteComm.Instance().InitQuote(session);
                            Settings.Default.DefaultQuoteSite = siteName;
                            break;
                        case ServerName.QuoteSp:
                            QuoteComm.Instance().InitQuoteSp(session);
                            Settings.Default.DefaultQuoteSpSite = siteName;
                            break;
                    }
                }
            }
        }

        public ICommand DisConnect
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(DoDisConnect);
            }
        }

        private static void DoDisConnect(object item)
        {
            if (item != null)
            {
                string serverName = (string)item.GetType().GetProperty("ServerName").GetValue(item, null);
                string siteName = (string)item.GetType().GetProperty("SiteName").GetValue(item, null);

                // A null session leaves nothing to close.
                ISession session = ConnectionManager.Instance().GetSession(serverName, siteName, false);
                if (session != null)
                {
                    session.Close();
                }
            }
        }

        public ICommand TestSpeed
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(HandleTestSpeed);
            }
        }

        private void HandleTestSpeed()
        {
            // Tests all rows in one pass; each iteration's handlers capture that row and its own
            // stopwatch, so every result lands in the right row.
            foreach (SiteItemViewModel item in this.SiteItems)
            {
                var serverName = (string)item.GetType().GetProperty("ServerName").GetValue(item, null);
                var siteName = (string)item.GetType().GetProperty("SiteName").GetValue(item, null);

                // Uses a separate unmanaged session and then clears its SiteItem, so the test
                // session refers to no listed site.
                ISession session = ConnectionManager.Instance().CreateUnmanagedSession(serverName, siteName);
                if (session != null)
                {
                    ((Session)session).SiteItem = null;
                    // Started just before Connect and stopped on Opened or ConnectTimeout, so it
                    // measures the connect time.
                    var sw = new System.Diagnostics.Stopwatch();
                    session.Opened += (s, args) =>
                    {
                        sw.Stop();
                        // A rating is written only when the sender is a NetClient; with SSL the
                        // thresholds are three times the plain ones.
                        if (s is NetClient)
                        {
                            NetClient netClient = s as NetClient;
                            // Example: 600 ms is normal with SSL because it is at most 750, but
                            // very slow without SSL because it is over 500; 300 ms without SSL
                            // rates slow.
                            if (netClient.IsSslEnabled)
                            {
                                if (sw.ElapsedMilliseconds <= 750)
                                    item.RoundtripTime = CoreResource.GetString("lb_speed_normal");
                                else if (sw.ElapsedMilliseconds > 750 && sw.ElapsedMilliseconds <= 1500)
                                    item.RoundtripTime = CoreResource.GetString("lb_speed_slow");
                                else
                                    item.RoundtripTime = CoreResource.GetString("lb_speed_very_slow");
                            }
                            else
                            {
                                if (sw.ElapsedMilliseconds <= 250)
                                    item.RoundtripTime = CoreResource.GetString("lb_speed_normal");
                                else if (sw.ElapsedMilliseconds > 250 && sw.ElapsedMilliseconds <= 500)
                                    item.RoundtripTime = CoreResource.GetString("lb_speed_slow");
                                else
                                    item.RoundtripTime = CoreResource.GetString("lb_speed_very_slow");
                            }
                        }
                    };
                    // Closes the test session as soon as it is created so it does not stay open;
                    // the 10 ms sleep blocks whichever thread raises the event.
                    session.Created += (s, args) =>
                    {
                        Thread.Sleep(10);
                        session.Close();
                    };
                    // On timeout the row shows the disconnected text instead of a rating, and the
                    // session is closed.
                    session.ConnectTimeout += (s, args) =>
                    {
                        sw.Stop();
                        item.RoundtripTime = CoreResource.GetString("lb_disconnected");
                        Thread.Sleep(10);
                        session.Close();
                    };

                    sw.Start();
                    session.Connect();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Row type: a SiteItem plus the server it belongs to and the speed-test result text.
    /// </summary>
    public class SiteItemViewModel : SiteItem
    {
        private string _roundtripTime;
        public string ServerName { get; set; }
        public string RoundtripTime
        {
            get { return _roundtripTime; }
            set
            {
                // Raises the change only when the text actually differs, using the notifier
                // inherited from SiteItem.
                if (_roundtripTime != value)
                {
                    _roundtripTime = value;
                    this.NotifyPropertyChanged("RoundtripTime");
                }
            }
        }
    }
}
