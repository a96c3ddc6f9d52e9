namespace Radiance;

/// <summary>
/// MRT rise of a standing person from short-wave sun, after the SolarCal model (ASHRAE 55,
/// Appendix C): ΔMRT = (0.7 / 0.95) · (0.5 · I_diff + f_p · I_dir) / 6.012, where f_p is the
/// projected area factor of a standing person and I_diff = total − direct.
/// </summary>
public static class SolarGain
{
    private const double AbsorptanceRatio = 0.7 / 0.95;
    private const double RadiativeHeatTransfer = 6.012;

    /// <summary>Per hour for one sensor; solar elevation in degrees, irradiance in W/m².</summary>
    public static float[] ComputeStanding(IReadOnlyList<double> solarElevation, float[] totalRad, float[] dirRad)
    {
        var dMrt = new float[totalRad.Length];
        for (int h = 0; h < totalRad.Length; h++)
            dMrt[h] = Standing(solarElevation[h], totalRad[h], dirRad[h]);
        return dMrt;
    }

    /// <summary>Indexed [hour][sensor], as the DDS results are.</summary>
    public static float[][] ComputeStanding(IReadOnlyList<double> solarElevation, float[][] totalRad, float[][] dirRad)
    {
        var dMrt = new float[totalRad.Length][];
        for (int h = 0; h < totalRad.Length; h++)
        {
            dMrt[h] = new float[totalRad[h].Length];
            for (int s = 0; s < totalRad[h].Length; s++)
                dMrt[h][s] = Standing(solarElevation[h], totalRad[h][s], dirRad[h][s]);
        }

        return dMrt;
    }

    private static float Standing(double elevationDeg, double total, double direct)
    {
        // Projected area factor of a standing person; the sun below the horizon projects nothing.
        double fp = elevationDeg > 0
            ? 0.308 * Math.Cos(elevationDeg * (0.998 - (elevationDeg * elevationDeg / 50000)) * Math.PI / 180)
            : 0;
        double diffuse = total - direct;
        return (float)(AbsorptanceRatio * ((0.5 * diffuse) + (fp * direct)) / RadiativeHeatTransfer);
    }
}
