/*
 * Checks which polygons the energy model keeps, and the names, materials, constructions and
 * vegetation it builds for them. It also checks that the written epJSON file parses under
 * System.Text.Json. Each test builds upward-facing unit squares with reflectance 0.3, writes the
 * result to a fresh folder and reads it back as a JSON document.
 */
using System.Text.Json;
using MetaFOAM;

namespace Radiance.Tests;

public class EpJsonBuilderTests
{
    private static readonly Vec3[] Square =
        { new(0, 0, 0), new(1, 0, 0), new(1, 1, 0), new(0, 1, 0) };

    /// <summary>
    /// Every polygon shares the same square and normal, so only type, simulation kind and seen view
    /// factor tell them apart.
    /// </summary>
    private static RadPolygon Poly(string name, RadiationSurfaceType type, double seen,
                                   SimulationType sim = SimulationType.Simulated) =>
        new() { Name = name, Type = type, SimulationType = sim, SeenByProbes = seen, refl = 0.3,
                Vertices = Square, Normal = new Vec3(0, 0, 1) };

    [Fact]
    public void Build_KeepsSeenSimulatedSurfacesAndNamesThemInOrder()
    {
        // Sky and TemperatureInput polygons are dropped before the percentile. Of the rest, names
        // take a type letter and a running index over kept surfaces only, so Concrete, Soil, Grass
        // and the second Concrete become S_0, G_1, V_2 and S_3.
        var polys = new List<RadPolygon>
        {
            Poly("Sky", RadiationSurfaceType.Sky, 0.9),
            Poly("Given", RadiationSurfaceType.Building, 0.9, SimulationType.TemperatureInput),
            Poly("Hidden", RadiationSurfaceType.Building, 0.01),
            Poly("Concrete", RadiationSurfaceType.Building, 0.5),
            Poly("Soil", RadiationSurfaceType.Ground, 0.6),
            Poly("Grass", RadiationSurfaceType.Vegetation, 0.7),
            Poly("Concrete", RadiationSurfaceType.Building, 0.8),
        };

        // The 20th percentile of 0.01, 0.5, 0.6, 0.7, 0.8 is 0.402, so "Hidden" is left out.
        var result = EpJsonBuilder.Build(polys);

        // The 0.402 comes from linear interpolation: rank 0.2 × (5 − 1) = 0.8, so 0.01 + 0.8 ×
        // (0.5 − 0.01) = 0.402.
        Assert.Equal(new string?[] { null, null, null, "S_0", "G_1", "V_2", "S_3" },
                     polys.Select(p => p.SurfaceName));
        Assert.Equal(4, result.SurfaceCount);
        // Grass is a vegetation material, so it has a construction but no plain Material entry;
        // the two Concrete polygons share one material.
        Assert.Equal(new[] { "Concrete", "Soil" }, result.Materials.Keys);
        Assert.Equal(new[] { "Concrete", "Soil", "Grass" }, result.Constructions.Keys);
        Assert.Equal(new[] { "Grass" }, result.Vegetation.Keys);
        Assert.Equal(EpRoughness.Rough, result.Materials["Soil"].Roughness);
        // Solar absorptance is one minus reflectance: 1 − 0.3 = 0.7.
        Assert.Equal(0.7, result.Materials["Concrete"].SolarAbsorptance!.Value, 1e-9);

        using JsonDocument doc = Write(result);
        JsonElement surfaces = doc.RootElement.GetProperty("BuildingSurface:Detailed");
        Assert.Equal(new[] { "S_0", "G_1", "V_2", "S_3" }, surfaces.EnumerateObject().Select(p => p.Name));
        Assert.Equal("Concrete", surfaces.GetProperty("S_3").GetProperty("construction_name").GetString());
        // Vertices are offset 5 cm along the normal.
        Assert.Equal(0.05, surfaces.GetProperty("S_0").GetProperty("vertices")[1]
                                   .GetProperty("vertex_z_coordinate").GetDouble(), 1e-9);
        Assert.True(doc.RootElement.GetProperty("Material:RoofVegetation").TryGetProperty("Grass", out _));
    }

    [Fact]
    public void WriteEpJsonFile_WithoutVegetation_IsStrictJson()
    {
        // The second argument is the cumulative view factor cutoff; at 0 the single polygon is
        // kept.
        var result = EpJsonBuilder.Build(new[] { Poly("Concrete", RadiationSurfaceType.Building, 1) }, 0);

        using JsonDocument doc = Write(result);

        Assert.Single(doc.RootElement.GetProperty("BuildingSurface:Detailed").EnumerateObject());
        Assert.True(doc.RootElement.GetProperty("Material").TryGetProperty("Concrete", out _));
    }

    private static JsonDocument Write(EpJsonBuilder.BuildResult result)
    {
        string file = EpJsonBuilder.WriteEpJsonFile(result, TestFiles.NewDir(), "Case");
        // System.Text.Json refuses trailing commas and comments, as EnergyPlus's reader does.
        return JsonDocument.Parse(File.ReadAllText(file));
    }
}
