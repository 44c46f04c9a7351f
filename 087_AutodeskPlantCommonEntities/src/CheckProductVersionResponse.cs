/*
 * Reply to a product version check, giving a pass flag and the lowest accepted version as text;
 * both keys must be present and non-null.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class CheckProductVersionResponse
    {
        [JsonProperty(PropertyName = "product-version-is-ok", Required = Required.Always)]
        public bool ProductVersionIsOK { get; set; }

        [JsonProperty(PropertyName = "minimal-required-product-version", Required = Required.Always)]
        public string MinimalRequiredVersion { get; set; }
    }
}
