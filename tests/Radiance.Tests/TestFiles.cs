using System.Diagnostics;
using System.Globalization;
using MetaFOAM;
using Radiance;

// Tests that point RADIANCE_BIN, ENERGYPLUS_EXE or PATH at the stand-ins must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Radiance.Tests;

/// <summary>Temporary cases, weather files and stand-in paths shared by the tests.</summary>
internal static class TestFiles
{
    /// <summary>Three hours of (dry-bulb °C, DNI, DHI W/m²).</summary>
    public static readonly (double DryBulb, double Dni, double Dhi)[] ThreeHours =
        { (10, 0, 50), (12.5, 400, 120), (15, 650, 90) };

    public static string RepoRoot { get; } = FindRepoRoot();

    public static string Stub(string relative) => Path.Combine(RepoRoot, "stubs", relative);

    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "radiance-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>An EPW with a LOCATION line, seven header lines and one row per hour.</summary>
    public static string WriteEpw(string dir, params (double DryBulb, double Dni, double Dhi)[] hours)
    {
        var lines = new List<string> { "LOCATION,Test City,ST,Test Land,TMY,000000,42.5,-71.25,-5.0,10.0" };
        for (int i = 0; i < 7; i++) lines.Add("HEADER" + i + ",0");
        for (int h = 0; h < hours.Length; h++)
        {
            var (dry, dni, dhi) = hours[h];
            lines.Add(string.Create(CultureInfo.InvariantCulture,
                $"2026,1,1,{h + 1},60,A7,{dry},5,60,101325,0,0,300,{dni + dhi},{dni},{dhi},0,0,0,0,180,2.5"));
        }

        string path = Path.Combine(dir, "site.epw");
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>A case folder with a scene, a black scene and two sensors, and its EPW.</summary>
    public static (string CaseDir, string Epw) WriteRadianceCase()
    {
        string caseDir = NewDir();
        string rad = Directory.CreateDirectory(Path.Combine(caseDir, "Rad")).FullName;
        File.WriteAllText(Path.Combine(rad, "scene.rad"), "void plastic grey\n0\n0\n5 .3 .3 .3 0 0\n");
        File.WriteAllText(Path.Combine(rad, "sceneBlack.rad"), "void plastic black\n0\n0\n5 0 0 0 0 0\n");
        File.WriteAllText(Path.Combine(rad, "sensors.pts"), "0 0 1.1 0 0 1\n5 0 1.1 0 0 1\n");
        return (caseDir, WriteEpw(caseDir, ThreeHours));
    }

    /// <summary>A ground and a wall that EnergyPlus models, both seen by the probes.</summary>
    public static List<RadPolygon> GroundAndWall() => new()
    {
        new RadPolygon
        {
            Name = "Asphalt", Type = RadiationSurfaceType.Ground, SimulationType = SimulationType.Simulated,
            Vertices = new[] { new Vec3(0, 0, 0), new Vec3(10, 0, 0), new Vec3(10, 10, 0), new Vec3(0, 10, 0) },
            Normal = new Vec3(0, 0, 1), refl = 0.1, SeenByProbes = 1
        },
        new RadPolygon
        {
            Name = "Brick", Type = RadiationSurfaceType.Building, SimulationType = SimulationType.Simulated,
            Vertices = new[] { new Vec3(0, 10, 3), new Vec3(0, 10, 0), new Vec3(10, 10, 0), new Vec3(10, 10, 3) },
            Normal = new Vec3(0, -1, 0), refl = 0.3, SeenByProbes = 1
        }
    };

    /// <summary>Asserts a float series equal to the expected values to within 0.001.</summary>
    public static void AssertSeries(IEnumerable<double> expected, IEnumerable<float> actual)
    {
        double[] e = expected.ToArray();
        float[] a = actual.ToArray();
        Assert.Equal(e.Length, a.Length);
        for (int i = 0; i < e.Length; i++) Assert.Equal(e[i], a[i], 0.001);
    }

    private static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Radiance.slnx"))) dir = dir.Parent;
        return dir?.FullName ?? throw new DirectoryNotFoundException("Radiance.slnx not found above the tests.");
    }
}

/// <summary>An executor whose command always fails with exit 1.</summary>
internal sealed class FailingExecutor : ICommandExecutor
{
    public CommandResult Execute(ProcessStartInfo start, int timeoutInMinutes) =>
        new(1, "tool output", "tool error");
}
