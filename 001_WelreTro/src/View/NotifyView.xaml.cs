/*
 * Shows a tray balloon with a system sound for each DialogMessage or NotificationMessage sent
 * through the default MVVM Light messenger. A balloon that is already open is reused instead of a
 * new one being stacked. The constructor registers for both messages, and Dispose unregisters them
 * and disposes the icon.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tornenor.Base.API;
using Tornenor.Base.Common;

namespace WelreTro.View
{
    public partial class NotifyView : Border, IDisposable, INotify
    {
        public NotifyView()
        {
            InitializeComponent();
            // Both registrations are tied to this instance, so the single Unregister(this) in
            // Dispose removes them together.
            Messenger.Default.Register<DialogMessage>(this, OnDialogMessage);
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);
        }


        public void Dispose()
        {
            // The icon's DataContext is disposed when it has one.
            if (NotifyIcon.DataContext != null)
            {
                var disposable = NotifyIcon.DataContext as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            // Unregistering before the icon is disposed stops handlers from being queued against
            // an icon that is already gone.
            Messenger.Default.Unregister(this);
            NotifyIcon.Dispose();
        }

        private void OnDialogMessage(DialogMessage message)
        {
            // CheckBeginInvokeOnUI runs the action directly when already on the UI thread and
            // queues it otherwise, so messages sent from any thread can touch the icon.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                SystemSounds.Hand.Play();
                var child = NotifyIcon.GetBalloonChild();
                if (child != null)
                {
                    var fancyBalloon = child as FancyBalloon;
                    // An open FancyBalloon only gets its text replaced and its close timer
                    // restarted with 4000, so rapid messages update one balloon. Any other kind of
                    // balloon child falls through and is replaced by a new FancyBalloon.
                    if (fancyBalloon != null)
                    {
                        fancyBalloon.BalloonText = message.Content;
                        NotifyIcon.ChangeCloseTimer(4000);
                        return;
                    }
                }

                var balloon = new FancyBalloon {BalloonText = message.Content};
                NotifyIcon.ShowCustomBalloon(balloon, PopupAnimation.Slide, 4000);
            });
        }

        private void OnNotificationMessage(NotificationMessage message)
        {
            // This follows the same flow as OnDialogMessage, but the text comes from the
            // Notification property.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                SystemSounds.Hand.Play();
                var child = NotifyIcon.GetBalloonChild();
                if (child != null)
                {
                    var fancyBalloon = child as FancyBalloon;
                    if (fancyBalloon != null)
                    {
                        fancyBalloon.BalloonText = message.Notification;
                        NotifyIcon.ChangeCloseTimer(4000);
                        return;
                    }
                }

                var balloon = new FancyBalloon {BalloonText = message.Notification};
                NotifyIcon.ShowCustomBalloon(balloon, PopupAnimation.Slide, 4000);
            });
        }
    }
}
