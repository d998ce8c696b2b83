namespace WelreTro.Core.Language
{
    /// <summary>
    /// 交易缓存的字段名与界面提示信息.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// 委托令牌: 应答 OtherInfos 中的键, 也是用户资料中的字段名
        /// </summary>
        public const string ENTRUST_TOKEN = "ENTRUST_TOKEN";

        /// <summary>
        /// 按编号取提示信息; 没有该编号时返回编号本身.
        /// </summary>
        public static string GetMessage(string code)
        {
            switch (code)
            {
                case "154":
                    return "控件模板缺少指定的部件";
                default:
                    return code;
            }
        }
    }
}
