using Newtonsoft.Json;

namespace Radiance
{
    /// <summary>
    /// Thermal surface (BuildingSurface:Detailed) as a planar polygon in E+ world coords. Every
    /// surface is an outdoor wall of the template's zone "Box".
    /// </summary>
    public class EpBuildingSurface
    {
        [JsonProperty("surface_type")]
        public string SurfaceType { get; set; } = "Wall";

        [JsonProperty("construction_name")]
        public string ConstructionName { get; set; }

        [JsonProperty("zone_name")]
        public string ZoneName { get; set; } = "Box";

        [JsonProperty("outside_boundary_condition")]
        public string OutsideBoundaryCondition { get; set; } = "Outdoors";

        [JsonProperty("sun_exposure")]
        public string SunExposure { get; set; } = "SunExposed";

        [JsonProperty("wind_exposure")]
        public string WindExposure { get; set; } = "WindExposed";

        [JsonProperty("number_of_vertices", NullValueHandling = NullValueHandling.Ignore)]
        public int NumberOfVertices { get; set; }

        [JsonProperty("vertices", NullValueHandling = NullValueHandling.Ignore)]
        public List<EpVertex> Vertices { get; set; }
    }
}
