/*
 * Field names for the columns of client information answer rows. Each value equals its constant
 * name, and the list is sorted alphabetically, covering address, bank, contact and account fields.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 客户资料应答行的字段名.
    /// </summary>
    public class RspMsgFieldDef
    {
        public const string Address = "Address";
        public const string BankCode = "BankCode";
        public const string BankName = "BankName";
        public const string BulletinBoard = "BulletinBoard";
        public const string ClientName = "ClientName";
        public const string Email = "Email";
        public const string FundAccount = "FundAccount";
        public const string Mobile = "Mobile";
        public const string PhoneCode = "PhoneCode";
        public const string ZipCode = "ZipCode";
    }
}
