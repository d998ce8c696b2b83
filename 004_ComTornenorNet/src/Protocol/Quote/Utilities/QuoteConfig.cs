/*
 * Holds process-wide quote data in one lazily created instance, in synchronized Hashtables keyed
 * by market type or code. Initial data for each market type is stored and fetched as a whole
 * object. SaveCodeConfig walks a market data list under the same lock that guards instance
 * creation. It clears the code lookups, drops list entries for each market and stock type, and
 * fills each stock's pinyin list from its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Utilities
{
    public class QuoteConfig
    {
		/// <summary>
		/// Backed by ushort; its values serve as keys in type2AnsInit.
		/// </summary>
		public enum MarketType:ushort
		{
			ArtWork = 0x1000
		}
		private static QuoteConfig instance;
		private static readonly Object LOCKED = new object();
		
		private QuoteConfig()
        {
            this.code2FinData = Hashtable.Synchronized(new Hashtable());
            this.code2InitInfo = Hashtable.Synchronized(new Hashtable());
            this.type2InitInfoTable = Hashtable.Synchronized(new Hashtable());
            this.type2StockType = Hashtable.Synchronized(new Hashtable());
            this.type2AnsInit = Hashtable.Synchronized(new Hashtable());
            this.type2InitInfoList = Hashtable.Synchronized(new Hashtable());
            this.code2ServerCalc = Hashtable.Synchronized(new Hashtable());
        }
        /// <summary>
        /// The outer check skips the lock once the instance exists; the inner check stops two
        /// racing first callers from building two instances.
        /// </summary>
        public static QuoteConfig Instance()
        {
            if (instance == null)
            {
                lock (LOCKED)
                {
                    if (instance == null)
                    {
                        instance = new QuoteConfig();
                    }
                }
            }
            return instance;
        }
		private Hashtable code2FinData;
		private Hashtable code2InitInfo;
		private Hashtable type2InitInfoTable;
		private Hashtable type2StockType;
		private Hashtable type2AnsInit;
		private Hashtable type2InitInfoList;
		private Hashtable code2ServerCalc;
        public AnsInitialData GetInitialData(MarketType marketType)
        {
            // Returns null for a type that was never saved, and also when the stored value is not
            // an AnsInitialData.
            if (!type2AnsInit.ContainsKey(marketType))
            {
                return null;
            }
            return type2AnsInit[marketType] as AnsInitialData;
        }

        public void SaveInitialData(AnsInitialData ansInitialData, MarketType marketType)
        {
            type2AnsInit[marketType] = ansInitialData;
        }

        public void SaveCodeConfig(AnsInitialData initialData, MarketType marketType)
        {
            // Shares LOCKED with Instance(), so a save and first-time creation never run at once.
            lock (LOCKED)
            {
                List<OneMarketData> marketData = initialData.MarketData;
                // An empty list leaves the code lookups as they were, while a non-empty list
                // clears them first; initialData and its MarketData are dereferenced unchecked, so
                // both must be non-null.
                if (marketData.Count > 0)
                {
                    code2InitInfo.Clear();
                }
                foreach (OneMarketData one in marketData)
                {
                    if (one != null)
                    {
                        if (one.Info != null)
                        {
                            type2InitInfoList.Remove(one.Info.MarketType);
                            if (one.Info.Types != null)
                            {
                                foreach (StockType t in one.Info.Types)
                                {
                                    type2InitInfoList.Remove(t.Type);
                                }
                            }
                        }
                        if (one.StockInfos != null)
                        {
                            foreach (StockInitInfo s in one.StockInfos)
                            {
                                s.StockPyList = PinyinUtils.Instance().GetPinyin(s.StockName);
                            }
                        }
                    }
                }
            }
        }
    }
}
