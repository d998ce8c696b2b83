using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// One answer of the stand-in trade server: column keys, rows, return code and error text, and the other infos;
    /// written as the reply's data {"table":[[keys],[row]...],"otherInfos":{...}}.
    /// </summary>
    public class Table
    {
        private readonly List<string[]> _rows = new List<string[]>();

        public Table(params string[] keys)
        {
            Keys = keys;
            OtherInfos = new JObject();
        }

        public string[] Keys { get; private set; }

        public int ReturnCode { get; private set; }

        public string ErrorInfo { get; private set; }

        public JObject OtherInfos { get; private set; }

        public static Table Refused(string errorInfo)
        {
            return new Table { ReturnCode = 1, ErrorInfo = errorInfo };
        }

        public Table Add(params string[] values)
        {
            _rows.Add(values);
            return this;
        }

        /// <summary>
        /// Adds the record's values under the table's keys ("" for a key it lacks).
        /// </summary>
        public Table Add(IDictionary<string, string> record)
        {
            _rows.Add(Keys.Select(k => record.ContainsKey(k) ? record[k] : "").ToArray());
            return this;
        }

        public JObject ToData()
        {
            var table = new JArray();
            table.Add(new JArray(Keys));
            _rows.ForEach(r => table.Add(new JArray(r)));
            return new JObject { { "table", table }, { "otherInfos", OtherInfos } };
        }
    }
}
