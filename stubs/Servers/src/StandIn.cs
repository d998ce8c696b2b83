using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// Stands in for the broker's trade/common server and the quote servers: starts them on
    /// 127.0.0.1 at the ports the program's server list (ServerConfig.json) gives
    /// artwork_trade, artwork_common, artwork_quote (encrypted frames) and artwork_quote_sp (plain
    /// frames), with the data of ServersData/accounts.json and ServersData/securities.json.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private StandIn(string directory)
        {
            Market = new Market(Path.Combine(directory, "ServersData", "securities.json"));
            var quoteBook = new QuoteBook(Market);
            var tradeBook = new TradeBook(Path.Combine(directory, "ServersData", "accounts.json"), Market);
            var servers = JObject.Parse(File.ReadAllText(Path.Combine(directory, "ServerConfig.json")))["Servers"];
            Func<string, int> port = name => (int)servers.First(s => (string)s["ServerName"] == name)["Sites"][0]["Port"];
            Trade = new TradeServer(tradeBook);
            Common = new TradeServer(tradeBook);
            Quote = new QuoteServer(quoteBook, true);
            QuoteSp = new QuoteServer(quoteBook, false);
            Trade.Start(port("artwork_trade"));
            Common.Start(port("artwork_common"));
            Quote.Start(port("artwork_quote"));
            QuoteSp.Start(port("artwork_quote_sp"));
        }

        public Market Market { get; private set; }

        public TradeServer Trade { get; private set; }

        public TradeServer Common { get; private set; }

        public QuoteServer Quote { get; private set; }

        public QuoteServer QuoteSp { get; private set; }

        /// <summary>
        /// Starts the servers with the files beside the program.
        /// </summary>
        public static StandIn Start()
        {
            return new StandIn(AppContext.BaseDirectory);
        }

        public void Dispose()
        {
            Trade.Stop();
            Common.Stop();
            Quote.Stop();
            QuoteSp.Stop();
        }
    }
}
