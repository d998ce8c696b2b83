/*
 * JSON-mapped pair of a parameter key and its integer value, stored inside IndicatorConfig.
 */
using Newtonsoft.Json;

namespace Tornenor.Indicator.Core
{
    public class ParamConfig
    {
        [JsonProperty(PropertyName = "ParamKey")]
        public string ParamKey { get; set; }

        [JsonProperty(PropertyName = "ParamValue")]
        public int ParamValue { get; set; }
    }
}
