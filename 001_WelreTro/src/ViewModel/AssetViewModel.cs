/*
 * Holds the client's asset record for display. ReqQueryAsset sends an asset query through the
 * CoreComm singleton. When ResQueryAsset gets a successful reply, the first row becomes Asset and
 * the collection is replaced by that single item on the UI thread. A failed reply is sent on as a
 * NotificationMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;
using Tornenor.Base.Common;
using WelreTro.Utility;

namespace WelreTro.ViewModel
{
    public class AssetViewModel : CommonViewModel
    {
        private AssetModel _asset;
        private ObservableCollection<AssetModel> _assetCollection;
        private ListCollectionView _assetCollectionView;

        public AssetViewModel()
        {
            _assetCollection = new ObservableCollection<AssetModel>();
            AssetCollectionView = new ListCollectionView(AssetCollection);
        }

        public AssetModel Asset
        {
            get { return _asset; }
            set
            {
                _asset = value;
                RaisePropertyChanged("Asset");
            }
        }

        public ObservableCollection<AssetModel> AssetCollection
        {
            get { return _assetCollection; }
            // Replacing the collection raises no change notification, and AssetCollectionView
            // still wraps the instance created in the constructor.
            set { _assetCollection = value; }
        }

        public ListCollectionView AssetCollectionView
        {
            get { return _assetCollectionView; }
            set
            {
                _assetCollectionView = value;
                RaisePropertyChanged("AssetCollectionView");
            }
        }

        public ICommand ReqQueryAsset
        {
            get
            {
                // Each read builds a new command. Running it only sends the request with an empty
                // argument and does not wait for any reply.
                return new RelayCommand(delegate { CoreComm.Instance().ReqQueryAsset(""); });
            }
        }

        public override void ResQueryAsset(WfDataSet dataset)
        {
            if (dataset.ReturnCode == WFErrorCode.Success)
            {
                // A successful reply with no rows leaves the previous Asset and collection
                // untouched. Any rows after the first are ignored.
                if (dataset.Value.Count > 0)
                {
                    Asset = new AssetModel(dataset.Value[0]);

                    // Asset is set on the calling thread, but the bound collection is changed
                    // through the UI dispatcher.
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

        public override void Reset()
        {
            base.Reset();
            // Only Asset is cleared; the collection keeps its last row.
            Asset = null;
        }
    }
}
