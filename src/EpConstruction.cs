using Newtonsoft.Json;

namespace Radiance
{
    /// <summary>
    /// Ordered layer list, **outside-most first** (standard EP convention).
    /// All referenced names must resolve to materials defined elsewhere in the doc.
    /// </summary>
    public class EpConstruction
    {
        /// <summary>
        /// The layers are filled in order from the outside. This record holds at most three.
        /// </summary>
        [JsonProperty("outside_layer")]
        public string OutsideLayer { get; set; }

        /// <summary>
        /// Inner layers are left out of the JSON when null, so a single-layer construction writes
        /// only outside_layer.
        /// </summary>
        [JsonProperty("layer_2", NullValueHandling = NullValueHandling.Ignore)]
        public string Layer2 { get; set; }

        [JsonProperty("layer_3", NullValueHandling = NullValueHandling.Ignore)]
        public string Layer3 { get; set; }
    }
}
