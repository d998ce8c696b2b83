using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Tornenor.Notify
{
    /// <summary>
    /// 任务栏通知：在屏幕右下角（任务栏通知区上方）弹出自定义气泡，到时自动关闭
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly Popup _balloon;
        private readonly DispatcherTimer _closeTimer;
        private bool _disposed;

        public TaskbarIcon()
        {
            Visibility = Visibility.Collapsed;
            _balloon = new Popup
            {
                AllowsTransparency = true,
                StaysOpen = true,
                Placement = PlacementMode.AbsolutePoint
            };
            _closeTimer = new DispatcherTimer();
            _closeTimer.Tick += OnCloseTimerTick;
        }

        /// <summary>
        /// 当前显示中的气泡内容，没有气泡时为 null
        /// </summary>
        public UIElement GetBalloonChild()
        {
            return _balloon.IsOpen ? _balloon.Child : null;
        }

        /// <summary>
        /// 以新的毫秒数重新开始当前气泡的关闭计时
        /// </summary>
        public void ChangeCloseTimer(int timeoutMilliseconds)
        {
            if (!_balloon.IsOpen)
            {
                return;
            }
            StartCloseTimer(timeoutMilliseconds);
        }

        /// <summary>
        /// 显示自定义气泡，替换正在显示的气泡；timeout 为 null 时气泡一直显示到下次替换或 Dispose
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            if (_disposed)
            {
                return;
            }
            CloseBalloon();
            _balloon.Child = balloon;
            _balloon.PopupAnimation = animation;
            PlaceBalloon(balloon);
            _balloon.IsOpen = true;
            if (timeout.HasValue)
            {
                StartCloseTimer(timeout.Value);
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            CloseBalloon();
            _closeTimer.Tick -= OnCloseTimerTick;
        }

        private void StartCloseTimer(int timeoutMilliseconds)
        {
            _closeTimer.Stop();
            _closeTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(0, timeoutMilliseconds));
            _closeTimer.Start();
        }

        private void CloseBalloon()
        {
            _closeTimer.Stop();
            _balloon.IsOpen = false;
            _balloon.Child = null;
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            CloseBalloon();
        }

        private void PlaceBalloon(UIElement balloon)
        {
            // 气泡右下角对齐工作区右下角，即任务栏通知区的上方
            balloon.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var workArea = SystemParameters.WorkArea;
            _balloon.HorizontalOffset = workArea.Right - balloon.DesiredSize.Width;
            _balloon.VerticalOffset = workArea.Bottom - balloon.DesiredSize.Height;
        }
    }
}
