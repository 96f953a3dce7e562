/*
 * Holds two query strings that Newtonsoft.Json reads and writes under the JSON keys given in the
 * attributes, not under the property names.
 */
using Newtonsoft.Json;

namespace Sydalin.DAM.Core.DataModels
{
    public class AttributeQueriesModel
    {
        [JsonProperty("userAttributesCondition")]
        public string UserAttributesQuery { get; set; }

        [JsonProperty("exivAttributesCondition")]
        public string ExivAttributesQuery { get; set; }
    }
}
