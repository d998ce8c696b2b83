/*
 * A templated numeric input that keeps a nullable double Value in step with the text of its
 * PART_TextBox. Typing parses the text into Value under _valueFromText, so the box is not
 * rewritten mid-typing. Every other change to Value or FormatString rewrites the text under
 * _writingText, so the rewrite is not parsed back. The up and down buttons and arrow keys step
 * Value by Increment using decimal arithmetic, and every Value change raises the bubbling
 * ValueChanged event. OnApplyTemplate looks up the template parts, and each part may be missing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TornenorControl
{
    /// <summary>
    /// 数值输入框：在 PART_TextBox 中输入，上下按钮或方向键按 Increment 增减
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(WatermarkTextBox))]
    [TemplatePart(Name = "PART_IncreaseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DecreaseButton", Type = typeof(ButtonBase))]
    public class DoubleUpDown : Control
    {
        /// <summary>
        /// Binds two-way by default, so a binding on Value writes user edits back without
        /// Mode=TwoWay. The default null shows as empty text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(DoubleUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Defaults to 1. A negative increment makes the increase action go down, since Step just
        /// adds it.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(DoubleUpDown),
                new FrameworkPropertyMetadata(1d));

        /// <summary>
        /// When empty, the value uses its default culture ToString form.
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DoubleUpDown),
                new FrameworkPropertyMetadata(string.Empty, OnFormatStringChanged));

        /// <summary>
        /// The event arguments carry the old and new values boxed as object, each either null or a
        /// double.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>), typeof(DoubleUpDown));

        /// <summary>
        /// Template parts; they stay null when the template lacks them or before OnApplyTemplate
        /// runs, and every use checks for that.
        /// </summary>
        private WatermarkTextBox _textBox;
        private ButtonBase _increaseButton;
        private ButtonBase _decreaseButton;

        /// <summary>
        /// 正在由文本更新数值时为 true，此时不回写文本，以免打断输入
        /// </summary>
        private bool _valueFromText;

        /// <summary>
        /// 正在回写文本时为 true，此时不解析文本
        /// </summary>
        private bool _writingText;

        /// <summary>
        /// Makes the default style lookup use this type's key, so the theme style for DoubleUpDown
        /// applies rather than Control's.
        /// </summary>
        static DoubleUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleUpDown), new FrameworkPropertyMetadata(typeof(DoubleUpDown)));
        }

        /// <summary>
        /// 当前数值，文本为空时为 null
        /// </summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 每次增减的步长
        /// </summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// 数值显示格式，如 "F2"
        /// </summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        /// <summary>
        /// 数值改变后触发
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            // Handlers are detached from the previous template's parts first, so a reapplied
            // template does not leave old parts still driving Value.
            if (_textBox != null)
            {
                _textBox.TextChanged -= OnTextChanged;
                _textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
                _textBox.LostKeyboardFocus -= OnTextBoxLostKeyboardFocus;
            }
            if (_increaseButton != null)
            {
                _increaseButton.Click -= OnIncreaseClick;
            }
            if (_decreaseButton != null)
            {
                _decreaseButton.Click -= OnDecreaseClick;
            }

            base.OnApplyTemplate();

            _textBox = GetTemplateChild("PART_TextBox") as WatermarkTextBox;
            _increaseButton = GetTemplateChild("PART_IncreaseButton") as ButtonBase;
            _decreaseButton = GetTemplateChild("PART_DecreaseButton") as ButtonBase;

            if (_textBox != null)
            {
                _textBox.TextChanged += OnTextChanged;
                _textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
                _textBox.LostKeyboardFocus += OnTextBoxLostKeyboardFocus;
                // Shows the current Value at once, since Value may have been set before the
                // template existed.
                WriteText();
            }
            if (_increaseButton != null)
            {
                _increaseButton.Click += OnIncreaseClick;
            }
            if (_decreaseButton != null)
            {
                _decreaseButton.Click += OnDecreaseClick;
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // 控件本身获得焦点时转给文本框，输入直接进入文本框
            if (ReferenceEquals(e.NewFocus, this) && _textBox != null)
            {
                _textBox.Focus();
                // Selecting everything lets the first keystroke replace the old number.
                _textBox.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 按步长增加
        /// </summary>
        private void DoIncrement()
        {
            // A null value steps from 0: with Increment 0.5, an empty box becomes 0.5.
            Value = Step(Value ?? 0d, Increment);
        }

        /// <summary>
        /// 按步长减少
        /// </summary>
        private void DoDecrement()
        {
            Value = Step(Value ?? 0d, -Increment);
        }

        private static double Step(double value, double step)
        {
            // 用 decimal 相加，避免 0.1 之类的步长累加出二进制误差
            try
            {
                // Example: 0.1 + 0.2 in double is 0.30000000000000004, while through decimal it is
                // 0.3. The cast throws for NaN, infinity or magnitudes beyond decimal's range, and
                // plain double addition is used then.
                return (double)((decimal)value + (decimal)step);
            }
            catch (OverflowException)
            {
                return value + step;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (DoubleUpDown)d;
            // Skipping the rewrite while typing matters: with FormatString "F2", typing "1."
            // parses to 1 and would otherwise jump to "1.00" under the caret.
            if (!upDown._valueFromText)
            {
                upDown.WriteText();
            }
            // Raised for every change, including ones that come from typing.
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        /// <summary>
        /// A new format rewrites the text at once from the current Value.
        /// </summary>
        private static void OnFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleUpDown)d).WriteText();
        }

        private string FormatValue()
        {
            var value = Value;
            if (!value.HasValue)
            {
                return string.Empty;
            }
            // Uses the current culture, the same culture OnTextChanged parses with, so displayed
            // text parses back in that culture.
            return string.IsNullOrEmpty(FormatString)
                ? value.Value.ToString(CultureInfo.CurrentCulture)
                : value.Value.ToString(FormatString, CultureInfo.CurrentCulture);
        }

        private void WriteText()
        {
            if (_textBox == null)
            {
                return;
            }
            // Set inside try/finally so an exception while setting Text cannot leave parsing
            // switched off.
            _writingText = true;
            try
            {
                _textBox.Text = FormatValue();
            }
            finally
            {
                _writingText = false;
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_writingText)
            {
                return;
            }
            // Empty or whitespace-only text clears Value to null.
            var text = _textBox.Text.Trim();
            double parsed;
            if (text.Length == 0)
            {
                SetValueFromText(null);
            }
            else if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out parsed))
            {
                // NumberStyles.Any also accepts thousands separators, currency symbols and
                // exponents of the current culture.
                SetValueFromText(parsed);
            }
            // 无法解析的文本保留到失去焦点，再按当前数值还原
        }

        private void SetValueFromText(double? value)
        {
            // Reset in finally so a failing setter or handler does not block later rewrites of the
            // text.
            _valueFromText = true;
            try
            {
                Value = value;
            }
            finally
            {
                _valueFromText = false;
            }
        }

        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Losing focus rewrites the text from Value; this restores unparsable input and
            // applies FormatString to what was typed.
            WriteText();
        }

        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview phase and marked handled, so the TextBox does not also move
            // the caret. Reselecting keeps the new number ready to be overwritten.
            if (e.Key == Key.Up)
            {
                DoIncrement();
                _textBox.SelectAll();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                DoDecrement();
                _textBox.SelectAll();
                e.Handled = true;
            }
        }

        private void OnIncreaseClick(object sender, RoutedEventArgs e)
        {
            DoIncrement();
        }

        private void OnDecreaseClick(object sender, RoutedEventArgs e)
        {
            DoDecrement();
        }
    }
}
