/*
 * Runs a splash window on its own STA background thread with a private dispatcher, and passes
 * every call from the owner thread over to that dispatcher. The constructor blocks until Run has
 * captured the dispatcher and shown the window, so _dispatcher and _window are always set before
 * any member uses them.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Tornenor.Base.Splash
{
    /// <summary>
    /// 启动画面运行在自己的 STA 线程与 Dispatcher 上；本对象的成员可从任意线程调用
    /// </summary>
    internal class SplashScreenThread : ISplashScreen
    {
        private readonly ManualResetEventSlim _shown = new ManualResetEventSlim(false);
        private Dispatcher _dispatcher;
        private SplashWindow _window;
        private string _message;
        private bool _disposed;

        public SplashScreenThread()
        {
            // IsBackground lets the process exit even if Dispose is never called and the
            // dispatcher loop is still running.
            var thread = new Thread(Run) { Name = "Splash", IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            _shown.Wait();
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                if (!_disposed)
                {
                    // The lambda captures value rather than reading _message later, so each queued
                    // update shows the text it was set with.
                    _dispatcher.BeginInvoke(new Action(() => _window.ShowMessage(value)));
                }
            }
        }

        public void SetContentObject(Type contentType)
        {
            if (!_disposed)
            {
                // 内容在启动画面线程上创建，与窗口同属一个线程
                _dispatcher.Invoke(() => _window.SetContent(Activator.CreateInstance(contentType)));
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            // The window is closed on its own thread before the dispatcher shuts down, because the
            // window can only be touched from that thread.
            _dispatcher.Invoke(() => _window.Close());
            _dispatcher.InvokeShutdown();
            _shown.Dispose();
        }

        private void Run()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            _window = new SplashWindow();
            _window.Show();
            _shown.Set();
            Dispatcher.Run();
        }
    }
}
