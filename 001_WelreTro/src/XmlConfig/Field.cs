/*
 * Each value repeats its constant name, so the name is the exact column key; changing a value
 * changes which answer column is read.
 */
namespace WelreTro.XmlConfig
{
    /// <summary>
    /// 历史配号/中签应答行的字段名.
    /// </summary>
    public class Field
    {
        public const string CNAME_OCCURDATE = "CNAME_OCCURDATE";
        public const string CNAME_BUSINESSNAME = "CNAME_BUSINESSNAME";
        public const string CNAME_POSTBALANCE = "CNAME_POSTBALANCE";
        public const string CNAME_BUSINESSAMOUNT = "CNAME_BUSINESSAMOUNT";
        public const string CNAME_MATCHTIME = "CNAME_MATCHTIME";
        public const string CNAME_FARE1 = "CNAME_FARE1";
        public const string CNAME_STOCKCODE = "CNAME_STOCKCODE";
        public const string CNAME_STOCKNAME = "CNAME_STOCKNAME";
        public const string CNAME_OCCURBALANCE = "CNAME_OCCURBALANCE";
        public const string CNAME_FARE = "CNAME_FARE";
    }
}
