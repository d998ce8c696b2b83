/*
 * Fills the broker name, phone and branch text blocks from a client broker query. Each time the
 * view becomes visible it sends the query with an empty argument. The response override first runs
 * the base handling. Only a zero return code leads on, and the fields are then set on the UI
 * thread from the first row. An empty or null result leaves the previous text as it is.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading;

using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using Tornenor.Base.Core;

using WelreTro.Core;
using WelreTro.Common;
using WelreTro.ViewModel;

namespace WelreTro.View.Other
{
    public partial class BrokerInfoView : CommonQuoteView
    {
        public BrokerInfoView()
        {
            InitializeComponent();
            this.IsVisibleChanged += BrokerInfoView_IsVisibleChanged;
        }

        static void BrokerInfoView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                CoreComm.Instance().ReqQueryClientBroker("");
            }
        }

        public override void ResQueryClientBroker(WfDataSet dataset)
        {
            base.ResQueryClientBroker(dataset);
            if (dataset.ReturnCode == 0)
            {
                // The response may arrive off the UI thread, so the control updates are posted
                // through the synchronization context instead of being run here.
                SynContext.Post(new SendOrPostCallback((state) =>
                {
                    if (dataset.Value != null && dataset.Value.Count > 0)
                    {
                        textBrokerName.Text = dataset.Value[0]["BrokerName"];
                        textBrokerPhone.Text = dataset.Value[0]["Phone"];
                        textBranchName.Text = dataset.Value[0]["BranchName"];
                    }
                }), dataset);
            }
        }
    }
}
