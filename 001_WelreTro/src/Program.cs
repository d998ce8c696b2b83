using System;
using System.Threading;
using Tornenor.Base.Util;

namespace WelreTro
{
    /// <summary>
    /// Entry point that builds and runs the WPF application; the two handlers below log the
    /// exceptions of Windows Forms threads and of the application domain.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            WfLogger.Error(e.Exception);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs ex)
        {
            // ExceptionObject can be a non-Exception object, so only real exceptions are logged.
            Exception exception = ex.ExceptionObject as Exception;
            if (exception != null)
            {
                WfLogger.Error(exception);
            }
        }
    }
}
