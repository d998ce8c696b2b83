/*
 * Ctrl+C is cancelled and only sets the event, so the servers are disposed on exit.
 */
using System;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// Runs the stand-in servers until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var standIn = StandIn.Start())
            {
                Console.WriteLine("trade {0}, common {1}, quote {2}, quote_sp {3} on 127.0.0.1; Ctrl+C stops",
                    standIn.Trade.Port, standIn.Common.Port, standIn.Quote.Port, standIn.QuoteSp.Port);
                stop.Wait();
            }
        }
    }
}
