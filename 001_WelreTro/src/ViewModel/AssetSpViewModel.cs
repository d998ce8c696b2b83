/*
 * Asset view model for the Sp asset: its command sends the Sp asset query, and only Sp asset
 * replies fill Asset and the one-row collection inherited from AssetViewModel.
 */
using System;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Input;
using WelreTro.Core;
using WelreTro.ViewModel.Model;
using Tornenor.Base.Common;
using WelreTro.Utility;

namespace WelreTro.ViewModel
{
    public class AssetSpViewModel : AssetViewModel
    {
        /// <summary>
        /// Hides rather than overrides the base command, so a caller gets this one only when it
        /// holds the object as AssetSpViewModel; through an AssetViewModel reference it gets the
        /// base command.
        /// </summary>
        public new ICommand ReqQueryAsset
        {
            get
            {
                return new RelayCommand(delegate { CoreComm.Instance().ReqSpQueryAsset(""); });
            }
        }

        /// <summary>
        /// Left empty so that ordinary asset replies never overwrite the Sp asset shown here.
        /// </summary>
        public override void ResQueryAsset(WfDataSet dataset)
        {
        }

        public override void ResSpQueryAsset(WfDataSet dataset)
        {
            if (dataset.ReturnCode == WFErrorCode.Success)
            {
                if (dataset.Value.Count > 0)
                {
                    Asset = new AssetSpModel(dataset.Value[0]);

                    DispatcherHelper.CheckBeginInvokeOnUI(delegate
                    {
                        AssetCollection.Clear();
                        AssetCollection.Add(Asset);
                    });
                }
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
                Console.WriteLine(dataset.ErrorInfo);
            }
        }
    }
}
