/*
 * Holds one order row as eleven string properties plus a selection flag, and each setter raises
 * MvvmLight's property-changed notification so bound views refresh. The public constructor and
 * Update fill every string property from a key-value dictionary. Most values are copied as they
 * are, while three coded values pass through the static Resolve methods, which turn a code into
 * text looked up with CoreResource. Update can be called again on an existing instance to refresh
 * it in place. The protected constructor lets a subclass build an instance without running this
 * Update.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using Tornenor.Base.Core;

namespace WelreTro.ViewModel.Model
{
    public class OrderModel : ViewModelBase
    {
        #region Var
        private string _symbol;

        private string _name;

        private string _entrustBs;

        private string _entrustAmount;

        private string _entrustPrice;

        private string _businessAmount;

        private string _businessPrice;
        
        private string _entrustStatus;

        private string _entrustProp;

        private string _entrustTime;

        private string _entrustNo;

        #endregion

        #region Property

        public string Symbol
        {
            get { return _symbol; }
            // Every setter here raises PropertyChanged even when the new value equals the old one,
            // so each Update call notifies for all eleven string properties.
            set { _symbol = value; RaisePropertyChanged(nameof(Symbol));}
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged(nameof(Name));}
        }

        public string EntrustBs
        {
            get { return _entrustBs; }
            set { _entrustBs = value; RaisePropertyChanged(nameof(EntrustBs));}
        }

        public string EntrustAmount
        {
            get { return _entrustAmount; }
            set { _entrustAmount = value; RaisePropertyChanged(nameof(EntrustAmount));}
        }

        public string EntrustPrice
        {
            get { return _entrustPrice; }
            set { _entrustPrice = value; RaisePropertyChanged(nameof(EntrustPrice));}
        }

        public string BusinessAmount
        {
            get { return _businessAmount; }
            set { _businessAmount = value; RaisePropertyChanged(nameof(BusinessAmount));}
        }

        public string BusinessPrice
        {
            get { return _businessPrice; }
            set { _businessPrice = value; RaisePropertyChanged(nameof(BusinessPrice));}
        }
        
        public string EntrustStatus
        {
            get { return _entrustStatus; }
            set { _entrustStatus = value; RaisePropertyChanged(nameof(EntrustStatus));}
        }

        public string EntrustProp
        {
            get { return _entrustProp; }
            set { _entrustProp = value; RaisePropertyChanged(nameof(EntrustProp));}
        }

        public string EntrustTime
        {
            get { return _entrustTime; }
            set { _entrustTime = value; RaisePropertyChanged(nameof(EntrustTime));}
        }

        public string EntrustNo
        {
            get { return _entrustNo; }
            set { _entrustNo = value; RaisePropertyChanged(nameof(EntrustNo));}
        }

        private bool _isSelected;

        /// <summary>
        /// Update never assigns this, so refilling an order from fresh data leaves the selection as
        /// it was.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every field at its default (null strings, false) and skips Update, so
        /// OrderSpModel can run its own tolerant Update instead.
        /// </summary>
        protected OrderModel() { }

        /// <summary>
        /// The dictionary must hold every key that Update reads.
        /// </summary>
        public OrderModel(System.Collections.Generic.Dictionary<string, string> dictionary)
        {
            Update(dictionary);
        }

        /// <summary>
        /// Reads each key with the dictionary indexer. A dictionary lacking any one key throws
        /// KeyNotFoundException partway through, after the properties set before it have already
        /// changed and notified. Values are copied as strings with no parsing.
        /// </summary>
        public void Update(System.Collections.Generic.Dictionary<string, string> dictionary)
        {
            #region Symbol

            Symbol = dictionary["anO1SSpLdGZpNNkLTb"];
            #endregion

            #region Name
            Name = dictionary["KrALaXUn1Yc9OZsViE"];
            #endregion

            #region EntrustBs
            EntrustBs = ResolveEntrustBs(dictionary["vCVOtRMALCbWsAuoxh"]);
            #endregion

            #region EntrustAmount
            EntrustAmount = dictionary["EeXQQZfbWrq3Drv2dN"];
            #endregion

            #region EntrustPrice
            EntrustPrice = dictionary["aWDoe3S8A0oBi2gyVj"];
            #endregion

            #region BusinessAmount
            BusinessAmount = dictionary["KlD6TpeWx95Alx66yY"];
            #endregion

            #region BusinessPrice
            BusinessPrice = dictionary["rOgstWCviLVrYuCNnN"];
            #endregion

            #region EntrustStatus
            // An unrecognised status code, for example "7", leaves EntrustStatus empty rather than
            // failing.
            EntrustStatus = ResolveEntrustStatus(dictionary["4Drdx4XCD3aCSm2CCn"]);
            #endregion

            #region EntrustProp
            EntrustProp = ResolveEntrustProp(dictionary["7y0kbOy5eJYBramTTc"]);
            #endregion

            #region EntrustTime
            EntrustTime = dictionary["LVFWFErP21m1ggKmj6"];
            #endregion

            #region EntrustNo
            EntrustNo = dictionary["cGJfy4z4y6AbZ7K9jO"];
            #endregion
        }

        #endregion

        #region Static

        /// <summary>
        /// Maps a one-character code to resource text: "0", "Y" and "N" each select a fixed
        /// resource key. Any other value returns an empty string, including null, because a switch
        /// on a null string falls to default. It is protected so the subclass can reuse it.
        /// </summary>
        protected static string ResolveEntrustProp(string prop)
        {
            switch (prop)
            {
                case "0":
                    return CoreResource.GetString("KL2fUPsCeHDRKxsoxB");
                case "Y":
                    return CoreResource.GetString("sFVCbWJEHrN07LUhZy");
                case "N":
                    return CoreResource.GetString("pCdJK56q78ddsHnDY8");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Recognises nine codes: "0" to "6", "9" and "B". "7", "8" and everything else give an
        /// empty string. Unlike the other two resolvers it is public, so it can be called from
        /// outside the class hierarchy.
        /// </summary>
        public static string ResolveEntrustStatus(string status)
        {
            switch (status)
            {
                case "0":
                    return CoreResource.GetString("56H0thTWuJ7oQSSsHY");
                case "1":
                    return CoreResource.GetString("XALpAK7MoE9QdEkvhC");
                case "2":
                    return CoreResource.GetString("RUT8AA0WLzHah5Ssc0");
                case "3":
                    return CoreResource.GetString("rIYIs5zhTn3DzAImkZ");
                case "4":
                    return CoreResource.GetString("S6aFFMSWsZbxbesUnU");
                case "5":
                    return CoreResource.GetString("NJLwPH7Upp18txBPac");
                case "6":
                    return CoreResource.GetString("oSTG3XjluvxKrzNNHb");
                case "9":
                    return CoreResource.GetString("YJ8bl5ZhEyC99Te4lT");
                case "B":
                    return CoreResource.GetString("zuTxFnGfRDGiRTZ5am");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only "B" and "S" resolve. Matching is case-sensitive, so "b" yields an empty string.
        /// </summary>
        protected static string ResolveEntrustBs(string bs)
        {
            switch (bs)
            {
                case "B":
                    return CoreResource.GetString("DLpy9yyMYr2Lnws5lT");
                case "S":
                    return CoreResource.GetString("mLRmpH9DS06hBDf7O6");
                default:
                    return "";
            }
        }

        #endregion

    }
}
