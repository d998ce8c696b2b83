/*
 * Runs the login dialog, which draws a four-digit verification code into an image and stores the
 * expected digits on ViewModelLogin. The constructor wires the Enter key so it moves focus from
 * account to password to code, and Enter in the code box runs the view model's submit command. The
 * view model answers through the messenger: "CloseLogin" closes the dialog with a true result, and
 * "LoginFailed" draws a fresh code. ShowLogin opens the window modally, owned by a FloatOrderSp
 * window when one exists. The history combo box fills the account box.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tornenor.Expression.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;

namespace WelreTro.View.Log
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : FXWindow
    {
        /// <summary>
        /// Typeface used for every digit drawn into the verification image; it is created once in
        /// the constructor and reused for each redraw.
        /// </summary>
        private Typeface fontTypeface;

        public Login()
        {
            // This is created before IdentifyingCode runs below, because the drawing reads this
            // field and CheckBeginInvokeOnUI runs the drawing at once when it is already on the UI
            // thread.
            fontTypeface = new Typeface(new FontFamily("微软雅黑"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            InitializeComponent();

            // This must come after InitializeComponent, since the drawing writes to
            // StackPanelIdentifyingCode, ImageIdentifyingCode and ViewModelLogin, which the XAML
            // creates.
            IdentifyingCode();

            // ViewModelLogin is passed as the token, so only notifications sent with that same
            // token reach this handler; any other notification text is ignored.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, ViewModelLogin, message =>
                                                                                                                   {
                                                                                                                       if (message.Notification == "CloseLogin")
                                                                                                                           DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                                                                                                                                     {
                                                                                                                                                                         try
                                                                                                                                                                         {
                                                                                                                                                                         // Setting DialogResult closes the window. WPF throws
                                                                                                                                                                         // InvalidOperationException when the window was not
                                                                                                                                                                         // opened with ShowDialog, so that failure is only
                                                                                                                                                                         // logged as a warning.
                                                                                                                                                                         this.DialogResult = true; 
                                                                                                                                                                         }
                                                                                                                                                                         catch (Exception ex)
                                                                                                                                                                         {
                                                                                                                                                                             WfLogger.Warn(ex.Message);
                                                                                                                                                                         }
                                                                                                                                                                     });
                                                                                                                       else if (message.Notification == "LoginFailed")
                                                                                                                       {
                                                                                                                           // A failed attempt gets a new code, so the digits of
                                                                                                                           // the previous image no longer match.
                                                                                                                           IdentifyingCode();
                                                                                                                       }
                                                                                                                   });

            IsVisibleChanged += (sender, e) =>
                                {
                                    // This reacts only when the window becomes visible, not when
                                    // it is hidden. Focus goes to whichever box still needs input.
                                    if (((bool)e.NewValue))
                                    {
                                        if (this.textAccount.Text == string.Empty)
                                        {
                                            this.textAccount.Focus();
                                        }
                                        else
                                        {
                                            this.textPassword.Focus();
                                        }
                                    }
                                };
            // Return in the account box does not submit; it moves on to the password box.
            this.textAccount.KeyDown += (sender, e)
                                        =>
                                        {
                                            if (e.Key == Key.Return)
                                            {
                                                this.textPassword.Focus();
                                                // Selecting the existing text lets the next
                                                // keystrokes replace it instead of appending.
                                                this.textPassword.SelectAll();
                                                // Marking the key handled stops Return from being
                                                // processed further by the window.
                                                e.Handled = true;
                                            }
                                        };
            this.textPassword.KeyDown += (sender, e)
                                         =>
                                         {
                                             if (e.Key == Key.Return)
                                             {
                                                 this.textIdentifyingCode.Focus();
                                                 this.textIdentifyingCode.SelectAll();
                                                 e.Handled = true;
                                             }
                                         };

            // Return in the last box submits through the same command the view model exposes, with
            // a null parameter.
            this.textIdentifyingCode.KeyDown += (sender, e)
                                                =>
                                                {
                                                    if (e.Key == Key.Return)
                                                    {
                                                        ViewModelLogin.OnSubmit.Execute(null);
                                                        e.Handled = true;
                                                    }
                                                };

            // The combo box lists the view model's remembered accounts; choosing one fills
            // textAccount.
            comboBoxHisAccountList.ItemsSource = ViewModelLogin.HisAccountList;
        }

        /// <summary>
        /// Shows the login modally. If any FloatOrderSp window is open, the last one in
        /// Application.Current.Windows becomes the owner; otherwise the dialog has no owner.
        /// </summary>
        public void ShowLogin()
        {
            Window win = Application.Current.Windows.OfType<OrderSp.FloatOrderSp>().LastOrDefault();
            if (win != null)
                Owner = win;
            // ShowDialog blocks until the window closes, which is what lets the "CloseLogin"
            // handler set DialogResult without an exception.
            ShowDialog();
        }

        /// <summary>
        /// resultCount max = containerCount
        /// </summary>
        /// <param name="containerCount"></param>
        /// <param name="resultCount"></param>
        /// <returns></returns>
        private int[] RandomNumberArray(int containerCount, int resultCount)
        {
            // Picks resultCount distinct values from 0..containerCount-1 with a partial
            // Fisher–Yates shuffle, so resultCount must not exceed containerCount. The pool starts
            // as 0,1,2,…
            var containers = new int[containerCount];
            var result = new int[resultCount];

            var rand = new Random();
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = i;
            }
            for (int i = 0; i < resultCount; i++)
            {
                // Only the unused front part containers[0..Length-1-i] is drawn from. The chosen
                // value is swapped to the back, so it cannot be picked again. For example, with
                // containerCount 4: at i=0, index 2 gives 2 and the pool becomes [0,1,3,2]; at i=1
                // the range is indices 0..2.
                int randNumber = rand.Next(0, containers.Length - i);
                int value = containers[randNumber];
                result[i] = value;
                containers[randNumber] = containers[containers.Length - 1 - i];
                containers[containers.Length - 1 - i] = value;
            }

            return result;
        }

        /// <summary>
        /// Builds a new code image and records its digits. The whole body runs on the UI thread,
        /// because it touches controls and WPF drawing objects.
        /// </summary>
        private void IdentifyingCode()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      StackPanelIdentifyingCode.Background = DrawingColors.GetBrush("#FFBCEDD6");
                                                      var drawingVisual = new DrawingVisual();

                                                      var drawingContext = drawingVisual.RenderOpen();

                                                      // This gives four distinct digits from 0–9, so a
                                                      // code never repeats a digit.
                                                      var randomArray = RandomNumberArray(10, 4);
                                                      // This is a permutation of 0..3 used as indexes into
                                                      // brushes, so each of the four digits is painted
                                                      // with a different brush.
                                                      var randomArray2 = RandomNumberArray(4, 4);

                                                      var brushes = new[]
                                                                    {
                                                                        DrawingColors.GetBrush("#7000BC92") as SolidColorBrush,
                                                                        DrawingColors.GetBrush("#704D6599") as SolidColorBrush,
                                                                        DrawingColors.GetBrush("#70FF7900") as SolidColorBrush, 
                                                                        DrawingColors.GetBrush("#70FF00FF") as SolidColorBrush, 
                                                                    };
                                                      // Digit i is drawn at x = 12 + i*15, that is 12, 27,
                                                      // 42 and 57, at y = 6 and size 18.
                                                      for (int i = 0; i < randomArray.Length; i++)
                                                      {
                                                          drawingContext.DrawText(
                                                              new FormattedText(
                                                                  randomArray[i].ToString(
                                                                      CultureInfo.InvariantCulture),
                                                                  CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                                                  fontTypeface, 18,
                                                                  brushes[randomArray2[i]]),
                                                              new Point(12 + i * 15, 6));
                                                      }

                                                      // Closing the context commits the drawn text to
                                                      // drawingVisual. It must happen before Render, or
                                                      // the bitmap would stay empty.
                                                      drawingContext.Close();

                                                      // The bitmap takes the image element's declared
                                                      // Width and Height at 96 DPI, so one pixel equals
                                                      // one device-independent unit.
                                                      var render = new RenderTargetBitmap((int)ImageIdentifyingCode.Width,
                                                          (int)ImageIdentifyingCode.Height, 96, 96,
                                                          PixelFormats.Pbgra32);
                                                      render.Render(drawingVisual);
                                                      ImageSource img = BitmapFrame.Create(render);

                                                      ImageIdentifyingCode.Source = img;

                                                      // The expected answer is the digits in drawing
                                                      // order; for example, a draw of 3,7,0,5 is stored as
                                                      // "3705".
                                                      ViewModelLogin.IdentifyingCodeReal = string.Join(
                                                          "",
                                                          randomArray.Select(i => i.ToString(CultureInfo.InvariantCulture))
                                                                     .ToArray());
                                                  });
        }

        /// <summary>
        /// Clicking the code area lets the user ask for a new code.
        /// </summary>
        private void StackPanelIdentifyingCode_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IdentifyingCode();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape closes the window without setting DialogResult to true. The key is still
            // passed to the base handler afterwards.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
            base.OnKeyDown(e);
        }

        private void ComboBoxHisAccountList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen remembered account into the account box and focuses it, so the
            // user can continue typing from there.
            textAccount.Text = comboBoxHisAccountList.SelectedValue.ToString();
            textAccount.Focus();
        }
        
    }
}
