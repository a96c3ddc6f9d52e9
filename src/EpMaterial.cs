/*
 * Holds one opaque material's properties for Newtonsoft.Json serialization. The four absorptance
 * values are nullable and carry NullValueHandling.Ignore, so their keys are dropped while unset.
 * Conductivity, density, specific heat and thickness are plain doubles, so an unset one holds 0
 * rather than being absent.
 */
using Newtonsoft.Json;

namespace Radiance
{
    /// <summary>
    /// A non-vegetation material: conductivity, density, roughness, specific heat,
    /// thickness, and optional solar, thermal and visible absorptance.
    /// </summary>
    public class EpMaterial
    {
        [JsonProperty("conductivity")]
        public double Conductivity { get; set; }

        [JsonProperty("density")]
        public double Density { get; set; }

        /// <summary>
        /// StringEnumConverter writes the enum member's name instead of its integer value.
        /// </summary>
        [JsonProperty("roughness")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public EpRoughness Roughness { get; set; }

        [JsonProperty("solar_absorptance", NullValueHandling = NullValueHandling.Ignore)]
        public double? SolarAbsorptance { get; set; }

        [JsonProperty("specific_heat")]
        public double SpecificHeat { get; set; }

        [JsonProperty("thermal_absorptance", NullValueHandling = NullValueHandling.Ignore)]
        public double? ThermalAbsorptance { get; set; }

        [JsonProperty("thickness")]
        public double Thickness { get; set; }

        [JsonProperty("visible_absorptance", NullValueHandling = NullValueHandling.Ignore)]
        public double? VisibleAbsorptance { get; set; }
    }
}
