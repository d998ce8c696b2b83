using WelreTro.ViewModel;
using WelreTro.ViewModel.Base;

namespace WelreTro.ViewModel.Base
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// Use the <strong>mvvmlocatorproperty</strong> snippet to add ViewModels
    /// to this locator.
    /// </para>
    /// <para>
    /// You can also use Blend to do all this with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// One status bar view model is shared by all locator instances and all bound views.
        /// </summary>
        static StatusBarViewModel _stausBarViewModel;
        
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Creating the locator ensures the status bar exists before any binding reads it.
            CreateStatusBar();
        }

        /// <summary>
        /// Gets the StatusBar static.
        /// </summary>
        /// <value>The StatusBar static.</value>
        public static StatusBarViewModel StatusBarStatic
        {
            get
            {
                // Lazily recreates the view model after ClearStatusBar, so the getter never
                // returns null.
                if (_stausBarViewModel == null)
                    CreateStatusBar();

                return _stausBarViewModel;
            }
        }

        /// <summary>
        /// Gets the StatusBar.
        /// </summary>
        /// <value>The StatusBar.</value>
        public StatusBarViewModel StatusBar
        {
            // Instance wrapper so XAML can bind through a locator resource; it always returns the
            // shared static.
            get
            {
                return StatusBarStatic;
            }
        }

        /// <summary>
        /// Clears the StatusBar.
        /// </summary>
        public static void ClearStatusBar()
        {
            // Dropping the reference forces a fresh StatusBarViewModel on the next access;
            // existing bindings keep the old one until they rebind.
            _stausBarViewModel = null;
        }

        /// <summary>
        /// Creates the StatusBar.
        /// </summary>
        private static void CreateStatusBar()
        {
            if (_stausBarViewModel == null)
            {
                _stausBarViewModel = new StatusBarViewModel();
            }
        }
    }
}
