/*
 * Backs one titled ranking table: a Title string and an ObservableCollection of GeneralSortModel
 * rows, both notifying through MVVM Light's RaisePropertyChanged.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Tornenor.Quote.Model;

namespace Tornenor.Quote.ViewModel
{
    /// <summary>
    /// 综合排序单个表格的控制类
    /// </summary>
    internal class GeneralSortControlViewModel : ViewModelBase
    {
        /// <summary>
        /// 标题名称
        /// </summary>
        private string _title;
        /// <summary>
        /// 数据集合
        /// </summary>
        private ObservableCollection<GeneralSortModel> _dataList;
        /// <summary>
        /// 构造方法
        /// </summary>
        public GeneralSortControlViewModel()
        {
            // The list is created up front, so callers can Clear and Add on DataList without a
            // null check.
            DataList=new ObservableCollection<GeneralSortModel>();
        }

        /// <summary>
        /// 标题名称
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// 数据集合
        /// </summary>
        public ObservableCollection<GeneralSortModel> DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                // Replacing DataList tells bindings the whole collection changed. Clear and Add on
                // the existing collection are reported by the collection's own events.
                RaisePropertyChanged("DataList");
            }
        }
    }
}
