/*
 * Runs RadiationDockerEngine with the docker command from stubs/docker placed first on PATH. It
 * checks the illuminance files of the daylight run, the ESO of the EnergyPlus run, and the pull
 * hint given when image inspection fails.
 */
namespace Radiance.Tests;

public class RadiationDockerEngineTests
{
    private static void UseDockerStandIn()
    {
        string dockerDir = TestFiles.Stub("docker");
        string path = Environment.GetEnvironmentVariable("PATH") ?? "";
        // Prepends only once, so repeated calls during a test run do not stack the folder on PATH.
        if (!path.StartsWith(dockerDir + Path.PathSeparator))
            Environment.SetEnvironmentVariable("PATH", dockerDir + Path.PathSeparator + path);
    }

    [Fact]
    public void RunDdsDocker_LeavesTotalAndDirectIll()
    {
        UseDockerStandIn();
        var (caseDir, epw) = TestFiles.WriteRadianceCase();

        new RadiationDockerEngine().RunDdsDocker(caseDir, epw, 2);

        RadianceEngineTests.AssertIll(caseDir, RadianceDdsSteps.AnnualTotalIll, h => h.Dni + h.Dhi);
        RadianceEngineTests.AssertIll(caseDir, RadianceDdsSteps.AnnualDirIll, h => h.Dni);
    }

    [Fact]
    public void RunEnergyPlusDocker_WritesTheEsoInEp()
    {
        UseDockerStandIn();
        string caseDir = TestFiles.NewDir();
        string epw = TestFiles.WriteEpw(caseDir, TestFiles.ThreeHours);
        // The model is written into caseDir/Ep as Case, and the run is expected to leave
        // Caseout.eso beside it.
        EpJsonBuilder.WriteEpJsonFile(EpJsonBuilder.Build(TestFiles.GroundAndWall()), Path.Combine(caseDir, "Ep"), "Case");

        new RadiationDockerEngine().RunEnergyPlusDocker(caseDir, "Case.epjson", epw, "Case");

        var results = EsoResult.Read(Path.Combine(caseDir, "Ep", "Caseout.eso"));
        // One zone per polygon in list order, ground first, and each series holds the three
        // dry-bulbs 10, 12.5 and 15.
        Assert.Equal(new[] { "G_0", "S_1" }, results.Select(r => r.Zone));
        foreach (EsoResult r in results)
            TestFiles.AssertSeries(TestFiles.ThreeHours.Select(h => h.DryBulb), r.ToFloatArray());
    }

    [Fact]
    public void IsImageAvailable_WhenInspectFails_HintsAtPull()
    {
        UseDockerStandIn();

        Assert.False(new RadiationDockerEngine(executor: new FailingExecutor()).IsImageAvailable(out string reason));
        Assert.Contains("docker pull " + RadEpInstallProfile.Default.DockerImageName, reason);
    }
}
