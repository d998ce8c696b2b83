/*
 * Holds one trade record as bindable properties: each setter stores its value and raises
 * PropertyChanged with the property's name, so bound views refresh. The dictionary constructors
 * read fixed keys from a string map and pass the side and property codes through the Resolve
 * methods, which turn them into localized text from CoreResource. TradeSpModel fills the same
 * properties but reads its name and number from other keys and maps property codes 1 and 2 the
 * other way round.
 */
using GalaSoft.MvvmLight;
using Tornenor.Base.Core;

namespace WelreTro.ViewModel.Model
{
    //交易/总账
    public class TradeModel : ViewModelBase
    {
        /// <summary>
        /// All trade values are kept as strings exactly as received, with no parsing or formatting.
        /// </summary>
        private string _symbol;
        private string _name;
        private string _entrustBs;
        private string _businessAmount;
        private string _businessPrice;
        private string _businessBalance;
        private string _entrustProp;
        private string _businessTime;
        private string _businessNo;
        private string _account;
        private bool _isSelected;

        /// <summary>
        /// 证券代码
        /// </summary>
        public string Symbol
        {
            get { return _symbol; }
            // The setter raises the notification on every assignment, even when the value is
            // unchanged; every setter in this file follows that pattern.
            set
            {
                _symbol = value;
                RaisePropertyChanged("Symbol");
            }
        }
        /// <summary>
        /// 证券名字
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 买卖标志
        /// </summary>
        public string EntrustBs
        {
            get { return _entrustBs; }
            set
            {
                _entrustBs = value;
                RaisePropertyChanged("EntrustBs");
            }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public string BusinessAmount
        {
            get { return _businessAmount; }
            set
            {
                _businessAmount = value;
                RaisePropertyChanged("BusinessAmount");
            }
        }
        /// <summary>
        /// 成交价格
        /// </summary>
        public string BusinessPrice
        {
            get { return _businessPrice; }
            set
            {
                _businessPrice = value;
                RaisePropertyChanged("BusinessPrice");
            }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        public string BusinessBalance
        {
            get { return _businessBalance; }
            set
            {
                _businessBalance = value;
                RaisePropertyChanged("BusinessBalance");
            }
        }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get { return _entrustProp; }
            set
            {
                _entrustProp = value;
                RaisePropertyChanged("EntrustProp");
            }
        }
        /// <summary>
        /// 成交时间
        /// </summary>
        public string BusinessTime
        {
            get { return _businessTime; }
            set
            {
                _businessTime = value;
                RaisePropertyChanged("BusinessTime");
            }
        }
        /// <summary>
        /// 成交编号
        /// </summary>
        public string BusinessNo
        {
            get { return _businessNo; }
            set
            {
                _businessNo = value;
                RaisePropertyChanged("BusinessNo");
            }
        }
        /// <summary>
        /// 户口名称
        /// </summary>
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }
        /// <summary>
        /// Neither dictionary constructor sets this, so it starts as false.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public TradeModel()
        {
            
        }
        /// <summary>
        /// Every key read here must exist, since the Dictionary indexer throws KeyNotFoundException
        /// for a missing one. The name comes from key ZQMC, and Account is not read, so it stays
        /// null.
        /// </summary>
        public TradeModel(System.Collections.Generic.Dictionary<string, string> dictionary)
        {
            Symbol = dictionary["Symbol"];
            Name = dictionary["ZQMC"];
            // Only the resolved text is kept: "1" becomes the BUY resource string and "2" the SELL
            // string, so the raw code cannot be read back from EntrustBs.
            EntrustBs = ResolveEntrustBs(dictionary["EntrustBs"]);
            BusinessAmount = dictionary["BusinessAmount"];
            BusinessPrice = dictionary["BusinessPrice"];
            BusinessBalance = dictionary["BusinessBalance"];
            EntrustProp = ResolveEntrustProp(dictionary["EntrustProp"]);
            BusinessTime = dictionary["BusinessTime"];
            BusinessNo = dictionary["BusinessNo"];
           
        }

        /// <summary>
        /// Codes "0", "1" and "2" map to the resource keys with the same leading digit; any other
        /// value, including null, yields an empty string.
        /// </summary>
        protected static string ResolveEntrustProp(string prop)
        {
            switch (prop)
            {
                case "0":
                    return CoreResource.GetString("0_EntrustProp_RE_COMMON");
                case "1":
                    return CoreResource.GetString("1_EntrustProp_RE_COMMON");
                case "2":
                    return CoreResource.GetString("2_EntrustProp_RE_COMMON");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Anything other than "1" or "2", including null, gives an empty string rather than an
        /// error.
        /// </summary>
        protected static string ResolveEntrustBs(string bs)
        {
            switch (bs)
            {
                case "1":
                    return CoreResource.GetString("BUY");
                case "2":
                    return CoreResource.GetString("SELL");
                default:
                    return "";
            }
        }
       
    }

  public  class TradeSpModel : TradeModel
    {
        public TradeSpModel()
        {
            
        }

        /// <summary>
        /// Uses SPMC for the name and SBUSINESSNO for the number instead of ZQMC and BusinessNo.
        /// </summary>
        public TradeSpModel(System.Collections.Generic.Dictionary<string, string> dictionary)
        {
            Symbol = dictionary["Symbol"];
            Name = dictionary["SPMC"];
            EntrustBs = ResolveEntrustBs(dictionary["EntrustBs"]);
            BusinessAmount = dictionary["BusinessAmount"];
            BusinessPrice = dictionary["BusinessPrice"];
            BusinessBalance = dictionary["BusinessBalance"];
            // Inside this class the unqualified call binds to the hiding ResolveEntrustProp below,
            // not the base version.
            EntrustProp = ResolveEntrustProp(dictionary["EntrustProp"]);
            BusinessTime = dictionary["BusinessTime"];
            BusinessNo = dictionary["SBUSINESSNO"];
        }
        /// <summary>
        /// Declared with new, so it hides rather than overrides the base method: "2" maps to the 1_
        /// resource and "1" to the 2_ resource, while "0" and the default match the base.
        /// </summary>
        protected static new string ResolveEntrustProp(string prop)
        {
            switch (prop)
            {
                case "0":
                    return CoreResource.GetString("0_EntrustProp_RE_COMMON");
                case "2":
                    return CoreResource.GetString("1_EntrustProp_RE_COMMON");
                case "1":
                    return CoreResource.GetString("2_EntrustProp_RE_COMMON");
                default:
                    return "";
            }
        }
    }
}
