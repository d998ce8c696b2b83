/*
 * Holds one row of a combined ranking table for the WPF view: a security's code and name, two
 * display strings each with its own Brush, and a background colour string. It derives from MVVM
 * Light's ViewModelBase, and every property setter stores the value and then raises
 * PropertyChanged with the property's name. The notification fires on every assignment, even when
 * the new value equals the old one. The rows built in GeneralSortViewModel hand it ready-made
 * strings and brushes, so the class does no formatting or colouring of its own.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Tornenor.Quote.Model
{
    /// <summary>
    /// 综合排序数据模型类
    /// </summary>
    internal class GeneralSortModel : ViewModelBase
    {
        /// <summary>
        /// 背景颜色
        /// </summary>
        private string _backGroundColor;
        /// <summary>
        /// 代码
        /// </summary>
        private string _code;
        /// <summary>
        /// 代码名称
        /// </summary>
        private string _codeName;
        /// <summary>
        /// 数值1
        /// </summary>
        private string _valueOne;
        /// <summary>
        /// 数值1颜色
        /// </summary>
        private Brush _valueOneColor;
        /// <summary>
        /// 数值2
        /// </summary>
        private string _valueTwo;
        /// <summary>
        /// 数值2颜色
        /// </summary>
        private Brush _valueTwoColor;

        /// <summary>
        /// 构造方法
        /// </summary>
        public GeneralSortModel()
        {
            // Every row starts with an ARGB colour string whose alpha byte is zero, so the
            // background is transparent until another colour is assigned. The value is set through
            // the property, so its change notification is raised like any later assignment.
            BackGroundColor = "#00000000";
        }

        /// <summary>
        /// 代码名称
        /// </summary>
        public string CodeName
        {
            get { return _codeName; }
            set
            {
                _codeName = value;
                // The string passed here must match the property name exactly. A mismatch still
                // compiles, but views bound to CodeName would not refresh.
                RaisePropertyChanged("CodeName");
            }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// 数值1
        /// </summary>
        public string ValueOne
        {
            get { return _valueOne; }
            set
            {
                _valueOne = value;
                RaisePropertyChanged("ValueOne");
            }
        }

        /// <summary>
        /// 数值1颜色
        /// </summary>
        public Brush ValueOneColor
        {
            get { return _valueOneColor; }
            set
            {
                _valueOneColor = value;
                // A value and its colour are independent: setting ValueOne does not update
                // ValueOneColor, so a caller changing a value must set both.
                RaisePropertyChanged("ValueOneColor");
            }
        }

        /// <summary>
        /// 数值2
        /// </summary>
        public string ValueTwo
        {
            get { return _valueTwo; }
            set
            {
                _valueTwo = value;
                RaisePropertyChanged("ValueTwo");
            }
        }

        /// <summary>
        /// 数值2颜色
        /// </summary>
        public Brush ValueTwoColor
        {
            get { return _valueTwoColor; }
            set
            {
                _valueTwoColor = value;
                RaisePropertyChanged("ValueTwoColor");
            }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string BackGroundColor
        {
            get { return _backGroundColor; }
            set
            {
                _backGroundColor = value;
                // Unlike the two value colours, which are Brush objects, the background is kept as
                // text, so whatever consumes it has to turn the string into a colour.
                RaisePropertyChanged("BackGroundColor");
            }
        }
    }
}
