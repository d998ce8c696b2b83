using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Com.Tornenor.Net.Protocol.Tornenor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// 交易/公共服务器的一个应答单元解析后的结果.
    /// </summary>
    public class WfDataSet
    {
        public string FuncNo { get; private set; }

        /// <summary>
        /// 0 为成功
        /// </summary>
        public int ReturnCode { get; private set; }

        public string ErrorNo { get; private set; }

        public string ErrorInfo { get; private set; }

        /// <summary>
        /// 请求时放入 SenderId 的令牌, 由服务器带回; 应答没有 SenderId 时为 null
        /// </summary>
        public WfToken Token { get; private set; }

        /// <summary>
        /// 结果行, 每行为 字段名-值; 应答不带表格时为 null
        /// </summary>
        public List<Dictionary<string, string>> Value { get; private set; }

        public Dictionary<string, object> OtherInfos { get; private set; }

        /// <summary>
        /// data 转成的普通对象: 对象为 Dictionary&lt;string, object&gt;, 数组为 List&lt;object&gt;,
        /// 整数为 long, 小数为 double, 其余为 string/bool 或 null
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// 交易应答: data 为 TradeData, 即 {"table":[[字段名...],[值...],...],"otherInfos":{...}}.
        /// table[0] 为字段名, 其后每个列表为一行, 按位置与字段名配对(缺的值为空串), 组成 Value;
        /// 没有 table 或 table 为空时 Value 为 null. otherInfos 组成 OtherInfos.
        /// </summary>
        public static WfDataSet GetWfDataSet(WfMessageUnit unit)
        {
            var dataset = Create(unit);
            var data = dataset.Data as Dictionary<string, object>;
            if (data != null)
            {
                object table;
                if (data.TryGetValue("table", out table))
                {
                    dataset.Value = ReadTable(table as List<object>);
                }
                object otherInfos;
                if (data.TryGetValue("otherInfos", out otherInfos) && otherInfos is Dictionary<string, object>)
                {
                    dataset.OtherInfos = (Dictionary<string, object>)otherInfos;
                }
            }
            return dataset;
        }

        /// <summary>
        /// 公共应答(101 系统). 各处理者只读 Data: R_LOAD 读对象的 Time, NoticeId(整数) 和 Text;
        /// R_MSG_PUSH 读对象的 TIPINFO; R_QUERY_SHARE_INFO 读对象数组, 每项含 Title 和 Message;
        /// R_SUGGEST 只看 ErrorNo("0" 为成功)和 ErrorInfo. 所以 data 原样转成 Data,
        /// Value 为 null, OtherInfos 为空.
        /// </summary>
        public static WfDataSet GetWfInfoDataSet(WfMessageUnit unit)
        {
            return Create(unit);
        }

        private static WfDataSet Create(WfMessageUnit unit)
        {
            var dataset = new WfDataSet
            {
                FuncNo = unit.FuncNo,
                ReturnCode = unit.ReturnCode,
                ErrorNo = unit.ErrorNo,
                ErrorInfo = unit.ErrorInfo,
                Token = ReadToken(unit.SenderId),
                OtherInfos = new Dictionary<string, object>()
            };
            if (unit.Data != null)
            {
                dataset.Data = ToPlain(unit.Data as JToken ?? JToken.FromObject(unit.Data));
            }
            return dataset;
        }

        private static WfToken ReadToken(string senderId)
        {
            if (string.IsNullOrEmpty(senderId))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<WfToken>(senderId);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static List<Dictionary<string, string>> ReadTable(List<object> table)
        {
            if (table == null || table.Count == 0)
            {
                return null;
            }
            var keys = ((table[0] as List<object>) ?? new List<object>()).Select(ToText).ToList();
            var rows = new List<Dictionary<string, string>>();
            for (int i = 1; i < table.Count; i++)
            {
                var values = (table[i] as List<object>) ?? new List<object>();
                var row = new Dictionary<string, string>();
                for (int k = 0; k < keys.Count; k++)
                {
                    row[keys[k]] = k < values.Count ? ToText(values[k]) : string.Empty;
                }
                rows.Add(row);
            }
            return rows;
        }

        private static string ToText(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = ToPlain(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
