/*
 * Lets the user submit a free-text suggestion and reports the server's answer. OnSubmit hands
 * SuggestContent to CoreComm.ReqSuggest. The reply comes back through SuggestView, a
 * CommonQuoteView subclass whose ResSuggest override forwards the data set to the callback the
 * view model passed in its constructor. That callback moves to the UI thread, shows a success box
 * and clears the text when ErrorNo is "0", and otherwise shows the server's ErrorInfo. OnClosed
 * unregisters the view and drops the reference to it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.Core;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// 提交客户意见.
    /// </summary>
    public class SuggestViewModel : ViewModelBase
    {
        #region Member Variable

        /// <summary>
        /// _suggestView is created in the constructor and set to null on close, and it is the
        /// object through which suggestion replies reach this view model.
        /// </summary>
        private string _suggestContent;
        private SuggestView _suggestView;

        #endregion Member Variable
        #region Properties

        public string SuggestContent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _suggestContent; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning an equal string raises no notification, so clearing with string.Empty
                // when the text is already empty is silent.
                if (_suggestContent == value)
                {
                    return;
                }
                _suggestContent = value;
                RaisePropertyChanged("SuggestContent");
            }
        }
        #endregion Properties

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SuggestViewModel()
        {
            // This lambda is the reply handler, and anything that is not a WfDataSet, including
            // null, is ignored.
            _suggestView = new SuggestView(request =>
                                               {
                                                   var dataset = request as WfDataSet;
                                                   if (dataset == null)
                                                   {
                                                       return;
                                                   }
                                                   // CheckBeginInvokeOnUI runs the block directly when
                                                   // already on the dispatcher thread and queues it
                                                   // there otherwise, which the message box and the
                                                   // bound SuggestContent need.
                                                   DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                                                             {
                                                                                                 // ErrorNo is compared with the string "0", and any
                                                                                                 // other value, including null, goes to the error
                                                                                                 // branch.
                                                                                                 if (dataset.ErrorNo == "0")
                                                                                                 {
                                                                                                     FXMessageManager.Instance().Show(CoreResource.GetString(StringId.IDS_SUGGEST_SUSESS),
                                                                                                                                      CoreResource.GetString(StringId.IDS_TRADE),
                                                                                                                                      MessageBoxButton.OK, MessageBoxImage.Information,
                                                                                                                                      MsgDirection.None, null);
                                                                                                     // The text is cleared only after a success, so a
                                                                                                     // failed submission keeps the user's text for
                                                                                                     // another try.
                                                                                                     SuggestContent = string.Empty;
                                                                                                 }
                                                                                                 else
                                                                                                 {
                                                                                                     FXMessageManager.Instance().Show(dataset.ErrorInfo,
                                                                                                                                      CoreResource.GetString(StringId.IDS_TRADE),
                                                                                                                                      MessageBoxButton.OK, MessageBoxImage.Error,
                                                                                                                                      MsgDirection.None, null);
                                                                                                 }
                                                                                             });
                                               });
        }

        #endregion
        public ICommand OnClosed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var command = new Action(() =>
                                             {
                                                 // The null check makes repeated close commands
                                                 // harmless, because only the first one unregisters.
                                                 if (null != _suggestView)
                                                 {
                                                     _suggestView.DoUnRegister();
                                                     _suggestView = null;
                                                 }
                                             });

                return new RelayCommand(command);
            }
        }
        public ICommand OnSubmit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Sends whatever SuggestContent holds when the command executes, with no check for
                // empty text here, and the result arrives later through SuggestView.ResSuggest.
                var command = new Action(() => CoreComm.Instance().ReqSuggest(SuggestContent));
                return new RelayCommand(command);
            }
        }
    }

    /// <summary>
    /// SuggestView
    /// </summary>
    class SuggestView : CommonQuoteView
    {
        /// <summary>
        /// The callback is supplied by the owner and may be null, in which case replies are only
        /// passed to the base class.
        /// </summary>
        private readonly ObjectDelegate _responseHandler;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SuggestView(ObjectDelegate responseHandler)
        {
            _responseHandler = responseHandler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ResSuggest(WfDataSet dataset)
        {
            // The base handling runs first, and then the callback sees the same data set.
            base.ResSuggest(dataset);
            if (_responseHandler != null)
            {
                _responseHandler(dataset);
            }
        }
        /// <summary>
        /// A public wrapper that lets the view model call UnRegister on the base view when closing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUnRegister()
        {
            UnRegister();
        }
    }
}
