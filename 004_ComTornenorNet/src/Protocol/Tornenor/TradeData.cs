/*
 * Holds a JSON-mapped table of strings plus free-form extra info. BuildTable turns a dictionary
 * into two lists, its keys and its values as text, and appends them to Table.
 */
namespace Com.Tornenor.Net.Protocol.Tornenor
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class TradeData
    {
        /// <summary>
        /// Table and OtherInfos start empty, while ShortNames and LongNames stay null until they
        /// are set or deserialized.
        /// </summary>
        public TradeData()
        {
            //数据域
            Table = new List<List<string>>();
            OtherInfos = new Dictionary<string, object>();
        }

        [JsonProperty(PropertyName = "sn")]
        public List<string> ShortNames
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ln")]
        public List<string> LongNames
        {
            get;
            set;
        }

        /// <summary>
        /// 列名
        /// </summary>
        [JsonProperty(PropertyName = "table")]
        public List<List<string>> Table
        {
            get;
            set;
        }

        /// <summary>
        /// 其他信息
        /// </summary>
        [JsonProperty(PropertyName = "otherInfos")]
        public Dictionary<string, object> OtherInfos
        {
            get;
            set;
        }

        /// <summary>
        /// 构建表格
        /// </summary>
        /// <param name="dictionary"></param>
        public void BuildTable(Dictionary<string, object> dictionary)
        {
            // A null dictionary adds nothing, and an empty one adds two empty lists.
            if (dictionary == null)
            {
                return;
            }

            // For example, {"a": 1, "b": null} appends ["a","b"] and ["1",""]. The order follows
            // the dictionary's enumeration, and each call adds two more lists without clearing
            // earlier ones.
            var column1 = new List<string>();
            var column2 = new List<string>();
            foreach (var kvp in dictionary)
            {
                column1.Add(kvp.Key);
                if (kvp.Value != null)
                {
                    column2.Add(kvp.Value.ToString());
                }
                else
                {
                    column2.Add(string.Empty);
                }
                
            }
            Table.Add(column1);
            Table.Add(column2);
        }
    }
}
