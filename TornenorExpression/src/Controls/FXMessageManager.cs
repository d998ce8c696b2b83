/*
 * Shows a themed modal message box and returns the button the user picked, through a singleton
 * created on first use. Calls from a thread other than the UI thread are passed to
 * Dispatcher.Invoke, which runs Show again on the UI thread and blocks until the box closes. The
 * owner is the given window, or else the active window, or else MainWindow. A visible owner
 * centres the box on itself; with no visible owner, the box is centred on screen and kept topmost.
 */
using System.Linq;
using System.Windows;

namespace Tornenor.Expression.Controls
{
    /// <summary>
    /// 主题消息框：以模态窗口显示消息，返回用户的选择
    /// </summary>
    public class FXMessageManager
    {
        private static readonly object Locked = new object();
        private static FXMessageManager _instance;

        private FXMessageManager()
        {
        }

        public static FXMessageManager Instance()
        {
            // The null check is repeated inside the lock, so two threads that both pass the first
            // check still create only one instance.
            if (_instance == null)
            {
                lock (Locked)
                {
                    if (_instance == null)
                    {
                        _instance = new FXMessageManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 显示消息框；win 为空时以当前活动窗口为所有者。非界面线程的调用转到界面线程执行
        /// </summary>
        public MessageBoxResult Show(string text, string caption, MessageBoxButton btn, MessageBoxImage icon,
            MsgDirection direction = MsgDirection.None, Window win = null)
        {
            var app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return app.Dispatcher.Invoke(() => Show(text, caption, btn, icon, direction, win));
            }

            var box = new FXMessageBox(text, caption, btn, icon, direction);
            var owner = win ?? FindActiveWindow(app);
            // WPF rejects an Owner that has never been shown, so a hidden owner falls through to
            // screen centring.
            if (owner != null && owner.IsVisible && !ReferenceEquals(owner, box))
            {
                box.Owner = owner;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                box.Topmost = true;
            }
            box.ShowDialog();
            // ShowDialog returns only after the box closes, so Result holds the final choice.
            return box.Result;
        }

        private static Window FindActiveWindow(Application app)
        {
            if (app == null)
            {
                return null;
            }
            return app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
        }
    }
}
