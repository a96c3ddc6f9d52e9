using MetaFOAM;

namespace Radiance;

/// <summary>
/// Comfort results at one point: mean radiant temperature, wind speed and
/// UTCI series, plus the number of comfortable hours.
/// </summary>
public class ComfortProbe
{
    /// <summary>
    /// Mrt, WindSpeed and Utci are parallel series indexed by the same time step.
    /// </summary>
    public Vec3 Point { get; set; }
    public float[] Mrt { get; set; }
    public float[] WindSpeed { get; set; }
    public float[] Utci { get; set; }
    public int ComfortHours { get; set; }
}
