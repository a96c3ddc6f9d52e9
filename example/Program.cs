using System.Globalization;
using MetaFOAM;
using Radiance;

// The comfort chain on a small scene: short-wave from the Radiance DDS run, surface temperatures
// from EnergyPlus, then each probe's MRT and UTCI. Usage: Radiance.Example [site.epw]
// Without an EPW, a plain synthetic year is written into the case folder.
// EPW, Radiance files and the printed figures all use "." as the decimal separator.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
const double StefanBoltzmann = 5.670374e-8;
string caseDir = Path.Combine(Path.GetTempPath(), "radiance-example-" + Guid.NewGuid().ToString("N")[..8]);
Directory.CreateDirectory(caseDir);
string epw = args.Length > 0 ? Path.GetFullPath(args[0]) : WriteSyntheticYear(caseDir);
Console.WriteLine($"Case folder: {caseDir}\nWeather: {epw}");

string[] epwLines = File.ReadAllLines(epw);
double latitude = double.Parse(epwLines[0].Split(',')[6]);
string[][] rows = epwLines.Skip(8).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToArray();
double[] Column(int field) => rows.Select(r => double.Parse(r[field - 1])).ToArray();
double[] dryBulb = Column(7), humidity = Column(9), infrared = Column(13), wind = Column(22);
double[] elevation = Enumerable.Range(0, rows.Length).Select(h => SolarElevation(latitude, h)).ToArray();
// Sky temperature from the horizontal infrared radiation: (IR / σ)^¼ − 273.15.
double[] skyTemperature = infrared.Select(ir => Math.Pow(ir / StefanBoltzmann, 0.25) - 273.15).ToArray();

// 1. The scene: a ground, a building wall facing the probes, and the sky; two probes.
var polys = new List<RadPolygon>
{
    new() { Name = "Asphalt", Type = RadiationSurfaceType.Ground, refl = 0.1, Normal = new Vec3(0, 0, 1),
            Vertices = new[] { new Vec3(-10, -10, 0), new Vec3(10, -10, 0), new Vec3(10, 10, 0), new Vec3(-10, 10, 0) } },
    new() { Name = "Brick", Type = RadiationSurfaceType.Building, refl = 0.3, Normal = new Vec3(0, -1, 0),
            Vertices = new[] { new Vec3(-10, 10, 10), new Vec3(-10, 10, 0), new Vec3(10, 10, 0), new Vec3(10, 10, 10) } },
    new() { Name = "Sky", Type = RadiationSurfaceType.Sky },
};
var probes = new[]
{
    new RadProbe { Point = new Vec3(0, 8, 1.1), VFtoPolys = new[] { 0.5, 0.3, 0.2 } },
    new RadProbe { Point = new Vec3(0, -8, 1.1), VFtoPolys = new[] { 0.5, 0.05, 0.45 } },
};
foreach (RadProbe p in probes)
{
    p.Normal = new Vec3(0, 0, 1);
    p.VFtoMaterial = new Dictionary<string, double> { ["Sky"] = p.VFtoPolys[2] };
}
for (int i = 0; i < polys.Count; i++) polys[i].SeenByProbes = probes.Sum(p => p.VFtoPolys[i]);
WriteRadScene(caseDir, polys, probes);

// 2. Short-wave: the DDS run, read back onto the probes with the standing solar gain.
new RadianceEngine().RunDdsNative(caseDir, epw, probes.Length);
DdsResultMapper.Map(probes,
    DdsIllReader.Read(Path.Combine(caseDir, RadianceDdsSteps.AnnualTotalIll)),
    DdsIllReader.Read(Path.Combine(caseDir, RadianceDdsSteps.AnnualDirIll)),
    elevation);

// 3. Surface temperatures; a cutoff of 0 models both surfaces of this small scene.
string input = EpJsonBuilder.WriteEpJsonFile(EpJsonBuilder.Build(polys, cumulativeViewFactorCutoff: 0),
                                             Path.Combine(caseDir, "Ep"));
string eso = new EnergyPlusEngine().RunNative(caseDir, input, epw);
Console.WriteLine($"Surface temperatures mapped onto {EsoResultMapper.Map(polys, EsoResult.Read(eso))} polygons.");

// 4. Long-wave MRT from the surfaces and the sky, plus the solar gain.
MrtSolver.ComputeLongWaveMrt(probes, polys, skyTemperature, dryBulb);
MrtSolver.ComputeMrtTotal(probes);

