/*
 * Holds one entry of the marked-items management list: a security code and name, the marked text,
 * a numeric MarkedType and a check flag. The three text fields and the flag notify bindings
 * through MVVM Light's RaisePropertyChanged on every set. MarkedType is a plain auto-property, so
 * changing it after display does not refresh the view.
 */
using GalaSoft.MvvmLight;

namespace Tornenor.Quote.Model
{
    /// <summary>
    /// 标注管理界面显示的数据模型类
    /// </summary>
    public class WindowMarkedManagerModel : ViewModelBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        private string _markedCode;
        /// <summary>
        /// 证券名称
        /// </summary>
        private string _markedName;
        /// <summary>
        /// 标注文字
        /// </summary>
        private string _markedText;
        /// <summary>
        /// 是否选中代码
        /// </summary>
        private bool _isMarkedCodeChecked;

        /// <summary>
        /// 类型
        /// </summary>
        public int MarkedType { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public WindowMarkedManagerModel()
        {
            // This assigns the field rather than the property, so no change notification is raised
            // during construction. A bool field already defaults to false, so the assignment does
            // not alter the state.
            _isMarkedCodeChecked = false;
        }

        /// <summary>
        /// 标注文字
        /// </summary>
        public string MarkedText
        {
            get { return _markedText; }
            set
            {
                _markedText = value;
                RaisePropertyChanged("MarkedText");
            }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string MarkedCode
        {
            get { return _markedCode; }
            set
            {
                _markedCode = value;
                RaisePropertyChanged("MarkedCode");
            }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string MarkedName
        {
            get { return _markedName; }
            set
            {
                _markedName = value;
                RaisePropertyChanged("MarkedName");
            }
        }

        /// <summary>
        /// 是否选中代码
        /// </summary>
        public bool IsMarkedCodeChecked
        {
            get { return _isMarkedCodeChecked; }
            set
            {
                _isMarkedCodeChecked = value;
                // The notification is raised on every set, even when the flag keeps the same
                // value.
                RaisePropertyChanged("IsMarkedCodeChecked");
            }
        }
    }
}
