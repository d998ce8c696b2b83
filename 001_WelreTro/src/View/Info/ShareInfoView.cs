/*
 * Forwards share-info query responses to a callback supplied by the owning window, after the base
 * class has handled them. It exposes UnRegister so the window can detach it when it closes.
 */
using Tornenor.Base.API;
using Tornenor.Base.Common;
using WelreTro.Core;
using WelreTro.Common;

namespace WelreTro.View.Info
{
    class ShareInfoView: CommonQuoteView
    {
        private readonly ObjectDelegate _responseHandler;
        public ShareInfoView(ObjectDelegate responseHandler)
        {
            _responseHandler = responseHandler;
        }


        public override void ResQueryShareInfo(WfDataSet dataset)
        {
            base.ResQueryShareInfo(dataset);
            if (_responseHandler != null)
            {
                _responseHandler(dataset);
            }
        }


        public void DoUnRegister()
        {
            UnRegister();
        }
    }
}
