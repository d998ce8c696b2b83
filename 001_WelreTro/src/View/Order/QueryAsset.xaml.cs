/*
 * Asks CoreComm for an asset query, passing an empty string, each time the view's Loaded event
 * fires, which can be more than once.
 */
using System.Windows;
using WelreTro.Core;

namespace WelreTro.View.Order
{
    /// <summary>
    /// QueryAsset.xaml 的交互逻辑
    /// </summary>
    public partial class QueryAsset
    {
        /// <summary>
        /// QueryAsset
        /// </summary>
        public QueryAsset()
        {
            InitializeComponent();
            Loaded += delegate { CoreComm.Instance().ReqQueryAsset(string.Empty); };
        }
    }
}
