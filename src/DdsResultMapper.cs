namespace Radiance;

public static class DdsResultMapper
{
    /// <summary>
    /// Assigns the TotalRad / DirRad (W/m²) arrays on each probe.
    /// Also computes SolarGain_dMRT for the standing pose.
    /// </summary>
    public static void Map(
        IReadOnlyList<RadProbe> probes,
        float[][] totalIll,
        float[][] dirIll,
        IReadOnlyList<double> solarElevation)
    {
        // Inputs are indexed [hour][sensor]. dirIll and dMrt must have at least as many rows as
        // totalIll, or the inner loop indexes past them.
        int hours = totalIll.Length;

        // Computed once for all hours and read per probe below.
        float[][] dMrt = SolarGain.ComputeStanding(solarElevation, totalIll, dirIll);

        // Each iteration writes only its own probe. All three arrays are replaced, discarding
        // earlier results.
        Parallel.For(0, probes.Count, i =>
        {
            RadProbe probe = probes[i];
            probe.TotalRad        = new float[hours];
            probe.DirRad          = new float[hours];
            probe.SolarGain_dMRT  = new float[hours];

            for (int j = 0; j < hours; j++)
            {
                // Probe i reads sensor column i. A row shorter than the probe index leaves that
                // hour at zero.
                if (i < totalIll[j].Length) probe.TotalRad[j]       = totalIll[j][i];
                if (i < dirIll[j].Length)   probe.DirRad[j]         = dirIll[j][i];
                if (i < dMrt[j].Length)     probe.SolarGain_dMRT[j] = dMrt[j][i];
            }
        });
    }
}
