/*
 * Carries the quick-trade routed event. Field holds the order side and security code, set by
 * whoever raises the event. InvokeEventHandler calls a QuickTradeDelegate handler directly with
 * the typed arguments.
 */
using System;
using System.Windows;
using Tornenor.Base.Common;

namespace Tornenor.Base.API
{
    /// <summary>
    /// 快速交易路由事件的参数：Field 为要下单的方向与证券代码
    /// </summary>
    public class QuickTradeEventArgs : RoutedEventArgs
    {
        public QuickTradeEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public QuickTradeField Field { get; set; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            // Any handler type other than QuickTradeDelegate is left to the base RoutedEventArgs
            // dispatch.
            var handler = genericHandler as QuickTradeDelegate;
            if (handler != null)
            {
                handler(genericTarget, this);
            }
            else
            {
                base.InvokeEventHandler(genericHandler, genericTarget);
            }
        }
    }
}
