using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// For the stand-in trade server: one account of ServersData/accounts.json and what its own
    /// requests left behind: the password and profile as last changed, cash of the share (证金)
    /// and single-product (贸金) accounts, holdings, and the records of orders, cash
    /// applications, delivery applications, fund transfers and new-issue subscriptions, each a
    /// row of field-value pairs.
    /// </summary>
    public class Account
    {
        public Account(JObject item)
        {
            Info = item.Properties().Where(p => p.Value.Type != JTokenType.Array)
                .ToDictionary(p => p.Name, p => (string)p.Value);
            ClientId = Info["ClientId"];
            SpCash = (decimal)item["SpCash"];
            ShareCash = (decimal)item["ShareCash"];
            Holdings = item["Holdings"].Select(h => ((JObject)h).Properties().ToDictionary(p => p.Name, p => (string)p.Value)).ToList();
            Orders = new List<Dictionary<string, string>>();
            CashApplies = new List<Dictionary<string, string>>();
            DeliveryApplies = new List<Dictionary<string, string>>();
            Transfers = new List<Dictionary<string, string>>();
            Subscriptions = new List<Dictionary<string, string>>();
        }

        public string ClientId { get; private set; }

        /// <summary>
        /// Password and profile fields, under the names the data file uses.
        /// </summary>
        public Dictionary<string, string> Info { get; private set; }

        public decimal SpCash { get; set; }

        public decimal ShareCash { get; set; }

        /// <summary>
        /// Code, Amount, Cost, RecordTime per holding.
        /// </summary>
        public List<Dictionary<string, string>> Holdings { get; private set; }

        public List<Dictionary<string, string>> Orders { get; private set; }

        public List<Dictionary<string, string>> CashApplies { get; private set; }

        public List<Dictionary<string, string>> DeliveryApplies { get; private set; }

        public List<Dictionary<string, string>> Transfers { get; private set; }

        public List<Dictionary<string, string>> Subscriptions { get; private set; }

        /// <summary>
        /// Last number handed out for an order, application or token.
        /// </summary>
        public int Serial { get; set; }
    }
}
