/*
 * Holds one vertex's X, Y and Z under the vertex_*_coordinate JSON keys; none are nullable, so
 * unset values are 0.
 */
using Newtonsoft.Json;

namespace Radiance
{
    /// <summary>
    /// World-space vertex in E+ convention.
    /// </summary>
    public class EpVertex
    {
        [JsonProperty("vertex_x_coordinate")]
        public double X { get; set; }

        [JsonProperty("vertex_y_coordinate")]
        public double Y { get; set; }

        [JsonProperty("vertex_z_coordinate")]
        public double Z { get; set; }
    }
}
