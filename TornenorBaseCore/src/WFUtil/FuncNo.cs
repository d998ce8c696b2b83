/*
 * Maps the client login function number to Define.USER_LOGIN_SINGLE_PRODUCT.
 */
using Tornenor.Base.Core;

namespace WFUtil
{
    /// <summary>
    /// 应答功能号.
    /// </summary>
    public class FuncNo
    {
        public const string CLIENT_LOGIN = Define.USER_LOGIN_SINGLE_PRODUCT;
    }
}
