/*
 * Displays an HTML notice in a modal dialog whenever a NotificationMessage arrives under the
 * ModelNoticeView token, after moving to the UI thread. Once the page has loaded, a stylesheet is
 * injected into the browser document. On closing, the checkbox state is passed to
 * ModelNoticeView.Save.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using mshtml;
using Tornenor.Base.Util;
using Tornenor.Expression.Controls;

namespace WelreTro.View.Info
{
    /// <summary>
    /// Notice
    /// </summary>
    public partial class Notice
    {
        public Notice()
        {
            InitializeComponent();
            // ModelNoticeView is the token, so only messages sent with that same token reach this
            // handler.
            Messenger.Default.Register<NotificationMessage>(this, ModelNoticeView, message =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (message == null || string.IsNullOrEmpty(message.Notification))
                    {
                        return;
                    }
                    try
                    {
                        webBrowser.NavigateToString(message.Notification);
                        // ShowDialog blocks until the window closes; a failure from navigating or
                        // showing is only logged.
                        ShowDialog();
                    }
                    catch (Exception e)
                    {
                        WfLogger.Warn(e.Message);
                    }
                });
            });
            Closing += OnClosing;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            // Runs on every close path: the close button, Escape or the window frame.
            ModelNoticeView.Save(ShowCheckBox.IsChecked);
        }

        private void webBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            IHTMLDocument2 document = webBrowser.Document as IHTMLDocument2;
            if (document != null)
            {
                // Adds a new stylesheet to the loaded page, so the body styling applies whatever
                // HTML the notice contains.
                IHTMLStyleSheet styleSheet = document.createStyleSheet("", 0);
                styleSheet.addRule("body", "overflow-x: hidden; font-family: 宋体; font-size: 9pt; color: #515151; margin: 0; padding: 5px; line-height: 22px;", -1);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
            base.OnKeyDown(e);
        }

        private void CloseBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
