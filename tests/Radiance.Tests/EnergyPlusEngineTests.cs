/*
 * Runs the EnergyPlus engine against a stub executable named through ENERGYPLUS_EXE, then checks
 * the surface temperatures mapped from its ESO and the error raised on a non-zero exit.
 */
namespace Radiance.Tests;

public class EnergyPlusEngineTests
{
    [Fact]
    public void RunNative_ThenReadAndMap_PutsSurfaceTemperaturesOnPolygons()
    {
        // ToolPaths reads this variable on each access, so setting it here redirects the engine;
        // the variable is process-wide and stays set for later tests.
        Environment.SetEnvironmentVariable("ENERGYPLUS_EXE", TestFiles.Stub("energyplus/energyplus"));
        string caseDir = TestFiles.NewDir();
        string epw = TestFiles.WriteEpw(caseDir, TestFiles.ThreeHours);
        var polys = TestFiles.GroundAndWall();
        string input = EpJsonBuilder.WriteEpJsonFile(EpJsonBuilder.Build(polys), Path.Combine(caseDir, "Ep"), "Case");

        string eso = new EnergyPlusEngine().RunNative(caseDir, input, epw, "Case");

        // Both the ground and the wall are expected to be mapped, each with a series equal to the
        // three dry-bulb hours of the weather file.
        Assert.Equal(2, EsoResultMapper.Map(polys, EsoResult.Read(eso)));
        foreach (RadPolygon p in polys)
            TestFiles.AssertSeries(TestFiles.ThreeHours.Select(h => h.DryBulb), p.SurfaceTemperature);
    }

    [Fact]
    public void RunNative_NonZeroExit_ThrowsWithTheOutput()
    {
        Environment.SetEnvironmentVariable("ENERGYPLUS_EXE", TestFiles.Stub("energyplus/energyplus"));
        string caseDir = TestFiles.NewDir();
        string epw = TestFiles.WriteEpw(caseDir, TestFiles.ThreeHours);
        string input = Path.Combine(caseDir, "in.epjson");
        File.WriteAllText(input, "{}");

        // The engine is given an executor that returns a failing result, and the exception message
        // must carry both texts that executor returns.
        var ex = Assert.Throws<InvalidOperationException>(
            () => new EnergyPlusEngine(new FailingExecutor()).RunNative(caseDir, input, epw));
        Assert.Contains("tool error", ex.Message);
        Assert.Contains("tool output", ex.Message);
    }
}
