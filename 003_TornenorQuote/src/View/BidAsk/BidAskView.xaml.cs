/*
 * Passes this panel's security and ticks on to the child securityView. Init hands that child the
 * security and callback, then asks once for real-time data for the security's code.
 */
using System.Collections.Generic;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Quote.Common;

namespace Tornenor.Quote.View.BidAsk
{
    /// <summary>
    /// 分时图右侧的买卖盘面板
    /// </summary>
    public partial class BidAskView : QuoteViewBase
    {
        public BidAskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 切换品种: 经 callback 请求成交明细, 并请求一次实时行情
        /// </summary>
        public void Init(Security security, SymDelegate callback)
        {
            securityView.Init(security, callback);
            OnRequestRealTime(security.Code);
        }

        /// <summary>
        /// Every tick, pushed or not, goes straight to securityView; this panel keeps no tick state
        /// of its own.
        /// </summary>
        public override void GotTick(Tick tick, bool isAutoPush)
        {
            securityView.GotTick(tick, isAutoPush);
        }

        public override void GotSimpleTick(List<SimpleTick> list)
        {
            securityView.GotSimpleTick(list);
        }
    }
}
