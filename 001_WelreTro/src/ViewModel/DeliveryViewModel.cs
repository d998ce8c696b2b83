/*
 * Drives a paged list of delivery records and the apply and cancel flow for them. The paging
 * commands send position queries through CoreComm with a page size of limitNum. The server's reply
 * arrives in ResSpQueryPositionSingleProduct, which builds DeliveryModel rows on the UI thread and
 * appends them. Paging state is shared through three members: ItemIndex numbers the rows, the last
 * row's PositionStr is the cursor for the next page, and MoreBtnText also acts as the gate that
 * lets a next-page request go out. Apply and cancel ask for confirmation through a Messenger
 * dialog; their replies show a result dialog and, on success, reload the list from the first page.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;
using WelreTro.Core;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression.Controls;
using Tornenor.Expression;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// Server replies reach this class through the overridden Res* methods of CommonViewModel, so
    /// the Req* calls in the commands return nothing here and are answered in those handlers.
    /// </summary>
    public class DeliveryViewModel : CommonViewModel
    {
        #region 成员

        /// <summary>
        /// Rows shown in the list; the refresh and search commands clear it, and query replies
        /// append to it.
        /// </summary>
        private ObservableCollection<DeliveryModel> _deliveryItemCollection;
        private String _stockCode;
        private String _productCode;
        private String _address;
        private String _postCode;
        private String _contact;
        private String _telephone;
        
        private String _moreBtnText;
        private String _searchCode;
        private String _searchProductCode;
        private String _searchProductName;
        private bool _isEnableBtn;
        
        /// <summary>
        /// Page size sent with every query, set to 100 in the constructor; a reply with at least
        /// this many rows counts as a full page that may have more after it.
        /// </summary>
        private int limitNum;
        #endregion

        #region 属性

        /// <summary>
        /// The setter raises no PropertyChanged; this class never replaces the instance and only
        /// clears and refills it.
        /// </summary>
        public ObservableCollection<DeliveryModel> DeliveryItemCollection
        {
            get { return _deliveryItemCollection; }
            set { _deliveryItemCollection = value; }
        }

        /// <summary>
        /// Together with the address and contact fields below, these are the values
        /// SendRequestDeliveryApply submits; StockCode and ProductCode are emptied after a
        /// successful apply or cancel.
        /// </summary>
        public String StockCode
        {
            get { return _stockCode; }
            set
            {
                _stockCode = value;
                RaisePropertyChanged("StockCode");
            }
        }

        public String ProductCode
        {
            get { return _productCode; }
            set
            {
                _productCode = value;
                RaisePropertyChanged("ProductCode");
            }
        }

        public String Address
        {
            get { return _address; }
            set
            {
                _address = value;
                RaisePropertyChanged("Address");
            }
        }

        public String PostCode
        {
            get { return _postCode; }
            set
            {
                _postCode = value;
                RaisePropertyChanged("PostCode");
            }
        }

        public String Contact
        {
            get { return _contact; }
            set
            {
                _contact = value;
                RaisePropertyChanged("Contact");
            }
        }

        public String Telephone
        {
            get { return _telephone; }
            set
            {
                _telephone = value;
                RaisePropertyChanged("Telephone");
            }
        }
        
        /// <summary>
        /// Shown on the more button but also used as paging state: next-page commands run only
        /// while it equals the ready text "更多...", they switch it to the loading text before
        /// sending, and the reply switches it back only when a full page arrived.
        /// </summary>
        public String MoreBtnText
        {
            get { return _moreBtnText; }
            set
            {
                this._moreBtnText = value;
                RaisePropertyChanged("MoreBtnText");
            }
        }

        /// <summary>
        /// Chooses how a successful apply or cancel reloads the list: true reruns the unfiltered
        /// first page through RefreshPageCmd, false reruns the filtered query through
        /// SearchPageCmd. It starts as true.
        /// </summary>
        public bool IsAllProduct { get; set; }

        /// <summary>
        /// Filter values passed to the query by the search commands; the plain page commands send
        /// empty strings in their place.
        /// </summary>
        public String SearchCode
        {
            get { return _searchCode; }
            set
            {
                _searchCode = value;
                RaisePropertyChanged("SearchCode");
            }
        }

        public String SearchProductCode
        {
            get { return _searchProductCode; }
            set
            {
                _searchProductCode = value;
                RaisePropertyChanged("SearchProductCode");
            }
        }

        public String SearchProductName
        {
            get { return _searchProductName; }
            set
            {
                _searchProductName = value;
                RaisePropertyChanged("SearchProductName");
            }
        }
        /// <summary>
        /// Set to true in the constructor and at the start of each query reply.
        /// </summary>
        public bool IsEnableBtn { get { return _isEnableBtn; } set { this._isEnableBtn = value; RaisePropertyChanged("IsEnableBtn"); } }
        /// <summary>
        /// Token for Messenger.Default.Send, so dialogs reach only recipients registered with the
        /// same token.
        /// </summary>
        public String UniqueId { get; set; }

        /// <summary>
        /// Running display number for the next row; it is reset to 1 before each fresh query and
        /// incremented once per row in the reply, so a second page after 100 rows continues at 101.
        /// </summary>
        private Int32 ItemIndex { get; set; }

        #endregion

        #region 构造函数
        public DeliveryViewModel()
        {
            _deliveryItemCollection = new ObservableCollection<DeliveryModel>();
                 
            limitNum = 100;
            IsAllProduct = true;
            IsEnableBtn = true;
        }
        #endregion

        #region 公共函数

        /// <summary>
        /// Indexes directly into the collection; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public DeliveryModel GetModel(Int32 index)
        {
            return DeliveryItemCollection[index];
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each get builds a new RelayCommand; the commands hold no state of their own and read and
        /// write the view model's members when they run.
        /// </summary>
        public ICommand FirstPageCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Loads the first page only when nothing is shown yet, so running it again
                    // while rows are present does nothing.
                    if (DeliveryItemCollection.Count == 0)
                    {
                        ItemIndex = 1;

                        MoreBtnText = "更多...";

                        // An empty position asks for the first page. The next-page commands send
                        // a row's PositionStr there instead.
                        CoreComm.Instance().ReqSpQueryPositionSingleProduct("", limitNum, "", "", "", "DeliveryViewModel");
                    }
                });
            }
        }

        public ICommand RefreshPageCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Unlike FirstPageCmd this runs unconditionally: it resets the numbering and
                    // the button text and empties the list before asking for the first page again.
                    ItemIndex = 1;

                    MoreBtnText = "更多...";

                    DeliveryItemCollection.Clear();

                    CoreComm.Instance().ReqSpQueryPositionSingleProduct("", limitNum, "", "", "", "DeliveryViewModel");
                });
            }
        }

        public ICommand NextPageCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Needs a last row to take the cursor from and the ready button text; the
                    // loading text set next blocks further requests until the reply restores it.
                    if (DeliveryItemCollection.Count > 0 && MoreBtnText == "更多...")
                    {
                        MoreBtnText = "加载中...";

                        // The cursor is the PositionStr of the last row shown, so the server
                        // continues after it; the last argument is empty here, unlike in the
                        // first-page calls.
                        CoreComm.Instance().ReqSpQueryPositionSingleProduct(DeliveryItemCollection[DeliveryItemCollection.Count - 1].PositionStr, limitNum, "", "", "", "");
                    }
                });
            }
        }

        public ICommand SearchPageCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same reset as RefreshPageCmd, but the query carries the three search
                    // filters.
                    ItemIndex = 1;

                    MoreBtnText = "更多...";

                    DeliveryItemCollection.Clear();

                    CoreComm.Instance().ReqSpQueryPositionSingleProduct("", limitNum, SearchCode, SearchProductCode, SearchProductName, "DeliveryViewModel");
                });
            }
        }

        public ICommand SearchNextPageCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (DeliveryItemCollection.Count > 0 && MoreBtnText == "更多...")
                    {
                        MoreBtnText = "加载中...";

                        // Sends the filters again along with the cursor so the next page stays
                        // within the same search.
                        CoreComm.Instance().ReqSpQueryPositionSingleProduct(DeliveryItemCollection[DeliveryItemCollection.Count - 1].PositionStr, limitNum, SearchCode, SearchProductCode, SearchProductName, "");
                    }
                });
            }
        }

        /// <summary>
        /// ReqSpDeliveryApply is sent from the dialog callback only on OK or Yes, so Cancel sends
        /// nothing; the reply comes back in ResSpDeliveryApply.
        /// </summary>
        public void SendRequestDeliveryApply()
        {
            string msg = "是否确认提交?";

            DialogMessage message = new DialogMessage(msg, result =>
            {
                if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                {
                    // The fields are read when the user answers, not when the dialog is built, so
                    // edits made while the dialog is open are the ones submitted.
                    CoreComm.Instance().ReqSpDeliveryApply(StockCode, ProductCode, Address, PostCode, Contact, Telephone, "");
                }
            }
            )
            {
                Caption = "免税提货通知",
                Button = MessageBoxButton.OKCancel,
                Icon = MessageBoxImage.Question
            };
            Messenger.Default.Send(message, UniqueId);
        }

        /// <summary>
        /// Cancel uses the stock and product codes of the given row, not the StockCode and
        /// ProductCode fields.
        /// </summary>
        public void SendRequestCancelDeliveryApply(DeliveryModel model)
        {
            string msg = "是否撤销?";
            DialogMessage message = new DialogMessage(msg, result =>
            {
                if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                {
                    CoreComm.Instance().ReqSpCancelDeliveryApply(model.StockCode, model.ProductCode, "");
                }

            }
            )
            {
                Caption = "免税提货撤销",
                Button = MessageBoxButton.OKCancel,
                Icon = MessageBoxImage.Question
            };
            Messenger.Default.Send(message, UniqueId);
        }
        #endregion

        #region ResponseFromServer
        /// <summary>
        /// May run off the UI thread, so the collection and button text are touched only inside
        /// CheckBeginInvokeOnUI, which runs the work at once on the UI thread and otherwise queues
        /// it to the dispatcher.
        /// </summary>
        public override void ResSpQueryPositionSingleProduct(WfDataSet dataset)
        {
            IsEnableBtn = true;
            if (dataset.ReturnCode == 0)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // A page of at least limitNum rows may have more after it, so the ready text
                    // is restored; if a next-page request returns 37 rows, the loading text stays
                    // and further next-page commands are refused.
                    if (dataset.Value.Count >= limitNum)
                    {
                        MoreBtnText = "更多...";
                    }

                    dataset.Value.ForEach(dict =>
                    {
                        // Each row uses up one ItemIndex value; its position field becomes the
                        // cursor for the next page request when this row is last.
                        DeliveryModel model = new DeliveryModel
                        {
                            Index = ItemIndex++,
                            StockCode = dict["stockcode"],
                            ProductCode = dict["productcode"],
                            ProductName = dict["productname"],
                            ProductHolder = dict["productholder"],
                            Time = dict["recordtime"],
                            PositionStr = dict["position"],
                        };

                        // The status code sets the state label, the colours and whether the cancel
                        // operation is shown.
                        SetStatus(dict["approvalstatus"], model);

                        DeliveryItemCollection.Add(model);
                    });
                });
            }
            else
            {
                // When ReturnCode is nonzero, no rows are added and the error text is shown;
                // MoreBtnText keeps its current value.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString("MSTR_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error, MsgDirection.None, null);
                });
            }
        }

        /// <summary>
        /// The fields are cleared and the list reloaded only on success, but a result dialog is
        /// sent in both cases.
        /// </summary>
        public override void ResSpDeliveryApply(WfDataSet dataset)
        {
            DialogMessage message;
            if (dataset.ReturnCode == 0)
            {
                message = new DialogMessage("免税提货申请成功", null)
                {
                    Caption = CoreResource.GetString("MSTR_TIPS"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Asterisk
                };

                StockCode = "";
                ProductCode = "";

                if (IsAllProduct)
                {
                    // The reload is queued to the UI thread because it clears and refills the
                    // bound collection.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        RefreshPageCmd.Execute(null);
                    });
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        SearchPageCmd.Execute(null);
                    });
                }

            }
            else
            {
                message = new DialogMessage(dataset.ErrorInfo, null)
                {
                    Caption = CoreResource.GetString("MSTR_ERROR"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                };
            }

            Messenger.Default.Send(message, UniqueId);
        }

        /// <summary>
        /// Handled the same way as ResSpDeliveryApply, with its own success text.
        /// </summary>
        public override void ResSpCancelDeliveryApply(WfDataSet dataset)
        {
            DialogMessage message;
            if (dataset.ReturnCode == 0)
            {
                message = new DialogMessage("免税提货撤销成功", null)
                {
                    Caption = CoreResource.GetString("MSTR_TIPS"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Asterisk
                };

                StockCode = "";
                ProductCode = "";

                if (IsAllProduct)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        RefreshPageCmd.Execute(null);
                    });
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        SearchPageCmd.Execute(null);
                    });
                }
            }
            else
            {
                message = new DialogMessage(dataset.ErrorInfo, null)
                {
                    Caption = CoreResource.GetString("MSTR_ERROR"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                };
            }

            Messenger.Default.Send(message, UniqueId);
        }

        #endregion

        #region 私有函数
        /// <summary>
        /// Only "D" makes the operation visible, with the cancel text; "?" sets an operation text
        /// but keeps it collapsed. Any other code matches no branch and leaves the display fields
        /// as the new model had them.
        /// </summary>
        private void SetStatus(string status, DeliveryModel model)
        {
            model.Status = status;
            if (model.Status == "D")
            {
                model.State = "待审批";
                model.OperationVisible = Visibility.Visible;
                model.OperationText = "撤销";
                model.StateTextColor = "Orange";
                model.OperationColor = "Orange";
            }
            else if (model.Status == "3")
            {
                model.State = "不通过";
                model.OperationVisible = Visibility.Collapsed;
                model.StateTextColor = "Orange";
                model.OperationColor = "Orange";
            }
            else if (model.Status == "I")
            {
                model.State = "已同意";
                model.OperationVisible = Visibility.Collapsed;
                model.StateTextColor = "Orange";
                model.OperationColor = "Orange";
            }
            else if (model.Status == "?")
            {
                model.State = "待发卡";
                model.OperationVisible = Visibility.Collapsed;
                model.OperationText = "下载";
                model.StateTextColor = "Orange";
                model.OperationColor = "Orange";
            }
            else if (model.Status == "#")
            {
                model.State = "签收完成";
                model.OperationVisible = Visibility.Collapsed;
                // Only this branch sets the state colour to Gray, while every branch sets
                // OperationColor to Orange.
                model.StateTextColor = "Gray";
                model.OperationColor = "Orange";

            }
            else if (model.Status == "F")
            {
                model.State = "已过期";
                model.OperationVisible = Visibility.Collapsed;
                model.StateTextColor = "Orange";
                model.OperationColor = "Orange";
            }
        }

        #endregion
    }
}
