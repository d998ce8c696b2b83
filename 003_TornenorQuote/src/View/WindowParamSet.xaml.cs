/*
 * Dialog for editing a name-to-integer parameter map in place. The constructor copies each entry
 * into a ParamObject list bound to the items control. The button handler checks every value is
 * positive, then writes the list back into the caller's dictionary and sets DialogResult true, so
 * the caller reads results from its own dictionary after ShowDialog. Escape closes without writing
 * back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Tornenor.Base.Window;

namespace Tornenor.Quote.View
{
    /// <summary>
    /// WindowParamSet.xaml 的交互逻辑
    /// </summary>
    public partial class WindowParamSet : ToolWindow
    {
        /// <summary>
        /// Same dictionary instance the caller passed, so edits land in it directly.
        /// </summary>
        private readonly Dictionary<string, int> _paramDict;

        public WindowParamSet(Dictionary<string, int> paramDict) : base()
        {
            InitializeComponent();
            _paramDict = paramDict;
            var parasN = new ObservableCollection<ParamObject>();
            foreach (var param in paramDict)
            {
                parasN.Add(new ParamObject
                {
                    ParamName = param.Key,
                    ParamValue = param.Value
                });
            }
            ParamsItemsControl.ItemsSource = parasN;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (ParamsItemsControl.ItemsSource is ObservableCollection<ParamObject> paramList)
            {
                // Rejects zero or negative values before touching the dictionary, so a failed
                // check leaves it unchanged.
                if (paramList.Any(o => o.ParamValue <= 0))
                {
                    MessageBox.Show("参数需要大于0", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Clearing first then re-adding makes the dictionary mirror the edited list
                // exactly.
                _paramDict.Clear();
                foreach (var paramObject in paramList)
                {
                    _paramDict[paramObject.ParamName] = paramObject.ParamValue;
                }
            }
            DialogResult = true;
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
    }

    internal class ParamObject
    {
        public string ParamName { set; get; }

        public int ParamValue { set; get; }
    }
}
