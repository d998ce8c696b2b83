/*
 * Debug view with two tools: one button opens Explorer at the current user's Startup folder under
 * roaming application data, and the other flips the saved language between two values. The
 * language button always displays the persisted setting, which the click handler reads to choose
 * the next value.
 */
using Tornenor.Base.Properties;

namespace WelreTro.View.Status
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using Tornenor.Expression.Controls;

    /// <summary>
    /// Debug.xaml的交互逻辑
    /// </summary>
    public partial class Debug
    {
        public Debug()
        {
            InitializeComponent();
            // Showing the saved value here is what lets SetLanguage_OnClick decide the toggle from
            // the button text.
            LangButton.Content = Settings.Default.Language;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The literal begins with a backslash so it joins onto the folder path returned by
            // GetFolderPath.
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                         @"\Microsoft\Windows\Start Menu\Programs\Startup";
            Process.Start("explorer", dir);
        }

        private void SetLanguage_OnClick(object sender, RoutedEventArgs e)
        {
            // The button shows the saved language: "zh-CN" switches to "en-US", anything else to
            // "zh-CN".
            Settings.Default.Language = ((string)LangButton.Content) == "zh-CN" ? "en-US" : "zh-CN";
            LangButton.Content = Settings.Default.Language;
            // Saving persists the choice so it is still set after the restart the message asks
            // for.
            Settings.Default.Save();
            FXMessageManager.Instance().Show("Language was changed。 Please soon restart.", "Language",
                                             MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
