/*
 * Saves two KDJ configurations in a row through IndicatorConfiguration. It checks that the later
 * one replaces the first, both in memory and in the IndicatorConfig setting, which holds the list
 * as JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Properties;
using Xunit;

namespace WelreTro.Tests.Indicator
{
    // Both settings classes save to the same user.config, so their tests never run in parallel
    [Collection("UserConfig")]
    public class IndicatorConfigurationTests
    {
        /// <summary>
        /// Two int parameters under the key KDJ; only Period differs between the saves.
        /// </summary>
        private static IndicatorConfig KdjConfig(int period)
        {
            return new IndicatorConfig
            {
                IndicatorKey = "KDJ",
                IndicatorValue = new List<ParamConfig>
                {
                    new ParamConfig { ParamKey = "Period", ParamValue = period },
                    new ParamConfig { ParamKey = "SmoothingK", ParamValue = 2 },
                },
            };
        }

        [Fact]
        public void SavedParametersReplaceEarlierOnesAndAreStoredInSettings()
        {
            var configuration = IndicatorConfiguration.Instance();
            configuration.SaveConfig(KdjConfig(5));
            // The same key saved twice must leave a single KDJ entry, carrying Period 7.
            configuration.SaveConfig(KdjConfig(7));

            Assert.Single(configuration.ConfigCollection, config => config.IndicatorKey == "KDJ");
            Assert.Equal(7, configuration.GetConfig("KDJ").IndicatorValue.Single(p => p.ParamKey == "Period").ParamValue);

            // Reload rereads the stored user.config, so the check below sees what SaveConfig
            // persisted and not the in-memory copy. Parameters must keep their order.
            Settings.Default.Reload();
            var stored = JsonConvert.DeserializeObject<List<IndicatorConfig>>(Settings.Default.IndicatorConfig);
            var kdj = stored.Single(config => config.IndicatorKey == "KDJ");
            Assert.Equal(new[] { "Period=7", "SmoothingK=2" }, kdj.IndicatorValue.Select(p => p.ParamKey + "=" + p.ParamValue));
        }
    }
}
