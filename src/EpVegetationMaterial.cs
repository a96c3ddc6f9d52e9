/*
 * Holds a vegetation material for Newtonsoft.Json serialization. Every property defaults to null
 * and is marked NullValueHandling.Ignore, so a property's key is written only once it has been
 * set. The one exception is the moisture diffusion method, which starts as "Simple". The shortened
 * C# names map onto the longer JSON keys through JsonProperty.
 */
using Newtonsoft.Json;

namespace Radiance
{
    /// <summary>
    /// Vegetation material record. Non-vegetation materials use
    /// <see cref="EpMaterial"/>; vegetation materials carry plant and soil properties.
    /// All fields are nullable so callers can opt in to overriding EP's defaults
    /// without having to know which fields are safe to omit.
    /// </summary>
    public class EpVegetationMaterial
    {
        /// <summary>
        /// Dry-soil conductivity, density and specific heat are set separately from the plant
        /// properties, and any of them may be left null.
        /// </summary>
        [JsonProperty("conductivity_of_dry_soil", NullValueHandling = NullValueHandling.Ignore)]
        public double? ConductivityOfDrySoil { get; set; }

        [JsonProperty("density_of_dry_soil", NullValueHandling = NullValueHandling.Ignore)]
        public double? DensityOfDrySoil { get; set; }

        [JsonProperty("height_of_plants", NullValueHandling = NullValueHandling.Ignore)]
        public double? HeightOfPlants { get; set; }

        /// <summary>
        /// This property, ResidualVolumetric and SaturationVolumetric hold the three soil-layer
        /// volumetric moisture contents under their full JSON keys.
        /// </summary>
        [JsonProperty("initial_volumetric_moisture_content_of_the_soil_layer", NullValueHandling = NullValueHandling.Ignore)]
        public double? InitialVolumetric { get; set; }

        [JsonProperty("leaf_area_index", NullValueHandling = NullValueHandling.Ignore)]
        public double? LeafAreaIndex { get; set; }

        [JsonProperty("leaf_emissivity", NullValueHandling = NullValueHandling.Ignore)]
        public double? LeafEmissivity { get; set; }

        [JsonProperty("leaf_reflectivity", NullValueHandling = NullValueHandling.Ignore)]
        public double? LeafReflectivity { get; set; }

        [JsonProperty("minimum_stomatal_resistance", NullValueHandling = NullValueHandling.Ignore)]
        public double? MinStomatalResistance { get; set; }

        [JsonProperty("residual_volumetric_moisture_content_of_the_soil_layer", NullValueHandling = NullValueHandling.Ignore)]
        public double? ResidualVolumetric { get; set; }

        /// <summary>
        /// A nullable enum, so a missing roughness is omitted rather than written as the first enum
        /// member; when set, it is written by name.
        /// </summary>
        [JsonProperty("roughness", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public EpRoughness? Roughness { get; set; }

        [JsonProperty("saturation_volumetric_moisture_content_of_the_soil_layer", NullValueHandling = NullValueHandling.Ignore)]
        public double? SaturationVolumetric { get; set; }

        /// <summary>
        /// A free-form string, not checked against any other name.
        /// </summary>
        [JsonProperty("soil_layer_name", NullValueHandling = NullValueHandling.Ignore)]
        public string SoilLayerName { get; set; }

        [JsonProperty("solar_absorptance", NullValueHandling = NullValueHandling.Ignore)]
        public double? SolarAbsorptance { get; set; }

        [JsonProperty("specific_heat_of_dry_soil", NullValueHandling = NullValueHandling.Ignore)]
        public double? SpecificHeatOfDrySoil { get; set; }

        [JsonProperty("thermal_absorptance", NullValueHandling = NullValueHandling.Ignore)]
        public double? ThermalAbsorptance { get; set; }

        [JsonProperty("thickness", NullValueHandling = NullValueHandling.Ignore)]
        public double? Thickness { get; set; }

        [JsonProperty("visible_absorptance", NullValueHandling = NullValueHandling.Ignore)]
        public double? VisibleAbsorptance { get; set; }

        /// <summary>
        /// Because of the "Simple" default, this key is written unless a caller sets it to null,
        /// and setting it to null is the only way to drop it.
        /// </summary>
        [JsonProperty("moisture_diffusion_calculation_method", NullValueHandling = NullValueHandling.Ignore)]
        public string MoistureDiffusionMethod { get; set; } = "Simple";
    }
}
