/*
 * Maps one JSON message unit onto properties; JsonProperty fixes the camelCase wire names apart
 * from the C# names.
 */
using Newtonsoft.Json;

namespace Com.Tornenor.Net.Protocol.Tornenor
{
    /// <summary>
    /// 一个 JSON 请求或应答单元. Data 发送时为 TradeData 或字典, 收到后为 JObject 或 JArray.
    /// </summary>
    public class WfMessageUnit
    {
        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; }

        [JsonProperty(PropertyName = "funcNo")]
        public string FuncNo { get; set; }

        [JsonProperty(PropertyName = "senderId")]
        public string SenderId { get; set; }

        /// <summary>
        /// This is an int, so a missing returnCode deserializes as 0.
        /// </summary>
        [JsonProperty(PropertyName = "returnCode")]
        public int ReturnCode { get; set; }

        [JsonProperty(PropertyName = "errorNo")]
        public string ErrorNo { get; set; }

        [JsonProperty(PropertyName = "errorInfo")]
        public string ErrorInfo { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET writes whatever is assigned and, on reading, leaves a
        /// JObject or JArray for the caller to convert.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }
    }
}
