/*
 * Describes one endpoint of a server as read from the JSON config, plus a runtime connection flag
 * that raises PropertyChanged so bound views can react.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Com.Tornenor.Net.Config
{
    /// <summary>
    /// 服务器的一个站点.
    /// </summary>
    public class SiteItem : INotifyPropertyChanged
    {
        private bool _isConnected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SiteName { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool IsSslEnabled { get; set; }

        /// <summary>
        /// Runtime state only, so it is kept out of serialization and never read from or written to
        /// the config file.
        /// </summary>
        [JsonIgnore]
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    NotifyPropertyChanged("IsConnected");
                }
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check keeps a concurrent unsubscribe
            // from causing a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return SiteName + "(" + Host + ":" + Port + ")";
        }
    }
}
