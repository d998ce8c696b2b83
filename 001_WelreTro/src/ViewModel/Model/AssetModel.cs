/*
 * Holds a balance snapshot as display strings copied from a dictionary of named fields, and each
 * setter raises PropertyChanged so bound views refresh. The public constructor and Update read the
 * same nine keys, so the first snapshot and later refreshes fill the same properties. Account is
 * never filled from the dictionary and must be set separately. The protected constructor lets
 * subclasses fill only part of the snapshot.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace WelreTro.ViewModel.Model
{
    public class AssetModel : ViewModelBase
    {
        /// <summary>
        /// Leaves every property null, for subclasses that copy only a subset of keys.
        /// </summary>
        protected AssetModel() { }

        /// <summary>
        /// Each key is read with the indexer, so a dictionary lacking any of the nine keys throws
        /// KeyNotFoundException, and a null dictionary throws at the first read.
        /// </summary>
        public AssetModel(Dictionary<string, string> dictionary)
        {
            CurrentBalance = dictionary["当前余额"];
            EnableBalance = dictionary["可用金额"];
            AssetBalance = dictionary["股票余额"];
            FrozenBalance = dictionary["冻结金额"];
            UnfrozenBalance = dictionary["解冻金额"];
            FetchBalance = dictionary["可取金额"];
            BeginBalance = dictionary["上次余额"];
            FetchCash = dictionary["可取现金"];
            MarketValue = dictionary["市值"];
        }

        /// <summary>
        /// Mirrors the constructor key for key, so adding a field means changing both. A missing
        /// key throws KeyNotFoundException after the earlier properties were already overwritten,
        /// which leaves a mix of old and new values. Every property raises a change notice even
        /// when its value is unchanged.
        /// </summary>
        public void Update(Dictionary<string, string> dictionary)
        {
            CurrentBalance = dictionary["当前余额"];
            EnableBalance = dictionary["可用金额"];
            AssetBalance = dictionary["股票余额"];
            FrozenBalance = dictionary["冻结金额"];
            UnfrozenBalance = dictionary["解冻金额"];
            FetchBalance = dictionary["可取金额"];
            BeginBalance = dictionary["上次余额"];
            FetchCash = dictionary["可取现金"];
            MarketValue = dictionary["市值"];
        }

        private string _currentBalance;
        public string CurrentBalance
        {
            get { return _currentBalance; }
            set
            {
                _currentBalance = value;
                // The name string must match the property name exactly or bindings to it won't
                // refresh, and the same holds for every setter here.
                RaisePropertyChanged("CurrentBalance");
            }
        }


        private string _enableBalance;
        public string EnableBalance
        {
            get { return _enableBalance; }
            set
            {
                _enableBalance = value;
                RaisePropertyChanged("EnableBalance");
            }
        }


        private string _assetBalance;
        public string AssetBalance
        {
            get { return _assetBalance; }
            set
            {
                _assetBalance = value;
                RaisePropertyChanged("AssetBalance");
            }
        }

        private string _frozenBalance;
        public string FrozenBalance
        {
            get { return _frozenBalance; }
            set
            {
                _frozenBalance = value;
                RaisePropertyChanged("FrozenBalance");
            }
        }

        private string _unfrozenBalance;
        public string UnfrozenBalance
        {
            get { return _unfrozenBalance; }
            set
            {
                _unfrozenBalance = value;
                RaisePropertyChanged("UnfrozenBalance");
            }
        }

        private string _fetchBalance;
        public string FetchBalance
        {
            get { return _fetchBalance; }
            set
            {
                _fetchBalance = value;
                RaisePropertyChanged("FetchBalance");
            }
        }

        private string _beginBalance;
        public string BeginBalance
        {
            get { return _beginBalance; }
            set
            {
                _beginBalance = value;
                RaisePropertyChanged("BeginBalance");
            }
        }

        private string _fetchCash;
        public string FetchCash
        {
            get { return _fetchCash; }
            set
            {
                _fetchCash = value;
                RaisePropertyChanged("FetchCash");
            }
        }

        private string _marketValue;
        public string MarketValue
        {
            get { return _marketValue; }
            set
            {
                _marketValue = value;
                RaisePropertyChanged("MarketValue");
            }
        }

        /// <summary>
        /// This is outside the dictionary mapping, so neither the constructor nor Update touches
        /// it.
        /// </summary>
        private string _account;
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }
    }
}
