/*
 * Holds the user-info key under which the login version type is stored.
 */
namespace WelreTro.Attest
{
    /// <summary>
    /// 登录用户资料中的字段名.
    /// </summary>
    public class LoginConst
    {
        public const string VersionType = "VersionType";
    }
}
