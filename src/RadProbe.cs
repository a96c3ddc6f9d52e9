using MetaFOAM;

namespace Radiance;

/// <summary>
/// A sensor point in the scene with its view factors and hourly radiation and MRT series.
/// </summary>
public class RadProbe
{
    public Vec3 Point { get; set; }
    public Vec3 Normal { get; set; }

    /// <summary>View factor to each material name; "Sky" is the open sky.</summary>
    public Dictionary<string, double> VFtoMaterial { get; set; }

    /// <summary>View factor to each polygon, parallel to the polygon list.</summary>
    public double[] VFtoPolys { get; set; }

    /// <summary>Hourly total and direct short-wave irradiance (W/m²).</summary>
    public float[] TotalRad { get; set; }
    public float[] DirRad { get; set; }

    /// <summary>Hourly MRT rise (K) of a standing person from short-wave sun.</summary>
    public float[] SolarGain_dMRT { get; set; }

    /// <summary>Hourly long-wave MRT (°C) and the total MRT (°C).</summary>
    public float[] LongWave_MRT { get; set; }
    public float[] Mrt { get; set; }
}
