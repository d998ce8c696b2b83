/*
 * Builds a price-by-price volume table for one security from its trade ticks. GotTick appends one
 * Deal for each live tick that raises the cumulative volume. GotSimpleTick replaces the whole deal
 * history from a batch of ticks. After either change, DealData rebuilds PriceDistributeDic and the
 * descending PriceList from every deal in DealList. Both entry points share DealList and _preDeal
 * under _locked, and neither accepts data until RelatedSecurity is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Quote.Model;
using Tornenor.Quote.View.BidAsk;

namespace Tornenor.Quote.ViewModel
{
    /// <summary>
    /// 分价表Model
    /// </summary>
    public class PriceDistributeViewModel
    {
        /// <summary>
        /// Must be set before any tick is accepted. Ticks whose Code differs from it are ignored,
        /// and its PrevClose is passed into each new Deal.
        /// </summary>
        public Security RelatedSecurity { get; set; }

        /// <summary>
        /// Holds one entry per distinct deal price and is rebuilt from DealList on every DealData
        /// call.
        /// </summary>
        public Dictionary<double, PriceDistributeModel> PriceDistributeDic;

        /// <summary>
        /// Holds the same prices as PriceDistributeDic's keys, ordered from highest to lowest.
        /// </summary>
        public List<double> PriceList;

        /// <summary>
        /// The last accepted deal. Its TotalVolume is the cumulative volume the next tick must
        /// exceed, and it is passed into the next Deal.
        /// </summary>
        private Deal _preDeal;

        public readonly List<Deal> DealList = new List<Deal>();

        /// <summary>
        /// Guards DealList, _preDeal and the rebuild in DealData, which GotTick and GotSimpleTick
        /// both change.
        /// </summary>
        private readonly object _locked = new object();

        public PriceDistributeViewModel()
        {
            PriceDistributeDic = new Dictionary<double, PriceDistributeModel>();
            PriceList = new List<double>();
        }

        //收到Tick
        public bool GotTick(Tick tick)
        {
            // A tick with no cumulative volume is dropped before the lock is taken.
            if (tick.TotalByHand == 0)
            {
                return false;
            }

            lock (_locked)
            {
                if ((RelatedSecurity == null) || (RelatedSecurity.Code != tick.Code))
                {
                    return false;
                }

                // Only a rise in cumulative volume creates a deal. With a previous total of 500, a
                // tick at 500 is dropped and one at 520 is appended.
                if ((_preDeal == null) || (_preDeal.TotalVolume < tick.TotalByHand))
                {
                    var deal = new Deal(tick, _preDeal, RelatedSecurity.PrevClose, RelatedSecurity);
                    DealList.Add(deal);
                    _preDeal = deal;
                    DealData();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 收到一系列的SimpleTick
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool GotSimpleTick(List<SimpleTick> list)
        {
            lock (_locked)
            {
                if (list != null && list.Count > 0)
                {
                    if (RelatedSecurity == null)
                    {
                        return false;
                    }
                    // Only the first entry's code is compared with the security; the rest of the
                    // list is taken as belonging to it.
                    if (list[0].Code != RelatedSecurity.Code)
                    {
                        return false;
                    }
                    // The batch replaces the history, so earlier deals are discarded and the
                    // volume filter restarts with no previous deal.
                    DealList.Clear();
                    _preDeal = null;
                    foreach (var simpleTick in list)
                    {
                        if ((_preDeal == null) || (_preDeal.TotalVolume < simpleTick.Total))
                        {
                            var deal = new Deal(simpleTick, _preDeal, RelatedSecurity.PrevClose, RelatedSecurity);
                            DealList.Add(deal);
                            _preDeal = deal;
                        }
                    }
                    DealData();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void DealData()
        {
            // The table is rebuilt from every deal on each call, so the work grows with the length
            // of DealList.
            PriceDistributeDic.Clear();
            PriceList.Clear();
            PriceDistributeModel priceDistributeModel;
            foreach (var deal in DealList)
            {
                if (PriceDistributeDic.ContainsKey(deal.Price))
                {
                    priceDistributeModel = PriceDistributeDic[deal.Price];
                }
                else
                {
                    priceDistributeModel = new PriceDistributeModel { Price = deal.Price, PrePrice = deal.PreClose };
                    PriceDistributeDic[deal.Price] = priceDistributeModel;
                    // Keeps PriceList descending by inserting before the first smaller price, or
                    // appending when none is smaller. With [10.2, 10.0], 10.1 is inserted at index
                    // 1 and 9.9 is appended.
                    var index = -1;
                    for (var i = 0; i < PriceList.Count; i++)
                    {
                        if (PriceList[i] < deal.Price)
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index == -1)
                    {
                        PriceList.Add(deal.Price);
                    }
                    else
                    {
                        PriceList.Insert(index, deal.Price);
                    }
                }

                // Sell deals are counted through AddIn and every other type through AddOut. A
                // negative Transaction is passed as 0.
                if (deal.Type == DealType.Sell)
                {
                    priceDistributeModel?.AddIn(deal.Volume, deal.Transaction < 0 ? 0 : deal.Transaction);
                }
                else
                {
                    priceDistributeModel?.AddOut(deal.Volume, deal.Transaction < 0 ? 0 : deal.Transaction);
                }
            }
        }
    }
}
