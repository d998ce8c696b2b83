/*
 * Extends the numeric up-down with a quick-pick list. ItemsSource holds QuickPrice or QuickNumber
 * entries shown in the template's combo box, and typing a letter key sets the value to the entry
 * with that short key. OnApplyTemplate wires the template parts to the handlers, so PART_ComboBox
 * and PART_TextBox must exist in the applied style. OnInitialized points the style at a named
 * resource before base initialisation runs, and Decimals is a plain int property with no change
 * callback and a default of 0.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Tornenor.Base.Util;
using WelreTro.Core;
using WelreTro.Core.Language;
using WelreTro.ViewModel.Model;
using TornenorControl;

namespace WelreTro.Core
{
    /// <summary>
    /// 与业务实体关联的Numeric控件，扩展DoubleUpDown的功能
    /// </summary>
    public class DoubleUpDownEx : DoubleUpDown
    {
        /// <summary>
        /// Raised at the end of OnApplyTemplate with null event args, after the template parts are
        /// hooked, so subscribers can call GetTextBox from then on.
        /// </summary>
        public event RoutedEventHandler OnApplyTemplateEvent = null;
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DoubleUpDownEx), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DoubleUpDownEx), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// 小数位
        /// </summary>
        public static readonly DependencyProperty DecimalsProperty = DependencyProperty.Register("Decimals", typeof(int), typeof(DoubleUpDownEx), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(DoubleUpDownEx.ItemsSourceProperty);
            }
            set
            {
                // Null clears the local value instead of storing null, so a style or other
                // lower-priority value can apply again.
                if (value == null)
                    this.ClearValue(DoubleUpDownEx.ItemsSourceProperty);
                else
                    this.SetValue(DoubleUpDownEx.ItemsSourceProperty, (object)value);
            }
        }

        public object SelectedItem
        {
            get
            {
                return this.GetValue(DoubleUpDownEx.SelectedItemProperty);
            }
            set
            {
                this.SetValue(DoubleUpDownEx.SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// 小数位
        /// </summary>
        public int Decimals
        {
            get
            {
                return (int)this.GetValue(DoubleUpDownEx.DecimalsProperty);
            }
            set
            {
                this.SetValue(DoubleUpDownEx.DecimalsProperty, (object)value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each lookup throws ArgumentException if the template lacks the named part, so a
            // template missing either part fails here.
            this.GetTemplatedChild<ComboBox>("PART_ComboBox").SelectionChanged += new SelectionChangedEventHandler(this.OnSelectionChanged);
            this.GetTemplatedChild<ComboBox>("PART_ComboBox").DropDownOpened += new System.EventHandler(this.OnDropDownOpened);
            this.GetTemplatedChild<ComboBox>("PART_ComboBox").DropDownClosed += new System.EventHandler(this.OnDropDownClosed);
            this.GetTemplatedChild<WatermarkTextBox>("PART_TextBox").PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
            if (this.OnApplyTemplateEvent != null)
                this.OnApplyTemplateEvent((object)this, (RoutedEventArgs)null);
        }

        /// <summary>
        /// Valid only after the template is applied; before that the part lookup throws.
        /// </summary>
        public System.Windows.Controls.TextBox GetTextBox()
        {
            return this.GetTemplatedChild<WatermarkTextBox>("PART_TextBox");
        }

        /// <summary>
        /// 处理数字框户临时输入
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="keyEventArgs">事件参数</param>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs keyEventArgs)
        {
            // Only letters A–Z are intercepted, and they are always marked handled, so letters
            // never reach the text box even when no quick entry matches; digits and other keys
            // pass through normally.
            if (keyEventArgs.Key >= Key.A && keyEventArgs.Key <= Key.Z)
            {
                var key = CommonUtil.ResolveKeyInput(keyEventArgs);
                // An empty string from ResolveKeyInput means there is no usable short key, so the
                // value is left unchanged.
                if (key != string.Empty)
                    ProcessShortKey(key);
                keyEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// 处理数字框户临时输入
        /// </summary>
        /// <param name="key">事件触发者</param>
        private void ProcessShortKey(string key)
        {
            // ItemsSource must be set before a letter is pressed, because it is enumerated
            // directly. The first entry in list order whose ShortKey matches wins, and entries of
            // other types are skipped.
            foreach (var item in ItemsSource)
            {
                if (item is QuickPrice)
                {
                    var v = item as QuickPrice;
                    if (v.ShortKey == key)
                    {
                        this.Value = v.Value;
                        this.Focus();
                        break;
                    }
                }
                if (item is QuickNumber)
                {
                    var v = item as QuickNumber;
                    if (v.ShortKey == key)
                    {
                        this.Value = v.Value;
                        this.Focus();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 下拉框打开后的操作
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="eventArgs">事件参数</param>
        private void OnDropDownOpened(object sender, System.EventArgs eventArgs)
        {
            this.Focus();
        }

        /// <summary>
        /// 下拉框关闭后的操作
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="eventArgs">事件参数</param>
        private void OnDropDownClosed(object sender, System.EventArgs eventArgs)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Clearing the selection each time the list closes means the combo box never keeps
                // a chosen item, so the next pick, even of the same entry, counts as a new
                // selection; focus then returns to the numeric box.
                comboBox.SelectedItem = null;
                this.Focus();
            }
        }

        /// <summary>
        /// 下拉框已经选中某项的操作
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="selectionChangedEventArgs">事件参数</param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
        }

        protected TElement GetTemplatedChild<TElement>(string elementName) where TElement : DependencyObject
        {
            DependencyObject templateChild = this.GetTemplateChild(elementName);
            // The message comes from message entry "154", and the part name is passed as the
            // exception's parameter name.
            if (templateChild == (DependencyObject)null)
                throw new System.ArgumentException(Constants.GetMessage("154"), elementName);
            return (TElement)templateChild;
        }

        /// <summary>
        /// 重载基类的OnInitialized方法：用新建的资源替换现有的资源。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(System.EventArgs e)
        {
            // A resource reference is resolved at run time and follows later changes to the
            // "numericUpDown02" resource; it is set before the base call runs.
            this.SetResourceReference(FrameworkElement.StyleProperty, "numericUpDown02");
            base.OnInitialized(e);
        }
    }
}
