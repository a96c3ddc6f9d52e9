using MetaFOAM;

namespace Radiance;

/// <summary>What a polygon is in the scene; the sky stands for the open hemisphere.</summary>
public enum RadiationSurfaceType
{
    Building,
    Ground,
    Vegetation,
    Sky
}

/// <summary>
/// Where a polygon's surface temperature comes from: the EnergyPlus model, or an hourly series
/// that the caller gives in <see cref="RadPolygon.TemperatureOverride"/>.
/// </summary>
public enum SimulationType
{
    Simulated,
    TemperatureInput
}

/// <summary>
/// A planar scene polygon as the probes see it.
/// </summary>
public class RadPolygon
{
    /// <summary>Material name; the energy model names the polygon's construction after it.</summary>
    public string Name { get; set; }

    /// <summary>Name of the polygon's surface in the energy model, written by EpJsonBuilder.</summary>
    public string SurfaceName { get; set; }

    public RadiationSurfaceType Type { get; set; }
    public SimulationType SimulationType { get; set; }
    public Vec3[] Vertices { get; set; }

    /// <summary>Unit normal of the polygon's outside face.</summary>
    public Vec3 Normal { get; set; }

    /// <summary>Short-wave reflectance (0–1).</summary>
    public double refl { get; set; }

    /// <summary>View factor from all probes to this polygon, totalized.</summary>
    public double SeenByProbes { get; set; }

    /// <summary>Hourly outside-face temperature (°C) mapped from the energy model.</summary>
    public float[] SurfaceTemperature { get; set; }

    /// <summary>Hourly temperature (°C) given for <see cref="SimulationType.TemperatureInput"/> polygons.</summary>
    public float[] TemperatureOverride { get; set; }
}
