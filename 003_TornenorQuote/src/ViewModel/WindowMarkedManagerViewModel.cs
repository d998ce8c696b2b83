/*
 * Presents the marked codes from PortfolioManager as rows that can be checked and filtered by
 * marked type. MarkedDataList holds every row, and DataList is the visible subset bound to the
 * view. Both lists share the same model instances, so a change to a row shows in both.
 * MarkedShowList records which types are shown. ReSetMarkedType acts on the checked visible rows,
 * and ChangeMarkedDataList and RemoveMarkedCodeInfoList update both lists when a MarkedCodeInfo
 * changes or is removed.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Tornenor.Base.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.View;

namespace Tornenor.Quote.ViewModel
{
    public class WindowMarkedManagerViewModel : ViewModelBase
    {
        private ObservableCollection<WindowMarkedManagerModel> _dataList;
        public ObservableCollection<WindowMarkedManagerModel> DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        public List<WindowMarkedManagerModel> MarkedDataList { get; set; }

        /// <summary>
        /// Indexed by marked type and holds seven flags, so types must be 0 to 6 for the add,
        /// remove and change methods to work.
        /// </summary>
        public List<bool> MarkedShowList { get; set; }

        public WindowMarkedManagerViewModel()
        {
            MarkedShowList = new List<bool>() { true, true, true, true, true, true, true };
            MarkedDataList = new List<WindowMarkedManagerModel>();
            DataList = new ObservableCollection<WindowMarkedManagerModel>();
            foreach (var item in PortfolioManager.Instance().MarkedCodeInfoList)
            {
                WindowMarkedManagerModel model = new WindowMarkedManagerModel();
                model.MarkedType = item.MarkedType;
                model.MarkedCode = item.MarkedCode;
                // A code missing from AllSecurities keeps the default MarkedName.
                if (QuoteCacheInstance.Instance().AllSecurities.ContainsKey(item.MarkedCode))
                {
                    model.MarkedName = QuoteCacheInstance.Instance().AllSecurities[item.MarkedCode].StockName;
                }
                
                // Type 0 rows always show the fixed label "文字". Other types show the stored
                // MarkedContent.
                model.MarkedText = item.MarkedType == 0 ? "文字" : item.MarkedContent;
                MarkedDataList.Add(model);
                // The same instance goes into both lists, so edits made through either list are
                // seen in the other.
                DataList.Add(model);
            }
        }

        /// <summary>
        /// 根据类型添加标记数据
        /// </summary>
        /// <param name="markedType"></param>
        public void AddMarkedListByType(int markedType)
        {
            // Matching rows are appended at the end of DataList without a check for rows already
            // there. Call it only for a hidden type, or rows would appear twice.
            foreach (var model in MarkedDataList)
            {
                if (markedType == model.MarkedType)
                {
                    DataList.Add(model);
                }
            }

            MarkedShowList[markedType] = true;
        }

        /// <summary>
        /// 根据类型移除标记数据
        /// </summary>
        /// <param name="markedType"></param>
        public void RemoveMarkedListByType(int markedType)
        {
            // Stepping i back after a removal re-checks the row that slid into the freed slot.
            // Without this, of two adjacent matches the second would be skipped.
            for (int i = 0; i < DataList.Count; i++)
            {
                if (markedType == DataList[i].MarkedType)
                {
                    DataList.Remove(DataList[i]);
                    i--;
                }
            }

            MarkedShowList[markedType] = false;
        }

        public void SetAllCheckd()
        {
            foreach (var item in DataList)
            {
                item.IsMarkedCodeChecked = true;
            }
        }

        public void SetAllUnCheckd()
        {
            foreach (var item in DataList)
            {
                item.IsMarkedCodeChecked = false;
            }
        }

        public bool HasSelectedItem()
        {
            // Only visible rows are considered; checked rows of a hidden type do not count.
            return DataList.Any(t => t.IsMarkedCodeChecked);
        }

        public void ReSetMarkedType(int markedType)
        {
            if (markedType == 0) //设置为文字标记
            {
                // Only one WindowMarkedText may be open at a time. Another request while one is
                // open does nothing.
                if (Application.Current.Windows.OfType<WindowMarkedText>().Count() == 0) //一次只能打开一个修改窗口
                {
                    var wd = new WindowMarkedText();
                    wd.Owner = Application.Current.MainWindow;
                    wd.MarkedCodeList.Clear();
                    foreach (var item in DataList)
                    {
                        if (item.IsMarkedCodeChecked)
                        {
                            wd.MarkedCodeList.Add(item.MarkedCode);
                        }
                    }
                    // At least one visible row must be checked. With none, MarkedCodeList is empty
                    // and this index throws.
                    wd.MarkedCode = wd.MarkedCodeList[0];
                    wd.Title = string.Format("{0}({1})标记文字", (QuoteCacheInstance.Instance().AllSecurities.ContainsKey(wd.MarkedCode) ? QuoteCacheInstance.Instance().AllSecurities[wd.MarkedCode].StockName : ""), wd.MarkedCode);
                    // ShowDialog blocks until the text window is closed.
                    wd.ShowDialog();
                }
            }
            else
            {
                // A snapshot is iterated, so changes to DataList during the AddMarked calls cannot
                // break the enumeration.
                var list = DataList.ToList();
                foreach (var item in list)
                {
                    if (item.IsMarkedCodeChecked)
                    {
                        PortfolioManager.Instance().AddMarked(item.MarkedCode, markedType, "");
                    }
                }
                // Sort also unchecks every row.
                Sort();
            }
        }

        public void ChangeMarkedDataList(MarkedCodeInfo info)
        {
            // Every master row with the code is updated, and the text comes from the content
            // stored for the new type.
            foreach (var item in MarkedDataList)
            {
                if (item.MarkedCode == info.MarkedCode)
                {
                    item.MarkedType = info.MarkedType;
                    item.MarkedText = info.MarkedType == 0 ? "文字" : PortfolioManager.Instance().GetMarkedContent(info.MarkedType);
                }
            }

            ChangeDataList(info);
        }

        private void ChangeDataList(MarkedCodeInfo info)
        {
            for (int i = 0; i < DataList.Count; i++)
            {
                if (DataList[i].MarkedCode == info.MarkedCode)
                {
                    // If the new type is hidden, the row is unchecked and removed from view.
                    // Because it stays in MarkedDataList, showing that type again brings it back.
                    if (MarkedShowList[info.MarkedType])
                    {
                        DataList[i].MarkedType = info.MarkedType;
                        DataList[i].MarkedText = info.MarkedType == 0 ? "文字" : PortfolioManager.Instance().GetMarkedContent(info.MarkedType);
                    }
                    else
                    {
                        DataList[i].IsMarkedCodeChecked = false;
                        DataList.RemoveAt(i);
                    }
                    // Only the first visible row with the code is handled.
                    break;
                }
            }
        }

        /// <summary>
        /// Matches on code alone and removes at most one row from each list.
        /// </summary>
        public void RemoveMarkedCodeInfoList(MarkedCodeInfo info)
        {
            for (int i = 0; i < MarkedDataList.Count; i++)
            {
                if (MarkedDataList[i].MarkedCode == info.MarkedCode)
                {
                    MarkedDataList.RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < DataList.Count; i++)
            {
                if (DataList[i].MarkedCode == info.MarkedCode)
                {
                    DataList.RemoveAt(i);
                    break;
                }
            }
        }

        public void Sort()
        {
            var list = DataList.ToList();
            list.Sort((row1, row2) =>
            {
                // Sorts by MarkedText in ascending ordinal order, turning the comparison into -1,
                // 0 or 1. List.Sort is not stable, so rows with equal text may change places.
                return string.Compare(row1.MarkedText, row2.MarkedText, StringComparison.Ordinal) > 0 ? 1 : (string.Compare(row1.MarkedText, row2.MarkedText, StringComparison.Ordinal) == 0 ? 0 : -1);
            });
            // DataList is rebuilt in place rather than replaced, so the bound collection stays the
            // same object. Every row comes back unchecked.
            DataList.Clear();
            foreach (var item in list)
            {
                item.IsMarkedCodeChecked = false;
                DataList.Add(item);
            }
        }
    }
}
