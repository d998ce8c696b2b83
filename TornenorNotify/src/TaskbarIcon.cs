/*
 * Puts the program's icon in the notification area and shows custom balloons above it. A hidden
 * HwndSource window owns the icon: it is added at construction, sent again when ToolTipText
 * changes, and deleted in Dispose, while the window's hook opens ContextMenu on a right click.
 * Balloons share one Popup placed at the work area's bottom-right corner. A DispatcherTimer closes
 * them, and each new balloon first closes the old one and stops its timer.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Tornenor.Notify
{
    /// <summary>
    /// 任务栏通知：通知区的程序图标（提示文字为 ToolTipText，右键弹出 ContextMenu），
    /// 以及在屏幕右下角（任务栏通知区上方）弹出自定义气泡，到时自动关闭
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// The change is sent to the shell with NIM_MODIFY; before the icon exists or after
        /// Dispose, UpdateIcon does nothing.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register("ToolTipText", typeof(string), typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(string.Empty, (d, e) => ((TaskbarIcon)d).UpdateIcon(NativeMethods.NIM_MODIFY)));

        private readonly Popup _balloon;
        private readonly DispatcherTimer _closeTimer;
        private HwndSource _messageWindow;
        private IntPtr _icon;
        private bool _disposed;

        public TaskbarIcon()
        {
            // The element only carries ContextMenu, DataContext and ToolTipText, so it takes no
            // layout space.
            Visibility = Visibility.Collapsed;
            // StaysOpen keeps clicks elsewhere from closing the balloon; only the timer, a newer
            // balloon or Dispose close it.
            _balloon = new Popup
            {
                AllowsTransparency = true,
                StaysOpen = true,
                Placement = PlacementMode.AbsolutePoint
            };
            _closeTimer = new DispatcherTimer();
            _closeTimer.Tick += OnCloseTimerTick;
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                CreateTrayIcon();
            }
        }

        /// <summary>
        /// 鼠标停在通知区图标上时的提示文字
        /// </summary>
        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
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
            // With no open balloon there is nothing to time, so the call is ignored.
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
            // Stopping the old timer here keeps a pending tick from closing the new balloon early.
            CloseBalloon();
            _balloon.Child = balloon;
            _balloon.PopupAnimation = animation;
            // Offsets must be set before IsOpen, so the popup opens already in place.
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
            // Set first, so a second Dispose returns at once and ShowCustomBalloon is ignored from
            // now on.
            _disposed = true;
            CloseBalloon();
            _closeTimer.Tick -= OnCloseTimerTick;
            if (_messageWindow != null)
            {
                // The icon is deleted while its window still exists, because the shell identifies
                // it by hWnd and uID.
                UpdateIcon(NativeMethods.NIM_DELETE);
                _messageWindow.Dispose();
                _messageWindow = null;
            }
        }

        private void CreateTrayIcon()
        {
            // 不可见的消息窗口接收图标的鼠标消息
            _messageWindow = new HwndSource(new HwndSourceParameters("TaskbarIcon") { Width = 0, Height = 0, WindowStyle = 0 });
            // The hook receives WM_TRAYICON from the shell.
            _messageWindow.AddHook(WndProc);
            _icon = NativeMethods.ExtractIcon(IntPtr.Zero, Process.GetCurrentProcess().MainModule.FileName, 0);
            if (_icon == IntPtr.Zero)
            {
                _icon = NativeMethods.LoadIcon(IntPtr.Zero, (IntPtr)NativeMethods.IDI_APPLICATION);
            }
            UpdateIcon(NativeMethods.NIM_ADD);
        }

        private void UpdateIcon(int command)
        {
            if (_messageWindow == null)
            {
                return;
            }
            // uID is always 1, so the add, modify and delete calls all address the same icon of
            // this window.
            var data = new NativeMethods.NOTIFYICONDATA
            {
                cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.NOTIFYICONDATA)),
                hWnd = _messageWindow.Handle,
                uID = 1,
                uFlags = NativeMethods.NIF_MESSAGE | NativeMethods.NIF_ICON | NativeMethods.NIF_TIP,
                uCallbackMessage = NativeMethods.WM_TRAYICON,
                hIcon = _icon,
                szTip = ToolTipText ?? string.Empty
            };
            NativeMethods.Shell_NotifyIcon(command, ref data);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Other messages and clicks pass through unhandled.
            if (msg == NativeMethods.WM_TRAYICON && (lParam.ToInt32() & 0xFFFF) == NativeMethods.WM_RBUTTONUP && ContextMenu != null)
            {
                // 先置前台, 点到菜单外时菜单才会关闭
                NativeMethods.SetForegroundWindow(hwnd);
                // The menu opens in its own popup, so it gets the DataContext copied for its
                // bindings.
                ContextMenu.DataContext = DataContext;
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void StartCloseTimer(int timeoutMilliseconds)
        {
            // Stopping first makes the countdown restart from zero; for example, a 3000 ms change
            // made 2 s into a balloon closes it 3 s later.
            _closeTimer.Stop();
            // A negative timeout becomes 0, which DispatcherTimer accepts; a negative interval
            // would throw.
            _closeTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(0, timeoutMilliseconds));
            _closeTimer.Start();
        }

        private void CloseBalloon()
        {
            _closeTimer.Stop();
            _balloon.IsOpen = false;
            // Clearing Child releases the element, so it can be shown again as a new balloon.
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
            // The balloon is not laid out yet, so it is measured with infinite space to get its
            // natural size. With a work area ending at 1920 by 1040 and a 300 by 100 balloon, the
            // offsets are 1620 and 940.
            var workArea = SystemParameters.WorkArea;
            _balloon.HorizontalOffset = workArea.Right - balloon.DesiredSize.Width;
            _balloon.VerticalOffset = workArea.Bottom - balloon.DesiredSize.Height;
        }
    }
}
