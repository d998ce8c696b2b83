using Newtonsoft.Json;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// 请求的发送者标识, 以 JSON 放在消息单元的 SenderId 中, 服务器原样带回.
    /// CtrlToken 标识发出请求的界面, UserToken 标识账户.
    /// </summary>
    public class WfToken
    {
        public string CtrlToken { get; set; }

        public string UserToken { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
