/*
 * Code-behind for a delivery request screen: an entry form, a paged list of existing requests, and
 * a side panel opened and closed by storyboards. The submit handler copies the form text into the
 * view model. It then checks each field in turn and asks the view model to send the request only
 * if every check passes. List rows can be reopened in the form for editing or cancelled, depending
 * on their status. Scrolling near the bottom of the list loads the next page. The IsAllProduct
 * flag, set by the refresh, all and search buttons, picks whether that page comes from the full
 * list or from the search results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;

using GalaSoft.MvvmLight.Messaging;

using Tornenor.Base.Common;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using Tornenor.Base.Core;

using WelreTro;
using WelreTro.Core;
using WelreTro.ViewModel;

namespace WelreTro.View.Other
{
    /// <summary>
    /// Interaction logic for DeliveryView.xaml
    /// </summary>
    public partial class DeliveryView : Common.CommonQuoteView
    {
        /// <summary>
        /// Created in the constructor and used as the DataContext; every handler below reads from
        /// it or drives it.
        /// </summary>
        private DeliveryViewModel ViewModel { get; set; }
        /// <summary>
        /// Found on the first Loaded event and then reused by the scroll handler, which assumes it
        /// is already set.
        /// </summary>
        private ScrollViewer scrollViewer;
 
        public DeliveryView()
        {
            InitializeComponent();

            StockCodeTextBox.Focus();
          
            this.ViewModel = new DeliveryViewModel();
            this.DataContext = this.ViewModel;
            // Dialog messages are registered under this same token, so the view model's messages
            // reach only this view instance.
            this.ViewModel.UniqueId = UniqueId;
            // Dialogs requested by the view model are shown on the UI thread, and the button the
            // user picked is handed back through ProcessCallback.
            Messenger.Default.Register<DialogMessage>(this, UniqueId,
                                                        (dlgmsg) => SynContext.Post((state) =>
                                                            {
                                                                MessageBoxResult result = FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, null);
                                                                dlgmsg.ProcessCallback(result);
                                                            }, null)
                                                      );

            this.IsVisibleChanged += DelegateInfoView_IsVisibleChanged;

            this.Loaded += (sender, args) =>
                {
                    // Loaded can fire more than once; the null check limits the visual tree search
                    // to the first time.
                    if (scrollViewer == null)
                    {
                        scrollViewer = GetScrollViewer(listViewDelivery, "");


                        // Only vertical scroll bars get the handler. Removing it before adding
                        // keeps a bar from being subscribed twice.
                        List<System.Windows.Controls.Primitives.ScrollBar> foundControls = GetVisualChildCollection<System.Windows.Controls.Primitives.ScrollBar>(listViewDelivery);
                        foreach (System.Windows.Controls.Primitives.ScrollBar control in foundControls)
                        {
                            if (control.Orientation == Orientation.Vertical)
                            {
                                control.ValueChanged -= ScrollBar_ValueChanged;
                                control.ValueChanged += ScrollBar_ValueChanged;
                            }
                        }
                    }
                };
        }


        void DelegateInfoView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Each time the view becomes visible, the list reloads from the first page.
                this.ViewModel.FirstPageCmd.Execute(null);
            }
        }       

        #region Control Event Handler

        /// <summary>
        /// 配送申请
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_ButtonClick(object sender, RoutedEventArgs e)
        {   //申请编号为空，返回
            // The view model properties are refreshed from the text boxes before validating, so
            // both the checks and the request use the current input.
            this.ViewModel.StockCode = this.StockCodeTextBox.Text;
            this.ViewModel.ProductCode = this.ProductCodeTextBox.Text;
            this.ViewModel.Address = this.AddressTextBox.Text;
            this.ViewModel.PostCode = this.PostCodeTextBox.Text;
            this.ViewModel.Contact = this.ContactTextBox.Text;
            this.ViewModel.Telephone = this.TelephoneTextBox.Text;

            // Checks run in a fixed order and stop at the first failure, so only one error message
            // is shown per click.
            if (string.IsNullOrEmpty(this.ViewModel.StockCode))
            {
                FXMessageManager.Instance().Show("_ORDID_EERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.IsNullOrEmpty(this.ViewModel.ProductCode))
            {
                FXMessageManager.Instance().Show("_PRODECT_EERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.IsNullOrEmpty(this.ViewModel.Address))
            {
                FXMessageManager.Instance().Show("_ADDRESS_EERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The address must contain at least one character in the U+4E00 to U+9FA5 range, not
            // just be non-empty.
            if (!HasChinese(this.ViewModel.Address))
            {
                FXMessageManager.Instance().Show("_ADDRESS_ERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.IsNullOrEmpty(this.ViewModel.Telephone))
            {
                FXMessageManager.Instance().Show("_DELEMPHONE_EERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Either format is accepted. For example, 13812345678 passes IsMobile, and 1234567
            // passes IsTelephone.
            if (!IsTelephone(this.ViewModel.Telephone) && !IsMobile(this.ViewModel.Telephone))
            {
                FXMessageManager.Instance().Show("_DELEMPHONE_ERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.IsNullOrEmpty(this.ViewModel.Contact))
            {
                FXMessageManager.Instance().Show("_CONTACT_EERROR", Tornenor.Base.Core.CoreResource.GetString("_TIPS"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.ViewModel.SendRequestDeliveryApply();

            
        }
        #endregion

        #region Delivery
        /// <summary>
        /// 修改或撤销配送信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOperation_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The command parameter holds a 1-based row number, so one is subtracted to get the
            // model and list index.
            int listViewIndex = Convert.ToInt32(btn.CommandParameter);
            var model = ViewModel.GetModel(listViewIndex-1); 
            // Only two statuses lead to an action: new rows are loaded into the form, and
            // delivered rows are cancelled. Any other status does nothing.
            if (model.Status == Tornenor.Base.Core.CustOrderStatusType.sNew)//新建状态修改
            {
                AddressTextBox.Focus();
                this.ViewModel.StockCode = model.StockCode;
                this.ViewModel.ProductCode = model.ProductCode;
                listViewDelivery.SelectedIndex = listViewIndex - 1;
                // ButtonClosePanel is visible only while the panel is open, so a collapsed close
                // button means the panel must be opened.
                if (ButtonClosePanel.Visibility == Visibility.Collapsed)
                {
                    ButtonOpenPanel_OnClick(null, null);
                }
            }
            else if (model.Status == Tornenor.Base.Core.CustOrderStatusType.sDelivered)//配送已审核
            {
                this.ViewModel.SendRequestCancelDeliveryApply(model);//撤销配送
            }
        }
        #endregion
        
        #region pageup
        //公共事件 翻页鼠标到结尾时自动加载下一页的方式
        //此处是配送申请

        //滚动条滚动事件
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Fires when the view is within 10 units of the bottom. With extent 500 and viewport
            // 200, an offset of 291 gives 501, which is at least 500, so the next page is
            // requested.
            if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight + 10 >= scrollViewer.ExtentHeight)
            {
                // The flag keeps paging on the same source the list was last filled from.
                if (this.ViewModel.IsAllProduct)
                {
                    this.ViewModel.NextPageCmd.Execute(null);
                }
                else
                {
                    this.ViewModel.SearchNextPageCmd.Execute(null);
                }

            }
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Refresh and the all button switch paging back to the full list before reloading.
            this.ViewModel.IsAllProduct = true;
            this.ViewModel.RefreshPageCmd.Execute(null);
        }
        private void AllProductButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.IsAllProduct = true;
            this.ViewModel.IsEnableBtn = false;
            this.ViewModel.RefreshPageCmd.Execute(null);
        }

        private void SearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.IsAllProduct = false;
            // Clearing the flag makes later scroll paging go through SearchNextPageCmd.
            this.ViewModel.SearchPageCmd.Execute(null);
        }

        #endregion

        #region open or close

        /// <summary>
        /// Swapping which toggle button is visible records the panel state that
        /// ButtonOperation_OnClick checks.
        /// </summary>
        private void StoryboardClose_Completed(object sender, EventArgs e)
        {
            ButtonOpenPanel.Visibility = Visibility.Visible;
            ButtonClosePanel.Visibility = Visibility.Collapsed;
        }

        private void StoryboardOpen_Completed(object sender, EventArgs e)
        {
            ButtonOpenPanel.Visibility = Visibility.Collapsed;
            ButtonClosePanel.Visibility = Visibility.Visible;
        }

        private void ButtonClosePanel_OnClick(object sender, RoutedEventArgs e)
        {
            // The storyboard is looked up as a resource, and its Completed handlers update the
            // button visibility.
            var storyboard = this.FindResource("StoryboardClose") as Storyboard;
            storyboard.Begin();
        }

        private void ButtonOpenPanel_OnClick(object sender, RoutedEventArgs e)
        {
            var storyboard = this.FindResource("StoryboardOpen") as Storyboard;
            storyboard.Begin();
        }
        #endregion

        #region find control

        //回车事件
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus through the order stock, product, address, telephone, postcode,
            // contact. On the contact box it submits the form and returns focus to the stock code
            // box.
            if (e.Key == Key.Enter)
            {
                if (sender == StockCodeTextBox)
                {
                    ProductCodeTextBox.Focus();
                }
                else if(sender == ProductCodeTextBox)
                {
                    AddressTextBox.Focus();
                }
                else if (sender == AddressTextBox)
                {
                    TelephoneTextBox.Focus();
                }
                else if (sender == TelephoneTextBox)
                {
                    PostCodeTextBox.Focus();
                }
                else if (sender == PostCodeTextBox)
                {
                    ContactTextBox.Focus();
                }
                else if (sender == ContactTextBox)
                {
                    OK_ButtonClick(null, null);
                    StockCodeTextBox.Focus();
                }
                // Enter is marked handled whichever text box raised it, not only the six listed.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Depth-first search: each child is checked and then searched before its next sibling, so
        /// the first match in tree order wins. Returns null if nothing matches.
        /// </summary>
        private ScrollViewer GetScrollViewer(DependencyObject dpObj, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dpObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(dpObj, i);
                if (child is ScrollViewer)
                {
                    if (((ScrollViewer)child).Name == name)
                    {
                        return (ScrollViewer)child;
                    }
                }
                object obj = GetScrollViewer(child, name);
                if (obj != null)
                {
                    return (ScrollViewer)obj;
                }
            }
            return null;
        }

        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // A matching element is collected, but its own children are not searched, so a T
                // nested inside another T is not included.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        #endregion

        #region 手机号码验证
        /// <summary>
        /// 验证是否电话号码
        /// </summary>
        /// <param name="str_telephone">电话号码</param>
        /// <returns>true/false</returns>
        public bool IsTelephone(string str_telephone)
        {
            // The pattern is not anchored, so any run of 7 or 8 digits anywhere in the string is
            // enough.
            return Regex.IsMatch(str_telephone, @"\d{7,8}");
        }

        /// <summary>
        /// 验证是否手机号码
        /// </summary>
        /// <param name="str_handset">手机号码</param>
        /// <returns>true/false</returns>
        public bool IsMobile(string str_handset)
        {
            // The pattern is anchored and allows 7 to 11 characters. For 13812345678: 1, then 3,
            // then the digit 8, then eight more digits.
            return Regex.IsMatch(str_handset, @"^1[3|5|8][0-9]\d{4,8}$");
        }

        /// <summary>
        /// 验证是否邮政编码
        /// </summary>
        /// <param name="str_postalcode">邮政编码</param>
        /// <returns>true/false</returns>
        public bool IsPostalcode(string str_postalcode)
        {
            // Anchored: the whole string must be exactly six digits.
            return Regex.IsMatch(str_postalcode, @"^\d{6}$");
        }
        #endregion

        #region 中文判断
        /// <summary>
        /// 含汉字返回true,不含返回false
        /// </summary>
        /// <param name="StrChineseString"></param>
        /// <returns></returns>
        public bool HasChinese(string StrChineseString)
        { 
            // True as soon as one character falls in U+4E00 to U+9FA5, the CJK unified ideograph
            // range.
            return Regex.IsMatch(StrChineseString, @"[\u4e00-\u9fa5]");
        }
        #endregion
    }
}
