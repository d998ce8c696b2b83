/*
 * Function names and connection keys that identify which request is sent and which reply is
 * handled. The value of every function constant is its own name, so the same text serves as the C#
 * identifier and as a string that can be matched directly against the FuncNo of a WfDataSet.
 * Because matching is plain string equality, a function value must stay exactly as it is even if
 * the identifier is renamed. The two connection keys are the exception: they take their values
 * from ServerName in the network library, so they follow that library rather than their own names.
 */
using Com.Tornenor.Net.Config;

namespace Tornenor.Base.Core
{
    /// <summary>
    /// 功能号与会话键. 交易功能号走 100 系统, 公共功能号(R_*)走 101 系统.
    /// </summary>
    public class Define
    {
        /// <summary>
        /// The APP_TYPE_* values are compared with Settings.AppType. Its default, OrderSp, equals
        /// neither of these two values.
        /// </summary>
        public const string APP_TYPE_COMMON = "APP_TYPE_COMMON";
        public const string APP_TYPE_VIP = "APP_TYPE_VIP";
        /// <summary>
        /// The plain and _SINGLE_PRODUCT forms are distinct strings, so code that handles both
        /// variants of an operation must test for each one separately.
        /// </summary>
        public const string BUY_AVAILABLE = "BUY_AVAILABLE";
        public const string BUY_AVAILABLE_SINGLE_PRODUCT = "BUY_AVAILABLE_SINGLE_PRODUCT";
        public const string CANCEL_SUBSCRIBE_DELIVERY_APPLY = "CANCEL_SUBSCRIBE_DELIVERY_APPLY";
        public const string CASH_IN_APPLY = "CASH_IN_APPLY";
        public const string CASH_IN_OUT_ACTION = "CASH_IN_OUT_ACTION";
        public const string CASH_IN_OUT_CANCLE = "CASH_IN_OUT_CANCLE";
        public const string CASH_IN_OUT_INSERT = "CASH_IN_OUT_INSERT";
        public const string CASH_OUT_APPLY = "CASH_OUT_APPLY";
        public const string CLIENT_INFO_ACTION = "CLIENT_INFO_ACTION";
        /// <summary>
        /// Taken from ServerName.Common rather than written as a literal, so it always equals the
        /// network library's name for that connection.
        /// </summary>
        public const string COMMON_COMM_KEY = ServerName.Common;
        public const string FUNDS_IN = "FUNDS_IN";
        public const string FUNDS_IN_OUT = "FUNDS_IN_OUT";
        public const string MESSAGE_CENTER_EVENT_KEY = "MESSAGE_CENTER_EVENT_KEY";
        public const string MODIFY_CLIENT_INFO = "MODIFY_CLIENT_INFO";
        public const string MODIFY_PASSWORD = "MODIFY_PASSWORD";
        public const string NEW_SUBSCRIBE = "NEW_SUBSCRIBE";
        public const string OPEN_SEARCH_SINGLE_PRODUCT = "OPEN_SEARCH_SINGLE_PRODUCT";
        public const string ORDER_ACTION = "ORDER_ACTION";
        public const string ORDER_INSERT = "ORDER_INSERT";
        public const string ORDER_INSERT_SINGLE_PRODUCT = "ORDER_INSERT_SINGLE_PRODUCT";
        public const string ORDER_WITHDRAW_SINGLE_PRODUCT = "ORDER_WITHDRAW_SINGLE_PRODUCT";
        public const string PASSWORD_ACTION = "PASSWORD_ACTION";
        public const string QUERY_ASSET = "QUERY_ASSET";
        public const string QUERY_ASSET_SINGLE_PRODUCT = "QUERY_ASSET_SINGLE_PRODUCT";
        public const string QUERY_ASSET_TRANSFER = "QUERY_ASSET_TRANSFER";
        public const string QUERY_BANK = "QUERY_BANK";
        public const string QUERY_CANCEL_ORDER = "QUERY_CANCEL_ORDER";
        public const string QUERY_CANCEL_ORDER_SINGLE_PRODUCT = "QUERY_CANCEL_ORDER_SINGLE_PRODUCT";
        public const string QUERY_CASH_IN_OUT = "QUERY_CASH_IN_OUT";
        public const string QUERY_CLIENT_BROKER = "QUERY_CLIENT_BROKER";
        public const string QUERY_CLIENT_CASH_IN_OUT = "QUERY_CLIENT_CASH_IN_OUT";
        public const string QUERY_CLIENT_HIS_CASH_IN_OUT = "QUERY_CLIENT_HIS_CASH_IN_OUT";
        public const string QUERY_CLIENT_INFO = "QUERY_CLIENT_INFO";
        public const string QUERY_CLIENT_INTEGRAL = "QUERY_CLIENT_INTEGRAL";
        public const string QUERY_CLIENT_INTEGRAL_TRADE = "QUERY_CLIENT_INTEGRAL_TRADE";
        public const string QUERY_CLIENT_LEVEL = "QUERY_CLIENT_LEVEL";
        public const string QUERY_CLIENT_LEVEL_TRADE = "QUERY_CLIENT_LEVEL_TRADE";
        public const string QUERY_CLIENT_SCORE_UNFREEZE = "QUERY_CLIENT_SCORE_UNFREEZE";
        public const string QUERY_HIS_ASSET_TRANSFER = "QUERY_HIS_ASSET_TRANSFER";
        public const string QUERY_HIS_CASH_IN_OUT = "QUERY_HIS_CASH_IN_OUT";
        public const string QUERY_HIS_DELIVERY = "QUERY_HIS_DELIVERY";
        public const string QUERY_HIS_DELIVERY_SINGLE_PRODUCT = "QUERY_HIS_DELIVERY_SINGLE_PRODUCT";
        public const string QUERY_HIS_ENTRUST_SINGLE_PRODUCT = "QUERY_HIS_ENTRUST_SINGLE_PRODUCT";
        public const string QUERY_HIS_LUCKYINFO = "QUERY_HIS_LUCKYINFO";
        public const string QUERY_HIS_MATCHINFO = "QUERY_HIS_MATCHINFO";
        public const string QUERY_HIS_TRADE = "QUERY_HIS_TRADE";
        public const string QUERY_HIS_TRADE_SINGLE_PRODUCT = "QUERY_HIS_TRADE_SINGLE_PRODUCT";
        public const string QUERY_MAIN_BANK = "QUERY_MAIN_BANK";
        public const string QUERY_ORDER = "QUERY_ORDER";
        public const string QUERY_ORDER_SINGLE_PRODUCT = "QUERY_ORDER_SINGLE_PRODUCT";
        public const string QUERY_POSITION = "QUERY_POSITION";
        public const string QUERY_POSITION_SINGLE_PRODUCT = "QUERY_POSITION_SINGLE_PRODUCT";
        /// <summary>
        /// This is a separate string from QUERY_POSITION_SINGLE_PRODUCT, so replies to the two
        /// queries can be told apart by FuncNo alone.
        /// </summary>
        public const string QUERY_POSITION_SINGLE_PRODUCT_WITH_POSITION_STR = "QUERY_POSITION_SINGLE_PRODUCT_WITH_POSITION_STR";
        public const string QUERY_SUBSCRIBE = "QUERY_SUBSCRIBE";
        public const string QUERY_SUBSCRIBE_DISTRIBUTION = "QUERY_SUBSCRIBE_DISTRIBUTION";
        public const string QUERY_SUBSCRIBE_INFO = "QUERY_SUBSCRIBE_INFO";
        public const string QUERY_SUBSCRIBE_SUCCESS = "QUERY_SUBSCRIBE_SUCCESS";
        public const string QUERY_TRADE = "QUERY_TRADE";
        public const string QUERY_TRADE_CODE_INFO = "QUERY_TRADE_CODE_INFO";
        public const string QUERY_TRADE_SINGLE_PRODUCT = "QUERY_TRADE_SINGLE_PRODUCT";
        public const string QUERY_USER_INFO = "QUERY_USER_INFO";
        /// <summary>
        /// R_LOAD, R_MSG_PUSH, R_QUERY_SHARE_INFO and R_SUGGEST replies are the ones
        /// WfDataSet.GetWfInfoDataSet parses. Their handlers read Data, and Value stays null.
        /// </summary>
        public const string R_LOAD = "R_LOAD";
        public const string R_MSG_PUSH = "R_MSG_PUSH";
        public const string R_QUERY_SHARE_INFO = "R_QUERY_SHARE_INFO";
        public const string R_REGISTER = "R_REGISTER";
        public const string R_SUGGEST = "R_SUGGEST";
        public const string SELL_AVAILABLE_SINGLE_PRODUCT = "SELL_AVAILABLE_SINGLE_PRODUCT";
        public const string SUBSCRIBE_DELIVERY_APPLY = "SUBSCRIBE_DELIVERY_APPLY";
        /// <summary>
        /// Taken from ServerName.Trade. Trade replies parsed by WfDataSet.GetWfDataSet turn their
        /// table into the string rows of Value.
        /// </summary>
        public const string TRADE_COMM_KEY = ServerName.Trade;
        /// <summary>
        /// The reply to a login carries CLIENT_ID, the field name that both XConstants.FundAcc and
        /// TransferTradeField.THIRD_SYSTEM_ID hold.
        /// </summary>
        public const string USER_LOGIN = "USER_LOGIN";
        public const string USER_LOGIN_SINGLE_PRODUCT = "USER_LOGIN_SINGLE_PRODUCT";
    }
}
