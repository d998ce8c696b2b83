/*
 * Turns string dictionaries keyed by SecuritiesField constants into bindable position rows and a
 * few plain records. PositionModel and PositionSpModel copy values from a dictionary in their
 * constructors and Update methods. Every PositionModel property setter raises a change
 * notification, so bound views refresh on each assignment. Both position classes derive
 * IncomePercent through the shared CalcIncomePercent. ScoreUnfreezeModel fills its fields the same
 * way, but it tolerates missing keys, while the position classes expect every key they read to be
 * present.
 */
using Tornenor.Base.Const;
using Tornenor.Base.Util;
using System;
using System.Collections.Generic;



namespace WelreTro.ViewModel.Model {
    /// <summary>
    /// Bindable row for one held security, with every displayed value kept as a string; Account and
    /// IsSelected are set only by callers.
    /// </summary>
    public class PositionModel : GalaSoft.MvvmLight.ViewModelBase {

        private string _account;

        private string _costPrice;

        private string _currentAmount;

        private string _enableAmount;

        private string _frozenAmount;

        private string _incomeBalance;

        private string _incomePercent;

        private string _lastPrice;

        private string _marketValue;

        private string _name;

        private string _symbol;

        private bool _isSelected;

        /// <summary>
        /// Lets PositionSpModel do its own field copying instead of running the dictionary
        /// constructor below.
        /// </summary>
        protected PositionModel() { }

        /// <summary>
        /// Reads each key through the indexer, so a dictionary lacking any of these keys throws
        /// KeyNotFoundException.
        /// </summary>
        public PositionModel(Dictionary<string, string> dictionary) {
            Symbol = dictionary[SecuritiesField.SecurityCode];
            Name = dictionary[SecuritiesField.SecurityName];
            // Amounts are parsed as double and rewritten with "F0", which rounds away the
            // fraction: "100.00" becomes "100" and "99.6" becomes "100". Text that does not parse
            // becomes an empty string rather than throwing.
            CurrentAmount = double.TryParse(dictionary[SecuritiesField.CurrentAmount], out double tmp1) ? (tmp1.ToString("F0")) : (string.Empty);
            EnableAmount = double.TryParse(dictionary[SecuritiesField.EnableAmount], out double tmp2) ? (tmp2.ToString("F0")) : (string.Empty);
            FrozenAmount = double.TryParse(dictionary[SecuritiesField.FrozenAmount], out double tmp3) ? (tmp3.ToString("F0")) : (string.Empty);
            // Prices and values are kept exactly as received, with no reformatting.
            CostPrice = dictionary[SecuritiesField.CostPrice];
            LastPrice = dictionary[SecuritiesField.LastPrice];
            MarketValue = dictionary[SecuritiesField.MarketValue];
            IncomeBalance = dictionary[SecuritiesField.IncomeBalance];
            IncomePercent = CalcIncomePercent(dictionary);
        }

        /// <summary>
        /// Refreshes only the quantity, price and income fields, leaving Symbol, Name, Account and
        /// IsSelected untouched. Unlike the constructor, amounts are copied as the raw strings,
        /// without the "F0" rounding.
        /// </summary>
        public void Update(Dictionary<string, string> dictionary) {
            CurrentAmount = dictionary[SecuritiesField.CurrentAmount];
            EnableAmount = dictionary[SecuritiesField.EnableAmount];
            FrozenAmount = dictionary[SecuritiesField.FrozenAmount];
            CostPrice = dictionary[SecuritiesField.CostPrice];
            LastPrice = dictionary[SecuritiesField.LastPrice];
            MarketValue = dictionary[SecuritiesField.MarketValue];
            IncomeBalance = dictionary[SecuritiesField.IncomeBalance];
            IncomePercent = CalcIncomePercent(dictionary);
        }

        /// <summary>
        /// Each setter notifies even when the value is unchanged. The string passed to
        /// RaisePropertyChanged must match the property name for bindings to update.
        /// </summary>
        public string Symbol {
            get { return _symbol; }
            set {
                _symbol = value;
                RaisePropertyChanged("Symbol");
            }
        }

