/*
 * Starts the trading client: it blocks a second instance, then shows a splash screen while an
 * update check runs on a background STA thread. If an update is found it kills the process;
 * otherwise it builds and shows the main window. The splash message is shared state, so the main
 * window can report load progress through ShowLoadInfo while the splash is still open.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Splash;
using Tornenor.Base.Util;
using Tornenor.Update.Component;
using ApplicationException = System.ApplicationException;

namespace WelreTro
{
    /// <summary>
    /// 交易器客户端启动类
    /// </summary>
    public partial class App : Application
    {
        private bool _needUpdate;
        private MainWindow _mainWindow;
        private ISplashScreen _splashViewModel;
        private bool? _checkResult;

        protected override void OnStartup(StartupEventArgs e)
        {
            Thread.CurrentThread.Name = "Main";
            // Runs before anything else, so a duplicate instance is killed before any splash or
            // window appears.
            EnsureOneInstance();
            Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            // 当你打算提前使用Disptacher时必须要这样初始化:
            DispatcherHelper.Initialize();

            // The splash is disposed at the end of this block, after the main window has been
            // constructed and before the window is shown.
            using (_splashViewModel = SplashScreenManager.CreateSplashScreen())
            {
                _splashViewModel.SetContentObject(typeof(CustomSplashScreen));

                if (OnUpdate(e))
                {
                    _needUpdate = true; // 有更新 关闭程序
                }
                else
                {
                    // Passing ShowLoadInfo lets the window's constructor push progress text onto
                    // the splash while it loads.
                    _mainWindow = new MainWindow(ShowLoadInfo);
                }
            }

            if (_needUpdate)
            {
                // Ends the process at once; no main window is created on this path.
                Process.GetCurrentProcess().Kill();
                return;
            }

            Current.MainWindow = _mainWindow;
            _mainWindow.Show();
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var ex = unhandledExceptionEventArgs.ExceptionObject as Exception;
            if (ex != null)
            {
                WfLogger.Error(ex);
                // Non-terminating exceptions are only logged; the dialog and the kill happen only
                // when the runtime is already ending the process.
                if (unhandledExceptionEventArgs.IsTerminating)
                {
                    // 友好提示
                    var message = WfUtil.GetExceptionMessage(ex);
                    MessageBox.Show(message, "系统异常",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        private void EnsureOneInstance()
        {
            try
            {
                var processList = Process.GetProcesses();
                // Counts every running process with this process's name, including this one, so a
                // count above one means another copy is running; a failure to list processes is
                // logged as a warning and startup continues.
                if (
                    processList.Count(
                        process => process.ProcessName == Process.GetCurrentProcess().ProcessName) > 1)
                {
                    MessageBox.Show("交易客户端已经启动，不能重复启动!", "启动提示",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    Process.GetCurrentProcess().Kill();
                }
            }
            catch (Exception ex)
            {
                WfLogger.Warn(ex);
            }
        }

        private void ShowLoadInfo(string msg)
        {
            if (_splashViewModel != null)
            {
                _splashViewModel.Message = msg;
            }
        }

        private bool OnUpdate(StartupEventArgs e = null)
        {
            ShowLoadInfo("开始进行客户端升级...");
            // An "offline" command-line argument skips the check and reports that no update is
            // needed.
            if (e != null && e.Args.Contains("offline"))
            {
                // offline模式运行，直接跳过不进行检查升级操作。
                return false;
            }

            var th = new Thread(OnCheck);
            th.SetApartmentState(ApartmentState.STA);
            th.IsBackground = true;
            th.Start();
            // The main thread polls every 100 ms until OnCheck stores a result, so startup blocks
            // for as long as the check takes.
            while (_checkResult == null)
            {
                Thread.Sleep(100);
            }
            return (bool)_checkResult;
        }

        private void OnCheck()
        {
            var update = new CheckUpdate();
            _checkResult = update.DoCheck();
        }
    }
}
