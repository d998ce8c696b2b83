/*
 * JSON-mapped record pairing an indicator key with its list of saved parameter values, kept by
 * IndicatorConfiguration.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tornenor.Indicator.Core
{
    public class IndicatorConfig
    {
        [JsonProperty(PropertyName = "IndicatorKey")]
        public string IndicatorKey { get; set; }

        [JsonProperty(PropertyName = "IndicatorValue")]
        public List<ParamConfig> IndicatorValue { get; set; }
    }
}