        public string Name {
            get { return _name; }
            set {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string CurrentAmount {
            get { return _currentAmount; }
            set {
                _currentAmount = value;
                RaisePropertyChanged("CurrentAmount");
            }
        }

        public string EnableAmount {
            get { return _enableAmount; }
            set {
                _enableAmount = value;
                RaisePropertyChanged("EnableAmount");
            }
        }

        public string FrozenAmount {
            get { return _frozenAmount; }
            set {
                _frozenAmount = value;
                RaisePropertyChanged("FrozenAmount");
            }
        }

        public string CostPrice {
            get { return _costPrice; }
            set {
                _costPrice = value;
                RaisePropertyChanged("CostPrice");
            }
        }

        public string LastPrice {
            get { return _lastPrice; }
            set {
                _lastPrice = value;
                RaisePropertyChanged("LastPrice");
            }
        }

        public string MarketValue {
            get { return _marketValue; }
            set {
                _marketValue = value;
                RaisePropertyChanged("MarketValue");
            }
        }

        public string IncomeBalance {
            get { return _incomeBalance; }
            set {
                _incomeBalance = value;
                RaisePropertyChanged("IncomeBalance");
            }
        }

        public string IncomePercent {
            get { return _incomePercent; }
            set {
                _incomePercent = value;
                RaisePropertyChanged("IncomePercent");
            }
        }

        /// <summary>
        /// No code in these classes assigns Account from the dictionary, so it stays null until a
        /// caller sets it.
        /// </summary>
        public string Account {
            get { return _account; }
            set {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }

        /// <summary>
        /// Selection state for the view, independent of the dictionary data.
        /// </summary>
        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Computes (last minus cost) divided by cost and hands the fraction to
        /// CommonUtil.FormatPercent; for example, last 11 and cost 10 give 0.1. A cost of zero or
        /// less returns "0.00%", which avoids dividing by zero.
        /// </summary>
        protected static string CalcIncomePercent(Dictionary<string, string> dict) {
            try {
                var lastPrice = double.Parse(dict[SecuritiesField.LastPrice]);
                var costPrice = double.Parse(dict[SecuritiesField.CostPrice]);
                if (costPrice > 0) {
                    return CommonUtil.FormatPercent((lastPrice - costPrice) / costPrice);
                }
                return "0.00%";
            }
            catch (Exception) {
                return "0.00%";
            }

        }

    }

    /// <summary>
    /// Uses the protected base constructor and copies every field raw, amounts included, so no "F0"
    /// rounding is applied here.
    /// </summary>
    public class PositionSpModel : PositionModel {
        public PositionSpModel(Dictionary<string, string> dictionary) {
            Symbol = dictionary[SecuritiesField.SecurityCode];
            Name = dictionary[SecuritiesField.SecurityName];
            CurrentAmount = dictionary[SecuritiesField.CurrentAmount];
            EnableAmount = dictionary[SecuritiesField.EnableAmount];
            FrozenAmount = dictionary[SecuritiesField.FrozenAmount];
            CostPrice = dictionary[SecuritiesField.CostPrice];
            LastPrice = dictionary[SecuritiesField.LastPrice];
            MarketValue = dictionary[SecuritiesField.MarketValue];
            IncomeBalance = dictionary[SecuritiesField.IncomeBalance];
            IncomePercent = CalcIncomePercent(dictionary);
        }

        /// <summary>
        /// Not an override: which Update runs depends on the reference's declared type. Through a
        /// PositionModel variable, the base version runs.
        /// </summary>
        public void Update(Dictionary<string, string> dictionary) {
            CurrentAmount = dictionary[SecuritiesField.CurrentAmount];
            EnableAmount = dictionary[SecuritiesField.EnableAmount];
            FrozenAmount = dictionary[SecuritiesField.FrozenAmount];
            CostPrice = dictionary[SecuritiesField.CostPrice];
            LastPrice = dictionary[SecuritiesField.LastPrice];
            MarketValue = dictionary[SecuritiesField.MarketValue];
            IncomeBalance = dictionary[SecuritiesField.IncomeBalance];
            IncomePercent = CalcIncomePercent(dictionary);
        }
    }

    /// <summary>
    /// PriceStep starts at "0.01"; BuyUnit and SellUnit stay null until assigned.
    /// </summary>
    public class PriceUnitModel {
        public string PriceStep { get; set; }
        public string BuyUnit { get; set; }
        public string SellUnit { get; set; }

        public PriceUnitModel() {
            PriceStep = "0.01";
        }

    }

    /// <summary>
    /// Plain holder pairing a ShortKey and Name with an integer Value.
    /// </summary>
    public class QuickNumber {
        public string ShortKey { get; set; }

        public string Name { get; set; }

        public long Value { get; set; }

    }

    /// <summary>
    /// Same shape as QuickNumber, but its Value is a double.
    /// </summary>
    public class QuickPrice {
        public string ShortKey { get; set; }

        public string Name { get; set; }

        public double Value { get; set; }
    }

    /// <summary>
    /// Plain record without change notification, so bound views do not see later Update calls on
    /// their own. Index is never set by Update and must be assigned by callers.
    /// </summary>
    public class ScoreUnfreezeModel {
        public string Index { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string ClientAccount { get; set; }
        public string ClientName { get; set; }
        public string TotalAmount { get; set; }
        public string NormalFrozenAmount { get; set; }
        public string ShareFrozenAmount { get; set; }
        public string NormalUnfrozenAmount { get; set; }
        public string ShareUnfrozenAmount { get; set; }
        public string LeftIntegralValue { get; set; }


        /// <summary>
        /// Delegates to Update, so construction and refresh share one mapping.
        /// </summary>
        public ScoreUnfreezeModel(Dictionary<string, string> dictionary) {
            Update(dictionary);
        }

        /// <summary>
        /// Checks ContainsKey before each read, so a partial dictionary is accepted and absent keys
        /// give "". Calling Update again overwrites every field it maps, clearing to "" any whose
        /// key is now missing.
        /// </summary>
        public void Update(Dictionary<string, string> dictionary) {
            StockCode = dictionary.ContainsKey(SecuritiesField.SecurityCode) ? dictionary[SecuritiesField.SecurityCode] : "";
            StockName = dictionary.ContainsKey(SecuritiesField.SecurityName) ? dictionary[SecuritiesField.SecurityName] : "";
            ClientAccount = dictionary.ContainsKey(SecuritiesField.AccountCode1) ? dictionary[SecuritiesField.AccountCode1] : "";
            ClientName = dictionary.ContainsKey(SecuritiesField.CustomerName) ? dictionary[SecuritiesField.CustomerName] : "";
            TotalAmount = dictionary.ContainsKey(SecuritiesField.IntegralTotalAmount) ? dictionary[SecuritiesField.IntegralTotalAmount] : "";
            NormalFrozenAmount = dictionary.ContainsKey(SecuritiesField.IntegralFrozenAmount) ? dictionary[SecuritiesField.IntegralFrozenAmount] : "";
            ShareFrozenAmount = dictionary.ContainsKey(SecuritiesField.IntegralShareFrozenAmount) ? dictionary[SecuritiesField.IntegralShareFrozenAmount] : "";
            NormalUnfrozenAmount = dictionary.ContainsKey(SecuritiesField.IntegralCancelFrozenAmount) ? dictionary[SecuritiesField.IntegralCancelFrozenAmount] : "";
            ShareUnfrozenAmount = dictionary.ContainsKey(SecuritiesField.IntegralShareCancelFrozenAmount) ? dictionary[SecuritiesField.IntegralShareCancelFrozenAmount] : "";
            LeftIntegralValue = dictionary.ContainsKey(SecuritiesField.IntegralLeftValue) ? dictionary[SecuritiesField.IntegralLeftValue] : "";
        }
    }
}
