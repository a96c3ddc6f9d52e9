using Newtonsoft.Json;

namespace Radiance
{
    /// <summary>
    /// Fenestration surface as a planar polygon of three or four vertices in E+ world coords.
    /// The surface is parented to its host via the BuildingSurfaceName foreign key.
    /// </summary>
    public class EpFenestrationSurface
    {
        /// <summary>Host surface name; ties the fenestration to its surface.</summary>
        [JsonProperty("building_surface_name")]
        public string BuildingSurfaceName { get; set; }

        /// <summary>
        /// Written as the enum member name rather than its integer value.
        /// </summary>
        [JsonProperty("surface_type")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public EpFenSurfaceType SurfaceType { get; set; }

        [JsonProperty("vertex_1_x_coordinate")]
        public double V1X { get; set; }
        [JsonProperty("vertex_1_y_coordinate")]
        public double V1Y { get; set; }
        [JsonProperty("vertex_1_z_coordinate")]
        public double V1Z { get; set; }

        [JsonProperty("vertex_2_x_coordinate")]
        public double V2X { get; set; }
        [JsonProperty("vertex_2_y_coordinate")]
        public double V2Y { get; set; }
        [JsonProperty("vertex_2_z_coordinate")]
        public double V2Z { get; set; }

        [JsonProperty("vertex_3_x_coordinate")]
        public double V3X { get; set; }
        [JsonProperty("vertex_3_y_coordinate")]
        public double V3Y { get; set; }
        [JsonProperty("vertex_3_z_coordinate")]
        public double V3Z { get; set; }

        /// <summary>
        /// The fourth vertex is optional; for a triangle all three stay null and the vertex_4 keys
        /// are left out of the JSON.
        /// </summary>
        [JsonProperty("vertex_4_x_coordinate", NullValueHandling = NullValueHandling.Ignore)]
        public double? V4X { get; set; }
        [JsonProperty("vertex_4_y_coordinate", NullValueHandling = NullValueHandling.Ignore)]
        public double? V4Y { get; set; }
        [JsonProperty("vertex_4_z_coordinate", NullValueHandling = NullValueHandling.Ignore)]
        public double? V4Z { get; set; }

        /// <summary>
        /// This construction name is written unless the caller replaces it. Deserialising a record
        /// without the key also keeps it.
        /// </summary>
        [JsonProperty("construction_name")]
        public string ConstructionName { get; set; } = "DoublePaneClr";

        /// <summary>View factor to ground; defaults to "Autocalculate".</summary>
        [JsonProperty("view_factor_to_ground", NullValueHandling = NullValueHandling.Ignore)]
        public string ViewFactorToGround { get; set; } = "Autocalculate";
    }
}
