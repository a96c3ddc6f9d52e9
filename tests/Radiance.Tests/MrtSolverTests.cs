/*
 * Checks MrtSolver on one probe over a year of hourly values. The shortwave test picks each hour's
 * sun by month and hour and adds sky diffuse to it. The longwave test shows which temperature each
 * polygon contributes. ComputeMrtTotal runs after ComputeLongWaveMrt, so it can add the solar gain
 * to the longwave result.
 */
using MetaFOAM;

namespace Radiance.Tests;

public class MrtSolverTests
{
    /// <summary>
    /// 365 days of 24 hours, the length of every hourly series built below.
    /// </summary>
    private const int Hours = 8760;

    private static double[] Constant(double v) => Enumerable.Repeat(v, Hours).ToArray();

    private static float[] ConstantF(float v) => Enumerable.Repeat(v, Hours).ToArray();

    [Fact]
    public void ComputeDirectShortwave_AddsDirectCosineAndSkyDiffuse()
    {
        // The 288 slots are 12 months by 24 hours, indexed month · 24 + hour. Unset slots stay
        // zero vectors, which give no direct beam.
        var suns = new SunVector[288];
        suns[13] = new SunVector { Y = 0.6, Z = 0.8 };       // January, 13:00
        suns[24 + 13] = new SunVector { Y = 0.8, Z = 0.6 };  // February, 13:00
        var probe = new RadProbe
        {
            Point = new Vec3(0, 0, 1.1), Normal = new Vec3(0, 0, 1),
            VFtoMaterial = new Dictionary<string, double> { ["Sky"] = 0.4 }
        };

        MrtSolver.ComputeDirectShortwave(new[] { probe }, suns, Constant(45), Constant(800), Constant(100),
                                         new NoOcclusion());

        // Day 3, 13:00: DNI · cos + DHI · sky view factor = 800 · 0.8 + 100 · 0.4.
        Assert.Equal(680, probe.TotalRad[2 * 24 + 13], 0.001);
        Assert.Equal(640, probe.DirRad[2 * 24 + 13], 0.001);
        // February 1st, 13:00 takes February's sun.
        Assert.Equal(480 + 40, probe.TotalRad[31 * 24 + 13], 0.001);
        // No sun at midnight: diffuse only.
        Assert.Equal(40, probe.TotalRad[0], 0.001);
        Assert.Equal(0, probe.DirRad[0]);
        // The solar gain rises with radiation: the sunny hour at 680 W/m² beats midnight, which
        // has only 40 W/m² of diffuse.
        Assert.True(probe.SolarGain_dMRT[2 * 24 + 13] > probe.SolarGain_dMRT[0]);
    }

    [Fact]
    public void ComputeLongWaveMrt_PrefersSurfaceTemperatureThenSkyOverrideAmbient_AndTotalAddsSolar()
    {
        // Covers each branch: a sky with its own temperature, a plain sky taking the sky series
        // (−10) and an override (50). A simulated polygon and an input polygon without data both
        // fall back to ambient (20).
        var polys = new[]
        {
            new RadPolygon { Type = RadiationSurfaceType.Sky, SurfaceTemperature = ConstantF(30) },
            new RadPolygon { Type = RadiationSurfaceType.Sky },
            new RadPolygon { SimulationType = SimulationType.TemperatureInput, TemperatureOverride = ConstantF(50) },
            new RadPolygon { SimulationType = SimulationType.Simulated },
            new RadPolygon { SimulationType = SimulationType.TemperatureInput },
        };
        var probe = new RadProbe { VFtoPolys = new[] { 0.1, 0.2, 0.3, 0.25, 0.15 }, SolarGain_dMRT = ConstantF(2) };

        MrtSolver.ComputeLongWaveMrt(new[] { probe }, polys, Constant(-10), Constant(20));
        MrtSolver.ComputeMrtTotal(new[] { probe });

        // 0.1·30 + 0.2·(−10) + 0.3·50 + 0.25·20 + 0.15·20 = 24.
        Assert.Equal(24, probe.LongWave_MRT[100], 0.001);
        Assert.Equal(26, probe.Mrt[100], 0.001);
    }
}
