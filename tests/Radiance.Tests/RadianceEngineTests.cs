/*
 * Runs RadianceEngine's daylight pipeline with the tools under stubs/radiance/bin, and expects
 * each sensor's illuminance to equal the weather file's irradiance. Also checks that a missing
 * tool folder is reported by its path.
 */
namespace Radiance.Tests;

public class RadianceEngineTests
{
    [Fact]
    public void RunDdsNative_LeavesTotalAndDirectIllOnTheStandIn()
    {
        Environment.SetEnvironmentVariable("RADIANCE_BIN", TestFiles.Stub("radiance/bin"));
        var (caseDir, epw) = TestFiles.WriteRadianceCase();

        new RadianceEngine().RunDdsNative(caseDir, epw, 2);

        AssertIll(caseDir, RadianceDdsSteps.AnnualTotalIll, h => h.Dni + h.Dhi);
        AssertIll(caseDir, RadianceDdsSteps.AnnualDirIll, h => h.Dni);
    }

    [Fact]
    public void IsAvailable_WithoutTools_NamesTheFolder()
    {
        string empty = TestFiles.NewDir();
        Environment.SetEnvironmentVariable("RADIANCE_BIN", empty);

        Assert.False(new RadianceEngine().IsAvailable(out string reason));
        Assert.Contains(empty, reason);
    }

    /// <summary>Three hours by two sensors, each the expected value of its hour.</summary>
    internal static void AssertIll(string caseDir, string ill,
                                   Func<(double DryBulb, double Dni, double Dhi), double> expected)
    {
        // One row per hour and one value per sensor, so three EPW hours by the two points in
        // sensors.pts. For hour 1 the total is 400 + 120 = 520 and the direct value is 400.
        float[][] rows = DdsIllReader.Read(Path.Combine(caseDir, ill));
        Assert.Equal(3, rows.Length);
        for (int h = 0; h < 3; h++)
            TestFiles.AssertSeries(Enumerable.Repeat(expected(TestFiles.ThreeHours[h]), 2), rows[h]);
    }
}