// 5. UTCI per hour and the comfortable hours of each probe.
foreach (RadProbe p in probes)
{
    var comfort = new ComfortProbe
    {
        Point = p.Point,
        Mrt = p.Mrt,
        WindSpeed = wind.Select(v => (float)v).ToArray(),
        Utci = Enumerable.Range(0, rows.Length)
            .Select(h => (float)Utci.CalcCorrectBounds(dryBulb[h], humidity[h], wind[h], p.Mrt[h])).ToArray(),
    };
    comfort.ComfortHours = comfort.Utci.Count(u => Utci.ThermalStressCategory(u) == 0);
    Console.WriteLine(
        $"Probe at ({comfort.Point.X}, {comfort.Point.Y}, {comfort.Point.Z}): mean MRT {comfort.Mrt.Average():F1} °C, " +
        $"{comfort.ComfortHours} hours with no thermal stress, hottest hour: " +
        Utci.CategoryName(Utci.ThermalStressCategory(comfort.Utci.Max())));
}

// Solar elevation (degrees) at the middle of hour h of the year, from the declination and the
// hour angle; local clock time stands for solar time.
static double SolarElevation(double latitudeDeg, int h)
{
    double rad = Math.PI / 180;
    double declination = 23.45 * Math.Sin(rad * 360 * (284 + (h / 24) + 1) / 365.0);
    double hourAngle = 15 * ((h % 24) + 0.5 - 12);
    double sinBeta = (Math.Sin(rad * latitudeDeg) * Math.Sin(rad * declination))
                   + (Math.Cos(rad * latitudeDeg) * Math.Cos(rad * declination) * Math.Cos(rad * hourAngle));
    return Math.Asin(sinBeta) / rad;
}

// A plain year at 45° N: a seasonal and daily temperature cycle, and sun that follows the
// elevation.
static string WriteSyntheticYear(string dir)
{
    var geo = new SolarGeometry();
    var lines = new List<string> { "LOCATION,Synthetic,-,-,synthetic,000000,45.0,7.0,1.0,200" };
    lines.AddRange(Enumerable.Range(1, 7).Select(i => $"COMMENTS {i},synthetic year"));
    int m = 0, d = 0, hr = 0;
    for (int h = 0; h < 8760; h++)
    {
        geo.HourOfYear_To_MDH(h, ref m, ref d, ref hr);
        double sun = Math.Max(0, Math.Sin(SolarElevation(45, h) * Math.PI / 180));
        double dry = 12 - (10 * Math.Cos(2 * Math.PI * (h / 24 - 15) / 365.0)) - (5 * Math.Cos(2 * Math.PI * (hr - 3) / 24.0));
        double ir = 0.8 * StefanBoltzmann * Math.Pow(dry + 273.15, 4);
        double dni = 800 * sun, dhi = sun > 0 ? 20 + (100 * sun) : 0;
        lines.Add($"2026,{m + 1},{d + 1},{hr + 1},60,A7,{dry:F1},{dry - 6:F1},60,101325,0,0,{ir:F0},{dni * sun + dhi:F0},{dni:F0},{dhi:F0},0,0,0,0,180,2.0");
    }

    string path = Path.Combine(dir, "synthetic.epw");
    File.WriteAllLines(path, lines);
    return path;
}

// Rad/scene.rad, Rad/sceneBlack.rad (the same polygons, black) and Rad/sensors.pts.
static void WriteRadScene(string caseDir, List<RadPolygon> polys, RadProbe[] probes)
{
    string rad = Directory.CreateDirectory(Path.Combine(caseDir, "Rad")).FullName;
    string Scene(bool black) => string.Concat(polys.Where(p => p.Vertices != null).Select((p, i) =>
        $"void plastic {p.Name}\n0\n0\n5 {(black ? 0 : p.refl)} {(black ? 0 : p.refl)} {(black ? 0 : p.refl)} 0 0\n\n" +
        $"{p.Name} polygon poly{i}\n0\n0\n{p.Vertices.Length * 3} " +
        string.Join(" ", p.Vertices.Select(v => $"{v.X} {v.Y} {v.Z}")) + "\n\n"));
    File.WriteAllText(Path.Combine(rad, "scene.rad"), Scene(false));
    File.WriteAllText(Path.Combine(rad, "sceneBlack.rad"), Scene(true));
    File.WriteAllLines(Path.Combine(rad, "sensors.pts"),
        probes.Select(p => $"{p.Point.X} {p.Point.Y} {p.Point.Z} {p.Normal.X} {p.Normal.Y} {p.Normal.Z}"));
}
