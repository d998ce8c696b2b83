/*
 * Keeps saved indicator parameter settings in one process-wide instance backed by the application
 * setting IndicatorConfig, which holds a JSON list of IndicatorConfig. The private constructor
 * deserializes that setting once, or starts with an empty list when it is null or empty.
 * SaveConfig replaces or adds an entry by key, then writes the whole list back and saves the
 * settings. GetConfig looks up an entry by key. Instance creates the object on first use, with a
 * lock around creation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Tornenor.Indicator.Properties;

namespace Tornenor.Indicator.Core
{
    public class IndicatorConfiguration
    {
        private static IndicatorConfiguration _instance;

        private IndicatorConfiguration()
        {
            string value = Settings.Default.IndicatorConfig;
            if (!String.IsNullOrEmpty(value))
            {
                ConfigCollection = JsonConvert.DeserializeObject<List<IndicatorConfig>>(value);
            }
            else
            {
                ConfigCollection = new List<IndicatorConfig>();
            }
        }

        private static readonly object Locker = new object();

        public List<IndicatorConfig> ConfigCollection { get; set; }

        public void SaveConfig(IndicatorConfig indicatorConfig)
        {
            // Keys are compared with ordinal string equality, so matching is exact and
            // case-sensitive.
            var findConfig = ConfigCollection.Find(config => config.IndicatorKey.Equals(indicatorConfig.IndicatorKey));
            if (findConfig != null)
            {
                // For an existing key, only the parameter list is replaced; the stored object
                // itself stays in the collection.
                findConfig.IndicatorValue = indicatorConfig.IndicatorValue;
            }
            else
            {
                ConfigCollection.Add(indicatorConfig);
            }

            // The entire collection is serialized on every save, not just the changed entry.
            string value = JsonConvert.SerializeObject(ConfigCollection);
            Settings.Default.IndicatorConfig = value;
            Settings.Default.Save();
        }

        public IndicatorConfig GetConfig(string indicatorName)
        {
            // Returns null when no entry has this key.
            var findConfig = ConfigCollection.Find(config => config.IndicatorKey.Equals(indicatorName));
            return findConfig;
        }


        public static IndicatorConfiguration Instance()
        {
            if (_instance == null)
            {
                lock (Locker)
                {
                    //为了在多线程的情况下减少没必要的锁定,但是当准备给_instance实例化的时候必须lock保证同步  
                    if (_instance == null) _instance = new IndicatorConfiguration();
                }
            }

            return _instance;
        }
    }
}
