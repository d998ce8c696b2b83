// Stands in for MahApps.Metro's BorderlessWindowBehavior: attached to a window it removes the
// system frame and title bar, keeping resizing, moving by the caption area and Aero snap.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Shell;

namespace MahApps.Metro.Behaviours
{
    public class BorderlessWindowBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // WindowChrome draws no frame of its own: the whole window is client area, the top
            // CaptionHeight pixels move it and the edges resize it.
            WindowChrome.SetWindowChrome(AssociatedObject, new WindowChrome
            {
                CaptionHeight = SystemParameters.CaptionHeight,
                ResizeBorderThickness = SystemParameters.WindowResizeBorderThickness,
                GlassFrameThickness = new Thickness(0),
                CornerRadius = new CornerRadius(0),
                UseAeroCaptionButtons = false
            });
            AssociatedObject.StateChanged += OnStateChanged;
            OnStateChanged(AssociatedObject, null);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.StateChanged -= OnStateChanged;
            AssociatedObject.ClearValue(WindowChrome.WindowChromeProperty);
            AssociatedObject.ClearValue(Control.PaddingProperty);
            base.OnDetaching();
        }

        private void OnStateChanged(object sender, System.EventArgs e)
        {
            // A maximized frameless window reaches past the screen by the frame size on each side,
            // so the content is padded back inside it (templates that honour Padding).
            var window = AssociatedObject;
            if (window.WindowState == WindowState.Maximized)
            {
                window.Padding = SystemParameters.WindowResizeBorderThickness;
            }
            else
            {
                window.ClearValue(Control.PaddingProperty);
            }
        }
    }
}
