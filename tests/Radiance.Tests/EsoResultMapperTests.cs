/*
 * Checks how ESO records land on polygons: by surface name ignoring case, only on Simulated
 * polygons, and with a fallback to any record of that surface when the asked tag is absent.
 */
namespace Radiance.Tests;

public class EsoResultMapperTests
{
    private static EsoResult Record(string zone, string tag, params double[] values) =>
        new() { Zone = zone, Tag = tag, Values = values.ToList() };

    [Fact]
    public void Map_MatchesSimulatedPolygonsBySurfaceNameIgnoringCase()
    {
        // The TemperatureInput polygon reuses S_0 to show that the name alone does not map a
        // polygon.
        var wall = new RadPolygon { SurfaceName = "S_0", SimulationType = SimulationType.Simulated };
        var given = new RadPolygon { SurfaceName = "S_0", SimulationType = SimulationType.TemperatureInput };
        var ground = new RadPolygon { SurfaceName = "G_1", SimulationType = SimulationType.Simulated };
        var results = new[]
        {
            Record("s_0", "surface outside face temperature", 21, 22),
            Record("G_1", "Surface Inside Face Temperature", 30),
        };

        // Only the wall counts: the set holds an outside-face record, and the ground's inside-face
        // record is expected to stay unused.
        Assert.Equal(1, EsoResultMapper.Map(new[] { wall, given, ground }, results));

        Assert.Equal(new[] { 21f, 22f }, wall.SurfaceTemperature);
        Assert.Null(given.SurfaceTemperature);
        Assert.Null(ground.SurfaceTemperature);
    }

    [Fact]
    public void Map_WithoutTheAskedTag_FallsBackToAnyRecord()
    {
        var ground = new RadPolygon { SurfaceName = "G_1", SimulationType = SimulationType.Simulated };

        Assert.Equal(1, EsoResultMapper.Map(new[] { ground }, new[] { Record("G_1", "Other", 30) }));
        Assert.Equal(new[] { 30f }, ground.SurfaceTemperature);
    }
}
