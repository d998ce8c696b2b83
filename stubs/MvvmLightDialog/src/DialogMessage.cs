// Stands in for GalaSoft.MvvmLight.Messaging.DialogMessage of MVVM Light, which the net45 build of
// MvvmLightLibs 5.4.1.1 does not contain. Only the members the program calls.
using System;
using System.Windows;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// A message asking a view to show a message box; the view hands the user's answer back
    /// through ProcessCallback.
    /// </summary>
    public class DialogMessage : GenericMessage<string>
    {
        public DialogMessage(string content, Action<MessageBoxResult> callback)
            : base(content)
        {
            Callback = callback;
        }

        /// <summary>
        /// The buttons the message box shows.
        /// </summary>
        public MessageBoxButton Button { get; set; }

        /// <summary>
        /// The answer handed to Callback; may be null.
        /// </summary>
        public Action<MessageBoxResult> Callback { get; private set; }

        /// <summary>
        /// The message box caption.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// The message box icon.
        /// </summary>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// Hands the user's answer to Callback, if there is one.
        /// </summary>
        public void ProcessCallback(MessageBoxResult result)
        {
            if (Callback != null)
            {
                Callback(result);
            }
        }
    }
}
