/*
 * A WPF templated date/time box in which the text box, calendar and time box all write to the
 * single Value property. Each Value change reformats the text box and raises the bubbling
 * ValueChanged event. OnApplyTemplate finds the template parts and hooks their events. Typed text
 * is committed on focus loss, on Enter, or before an Up/Down day step. Opening the popup copies
 * Value into the calendar and the time box. Picking a date or committing a time writes back into
 * Value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using Calendar = System.Windows.Controls.Calendar;

namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// 日期时间输入框：文本框按 Format/FormatString 显示并解析输入，下拉按钮打开日历（TimePickerDateVisibility）
    /// 与时间输入框（TimePickerVisibility）；无值时显示 TimePicker.DefaultText；上下方向键按天增减
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Watermark", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_DropDownButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_Calendar", Type = typeof(Calendar))]
    [TemplatePart(Name = "PART_TimeBox", Type = typeof(TextBox))]
    public class DateTimePickerEx : Control
    {
        /// <summary>
        /// A 24-hour format in the invariant culture, so the time box shows text like 14:05:09
        /// whatever the current culture is.
        /// </summary>
        private const string TimeFormat = "HH:mm:ss";

        /// <summary>
        /// 提示文字 "YYYYMMDD" 对应的输入格式，其它格式都解析不了时再试
        /// </summary>
        private const string CompactDateFormat = "yyyyMMdd";

        /// <summary>
        /// Bindings on Value are two-way unless stated otherwise, so edits made in the control
        /// reach the bound source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Both Format and FormatString call OnFormatChanged, so the text box is redrawn whenever
        /// either one changes.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(DateTimeFormat), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(DateTimeFormat.ShortDate, OnFormatChanged));

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(string.Empty, OnFormatChanged));

        public static readonly DependencyProperty ClipValueToMinMaxProperty =
            DependencyProperty.Register("ClipValueToMinMax", typeof(bool), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// OnCalendarSelectedDatesChanged also reads this value to decide whether picking a date
        /// closes the popup.
        /// </summary>
        public static readonly DependencyProperty TimePickerVisibilityProperty =
            DependencyProperty.Register("TimePickerVisibility", typeof(Visibility), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty TimePickerDateVisibilityProperty =
            DependencyProperty.Register("TimePickerDateVisibility", typeof(Visibility), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(DateTimePickerEx),
                new FrameworkPropertyMetadata(TextAlignment.Left));

        /// <summary>
        /// A bubbling event whose arguments carry the old and new Value as objects; either can be
        /// null.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePickerEx));

        /// <summary>
        /// These fields stay null when the template has no part of that name. They are replaced on
        /// every OnApplyTemplate.
        /// </summary>
        private TextBox _textBox;
        private TextBlock _watermark;
        private ButtonBase _dropDownButton;
        private Popup _popup;
        private Calendar _calendar;
        private TextBox _timeBox;

        static DateTimePickerEx()
        {
            // The default style is keyed to this type, so the control's template comes from the
            // theme style for DateTimePickerEx.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePickerEx), new FrameworkPropertyMetadata(typeof(DateTimePickerEx)));
        }

        /// <summary>
        /// 选中的日期时间，未选时为 null
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 显示格式
        /// </summary>
        public DateTimeFormat Format
        {
            get { return (DateTimeFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Format 为 Custom 时的格式串，如 "yyyy-MM-dd"
        /// </summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        /// <summary>
        /// 越过日期范围时是否停在最小/最大日期
        /// </summary>
        public bool ClipValueToMinMax
        {
            get { return (bool)GetValue(ClipValueToMinMaxProperty); }
            set { SetValue(ClipValueToMinMaxProperty, value); }
        }

        /// <summary>
        /// 下拉中时间输入框的可见性
        /// </summary>
        public Visibility TimePickerVisibility
        {
            get { return (Visibility)GetValue(TimePickerVisibilityProperty); }
            set { SetValue(TimePickerVisibilityProperty, value); }
        }

        /// <summary>
        /// 下拉中日历的可见性
        /// </summary>
        public Visibility TimePickerDateVisibility
        {
            get { return (Visibility)GetValue(TimePickerDateVisibilityProperty); }
            set { SetValue(TimePickerDateVisibilityProperty, value); }
        }

        /// <summary>
        /// 文本对齐方式
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Value 改变后触发
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            // Handlers on parts from an earlier template are removed first, so a reapplied
            // template doesn't leave them subscribed.
            DetachParts();
            base.OnApplyTemplate();

            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            _watermark = GetTemplateChild("PART_Watermark") as TextBlock;
            _dropDownButton = GetTemplateChild("PART_DropDownButton") as ButtonBase;
            _popup = GetTemplateChild("PART_Popup") as Popup;
            _calendar = GetTemplateChild("PART_Calendar") as Calendar;
            _timeBox = GetTemplateChild("PART_TimeBox") as TextBox;

            if (_textBox != null)
            {
                _textBox.LostKeyboardFocus += OnTextBoxLostKeyboardFocus;
                _textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
                _textBox.TextChanged += OnTextBoxTextChanged;
            }
            if (_dropDownButton != null)
            {
                _dropDownButton.Click += OnDropDownClick;
            }
            if (_popup != null)
            {
                _popup.Opened += OnPopupOpened;
                _popup.Closed += OnPopupClosed;
            }
            if (_calendar != null)
            {
                _calendar.SelectedDatesChanged += OnCalendarSelectedDatesChanged;
                _calendar.PreviewMouseUp += OnCalendarPreviewMouseUp;
            }
            if (_timeBox != null)
            {
                _timeBox.LostKeyboardFocus += OnTimeBoxLostKeyboardFocus;
                _timeBox.KeyDown += OnTimeBoxKeyDown;
            }
            // Value may have been set before the template existed, so the new text box is filled
            // from it here.
            WriteText();
            UpdateWatermark();
        }

        private void DetachParts()
        {
            if (_textBox != null)
            {
                _textBox.LostKeyboardFocus -= OnTextBoxLostKeyboardFocus;
                _textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
                _textBox.TextChanged -= OnTextBoxTextChanged;
            }
            if (_dropDownButton != null)
            {
                _dropDownButton.Click -= OnDropDownClick;
            }
            if (_popup != null)
            {
                _popup.Opened -= OnPopupOpened;
                _popup.Closed -= OnPopupClosed;
            }
            if (_calendar != null)
            {
                _calendar.SelectedDatesChanged -= OnCalendarSelectedDatesChanged;
                _calendar.PreviewMouseUp -= OnCalendarPreviewMouseUp;
            }
            if (_timeBox != null)
            {
                _timeBox.LostKeyboardFocus -= OnTimeBoxLostKeyboardFocus;
                _timeBox.KeyDown -= OnTimeBoxKeyDown;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePickerEx)d;
            picker.WriteText();
            // The text is rewritten before the event is raised, so handlers see the text box
            // already showing the new value.
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePickerEx)d).WriteText();
        }

        private string DisplayFormat
        {
            // The Custom format without a FormatString falls back to "d", the current culture's
            // short date pattern. ShortDate ignores FormatString.
            get { return Format == DateTimeFormat.Custom && !string.IsNullOrEmpty(FormatString) ? FormatString : "d"; }
        }

        private string FormatValue()
        {
            // A null Value shows as empty text.
            return Value.HasValue ? Value.Value.ToString(DisplayFormat, CultureInfo.CurrentCulture) : string.Empty;
        }

        private void WriteText()
        {
            if (_textBox != null)
            {
                _textBox.Text = FormatValue();
            }
        }

        /// <summary>
        /// 把文本框中的输入读回 Value：未改动的文本不动 Value（保留时间部分），空文本为 null，读不出的输入还原为当前值
        /// </summary>
        private void CommitText()
        {
            var text = _textBox.Text.Trim();
            // Text that still matches the display is not parsed again. Otherwise a date-only "d"
            // display would reset the time part to midnight.
            if (text == FormatValue().Trim())
            {
                return;
            }
            if (text.Length == 0)
            {
                Value = null;
                return;
            }
            DateTime parsed;
            // Three parses are tried in order: the display format in the current culture, then
            // eight digits as yyyyMMdd, then the culture's general parse.
            if (DateTime.TryParseExact(text, DisplayFormat, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed)
                || DateTime.TryParseExact(text, CompactDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed))
            {
                // The parsed value replaces the whole Value, so date-only input sets the time to
                // midnight.
                Value = parsed;
            }
            // The text is always rewritten. Accepted input is reformatted and bad input reverts to
            // Value. This matters when the parsed value equals Value, since no change callback
            // runs then.
            WriteText();
        }

        /// <summary>
        /// 按天增减
        /// </summary>
        private void StepDays(int days)
        {
            // An empty Value starts from today at midnight, so Up on an empty box gives tomorrow
            // 00:00. A set Value keeps its time of day.
            Value = (Value ?? DateTime.Today).AddDays(days);
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateWatermark();
        }

        /// <summary>
        /// 文本框为空时显示附加属性 TimePicker.DefaultText 给出的提示文字
        /// </summary>
        private void UpdateWatermark()
        {
            if (_watermark == null || _textBox == null)
            {
                return;
            }
            // The hint is the Xceed TimePicker.DefaultText attached property read from this
            // control. It shows only when the text is empty and the hint is not.
            var defaultText = TimePicker.GetDefaultText(this);
            _watermark.Text = defaultText;
            _watermark.Visibility = _textBox.Text.Length == 0 && !string.IsNullOrEmpty(defaultText)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }

        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    break;
                case Key.Up:
                    // Typed text is committed first, so the step applies to the date just entered.
                    // Handled stops the text box from also acting on the arrow key.
                    CommitText();
                    StepDays(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    CommitText();
                    StepDays(-1);
                    e.Handled = true;
                    break;
            }
        }

        private void OnDropDownClick(object sender, RoutedEventArgs e)
        {
            if (_popup != null)
            {
                _popup.IsOpen = true;
            }
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            // 下拉打开期间按钮不接受点击：在下拉外点击按钮只关闭下拉，不会立刻再打开
            if (_dropDownButton != null)
            {
                _dropDownButton.IsHitTestVisible = false;
            }
            if (_calendar != null)
            {
                // The handler is detached while the calendar is seeded. Otherwise setting
                // SelectedDate would write Value back and could close the popup.
                _calendar.SelectedDatesChanged -= OnCalendarSelectedDatesChanged;
                _calendar.SelectedDate = Value.HasValue ? Value.Value.Date : (DateTime?)null;
                // The calendar opens on the month of Value, or on the current month when Value is
                // null.
                _calendar.DisplayDate = Value.HasValue ? Value.Value.Date : DateTime.Today;
                _calendar.SelectedDatesChanged += OnCalendarSelectedDatesChanged;
            }
            if (_timeBox != null)
            {
                // The time box starts with Value's time, or empty when there is no value.
                _timeBox.Text = Value.HasValue ? Value.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) : string.Empty;
            }
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            if (_dropDownButton != null)
            {
                _dropDownButton.IsHitTestVisible = true;
            }
        }

        private void OnCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the calendar selection leaves Value as it is.
            if (!_calendar.SelectedDate.HasValue)
            {
                return;
            }
            // 选日期保留原来的时间部分
            var time = Value.HasValue ? Value.Value.TimeOfDay : TimeSpan.Zero;
            // For example, a Value at 09:30 and a new day picked gives that day at 09:30. A null
            // Value gives the picked day at midnight.
            Value = _calendar.SelectedDate.Value.Date + time;
            // 时间输入框可见时留着下拉继续选时间
            if (TimePickerVisibility != Visibility.Visible)
            {
                _popup.IsOpen = false;
            }
        }

        private void OnCalendarPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // 日历点选后仍占着鼠标捕获，不释放时下一次点击只会被日历吞掉
            if (Mouse.Captured is CalendarItem || Mouse.Captured is CalendarDayButton)
            {
                Mouse.Capture(null);
            }
        }

        private void CommitTime()
        {
            TimeSpan time;
            // Only times from 0 up to but not including one day are accepted. "9:30" gives
            // 09:30:00. "9" parses as nine days and is rejected.
            if (TimeSpan.TryParse(_timeBox.Text.Trim(), CultureInfo.InvariantCulture, out time) && time >= TimeSpan.Zero && time < TimeSpan.FromDays(1))
            {
                // Without a Value, the time is put on today's date.
                Value = (Value.HasValue ? Value.Value.Date : DateTime.Today) + time;
            }
            // The time box is rewritten either way: valid input shows as HH:mm:ss and rejected
            // input reverts.
            _timeBox.Text = Value.HasValue ? Value.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) : string.Empty;
        }

        private void OnTimeBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitTime();
        }

        private void OnTimeBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitTime();
                // Enter commits the time and closes the popup. Handled keeps the key from going
                // further.
                _popup.IsOpen = false;
                e.Handled = true;
            }
        }
    }
}
