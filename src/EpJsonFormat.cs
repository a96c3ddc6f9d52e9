/*
 * Defines the object whose three dictionaries serialize as the epJSON shading, thermal surface and
 * fenestration groups keyed by object name, plus the shading-surface entry.
 */
using Newtonsoft.Json;

namespace Radiance;

public class EpJsonFormat
{
    [JsonProperty("Shading:Building:Detailed", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, EpShadingSurface> AllShaders { get; set; } = new();

    [JsonProperty("BuildingSurface:Detailed", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, EpBuildingSurface> AllThermalSurfaces { get; set; } = new();

    [JsonProperty("FenestrationSurface:Detailed", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, EpFenestrationSurface> AllWindows { get; set; } = new();
}

public class EpShadingSurface
{
    [JsonProperty("number_of_vertices", NullValueHandling = NullValueHandling.Ignore)]
    public int NumberOfVertices { get; set; }

    /// <summary>
    /// Vertices has no default, so it is omitted from the output when it is left unset.
    /// </summary>
    [JsonProperty("vertices", NullValueHandling = NullValueHandling.Ignore)]
    public List<EpVertex> Vertices { get; set; }

    [JsonProperty("transmittance_schedule_name", NullValueHandling = NullValueHandling.Ignore)]
    public string TransmittanceScheduleName { get; set; } = "Off";
}
