/*
 * Converts radiance polygons into EnergyPlus epJSON objects and splices them into an embedded
 * template. Build derives a visibility threshold from a percentile of SeenByProbes among simulated
 * non-sky surfaces. It skips surfaces below that threshold or with fewer than three vertices,
 * names the rest by type prefix and a running count, and writes that name back onto each polygon.
 * It registers one material (or vegetation material) and one construction per distinct surface
 * name, and adds shading polygons that are large enough. WriteEpJsonFile then serializes these
 * results without their outer braces and substitutes them for placeholder keys in the template
 * text, so Build must run first.
 */
using System.IO;
using System.Reflection;
using MetaFOAM;
using Newtonsoft.Json;

namespace Radiance;

public static class EpJsonBuilder
{
    /// <summary>
    /// Holds what WriteEpJsonFile needs; SurfaceCount and ViewFactorThreshold report how many
    /// surfaces were kept and the cutoff that was used.
    /// </summary>
    public sealed class BuildResult
    {
        public EpJsonFormat Format { get; init; } = null!;
        public Dictionary<string, EpMaterial> Materials { get; init; } = null!;
        public Dictionary<string, EpConstruction> Constructions { get; init; } = null!;
        public Dictionary<string, EpVegetationMaterial> Vegetation { get; init; } = null!;
        public int SurfaceCount { get; init; }
        public double ViewFactorThreshold { get; init; }
    }

    /// <summary>
    /// Builds EnergyPlus epJSON from radiance-visible polygons.
    /// </summary>
    /// <param name="polys">Probe-visible surfaces.</param>
    /// <param name="cumulativeViewFactorCutoff">
    /// Percentile (0–1) of surface totalized view factors used as the minimum visibility cutoff.
    /// Default 0.2 excludes the least-seen 20% of valid simulated surfaces.
    /// </param>
    /// <param name="smallFaceCutoff">Shading polygons smaller than this area plus 0.1 m² are skipped.</param>
    /// <param name="shadingPolygons">Shading polygons, if any.</param>
    public static BuildResult Build(
        IReadOnlyList<RadPolygon> polys,
        double cumulativeViewFactorCutoff = 0.2,
        double smallFaceCutoff = 0.1,
        IReadOnlyList<Vec3[]>? shadingPolygons = null)
    {
        var epJson = new EpJsonFormat();
        var materials = new Dictionary<string, EpMaterial>();
        var constructions = new Dictionary<string, EpConstruction>();
        var vegetation = new Dictionary<string, EpVegetationMaterial>();
        // The threshold is computed once from the full input before filtering, so the percentile
        // ranks every candidate surface.
        double threshold = CalculateViewFactorCutoffThreshold(polys, cumulativeViewFactorCutoff);
        Console.WriteLine($"[EP] Surface temperature VF cutoff percentile: {cumulativeViewFactorCutoff:P0}, threshold: {threshold:G4}");

        int surfCount = 0;
        foreach (var s in polys)
        {
            if (ShouldSkipSurface(s, threshold))
            {
                continue;
            }

            if (s.Vertices == null || s.Vertices.Length < 3)
            {
                continue;
            }

            string prefix = GetSurfacePrefix(s.Type);
            // surfCount counts only kept surfaces and is shared across types, so names run S_0,
            // G_1, V_2 with no gaps and no per-type restart.
            string surfName = $"{prefix}_{surfCount}";
            // Writes the name back onto the input polygon, so callers can match each polygon to
            // its EnergyPlus surface.
            s.SurfaceName = surfName;

            var epSurf = CreateDetailedSurface(s);
            if (s.Type == RadiationSurfaceType.Vegetation)
            {
                AddVegetationConstruction(s.Name, epSurf, vegetation, constructions);
            }
            else
            {
                AddStandardConstruction(s, epSurf, materials, constructions);
            }

            epJson.AllThermalSurfaces.Add(surfName, epSurf);
            surfCount++;
        }

        // Shading surfaces are independent of the thermal-surface filter and threshold above.
        AddShadingSurfaces(epJson, shadingPolygons, smallFaceCutoff);

        return new BuildResult
        {
            Format = epJson,
            Materials = materials,
            Constructions = constructions,
            Vegetation = vegetation,
            SurfaceCount = surfCount,
            ViewFactorThreshold = threshold
        };
    }

    /// <summary>Merges template JSON with generated surfaces and writes {projectName}.epjson.</summary>
    public static string WriteEpJsonFile(BuildResult result, string outputDir, string projectName = "EddySim")
    {
        Directory.CreateDirectory(outputDir);
        string inputFile = Path.Combine(outputDir, projectName + ".epjson");

        string boxJson = LoadTemplate();
        string surfJson = SerializeTrimmed(result.Format);
        // The template must contain exactly "@@SURFS@@": null, for the replacement to happen; if
        // it does not, the surfaces are silently left out.
        string epInput = boxJson.Replace("\"@@SURFS@@\": null,", surfJson);
        epInput = InjectDictionary(epInput, "@@MATERIALS@@", result.Materials);
        epInput = InjectDictionary(epInput, "@@CONSTRUCTIONS@@", result.Constructions);
        epInput = InjectDictionary(epInput, "@@VEGETATION@@", result.Vegetation);

        Console.WriteLine("Writing EnergyPlus input files...");
        File.WriteAllText(inputFile, epInput);
        return inputFile;
    }

    /// <summary>
    /// A surface whose SeenByProbes equals the threshold is kept, because only strictly smaller
    /// values are skipped.
    /// </summary>
    internal static bool ShouldSkipSurface(RadPolygon s, double vfThreshold)
    {
        if (s.Type == RadiationSurfaceType.Sky)
        {
            return true;
        }

        if (s.SimulationType != SimulationType.Simulated)
        {
            return true;
        }

        if (s.SeenByProbes < vfThreshold)
        {
            return true;
        }

        return false;
    }

    internal static double CalculateViewFactorCutoffThreshold(
        IReadOnlyList<RadPolygon>? polys,
        double percentile)
    {
        if (polys == null)
        {
            return 0;
        }

        // Uses the same type and simulation filters as ShouldSkipSurface, so the percentile is
        // taken only over surfaces that could be exported.
        List<double> ascending = polys
            .Where(s => s.Type != RadiationSurfaceType.Sky && s.SimulationType == SimulationType.Simulated)
            .Select(s => s.SeenByProbes)
            .OrderBy(v => v)
            .ToList();

        if (ascending.Count == 0)
        {
            return 0;
        }

        // The percentile is clamped to 0–1; 0 or less gives a threshold of 0, which skips nothing
        // by visibility.
        double p = Math.Max(0d, Math.Min(1d, percentile));
        if (p <= 0d)
        {
            return 0;
        }

        if (p >= 1d)
        {
            return ascending[^1];
        }

        // Interpolates linearly between sorted neighbours: for values [0,1,2,3,4] and p 0.2, index
        // is 0.8, lower 0, upper 1, blend 0.8, so the result is 0.8.
        double index = p * (ascending.Count - 1);
        int lower = (int)Math.Floor(index);
        int upper = (int)Math.Ceiling(index);
        if (lower == upper)
        {
            return ascending[lower];
        }

        double blend = index - lower;
        return ascending[lower] + (ascending[upper] - ascending[lower]) * blend;
    }

    private static string GetSurfacePrefix(RadiationSurfaceType type)
    {
        // Any type other than Building, Ground or Vegetation gets the prefix X.
        return type switch
        {
            RadiationSurfaceType.Building => "S",
            RadiationSurfaceType.Ground => "G",
            RadiationSurfaceType.Vegetation => "V",
            _ => "X"
        };
    }

    private static EpBuildingSurface CreateDetailedSurface(RadPolygon s)
    {
        var epSurf = new EpBuildingSurface
        {
            Vertices = new List<EpVertex>(),
            ConstructionName = s.Type == RadiationSurfaceType.Vegetation ? "GreenRoofConstruction" : "DefaultConstruction"
        };

        // Each vertex is offset 5 cm along the surface normal for the energy model.
        foreach (Vec3 v in s.Vertices)
        {
            // Each vertex moves 0.05 times the Normal, which is 5 cm only if Normal has unit
            // length.
            double offsetDistance = 0.05;
            epSurf.Vertices.Add(new EpVertex
            {
                X = v.X + (s.Normal.X * offsetDistance),
                Y = v.Y + (s.Normal.Y * offsetDistance),
                Z = v.Z + (s.Normal.Z * offsetDistance)
            });
        }

        epSurf.NumberOfVertices = s.Vertices.Length;
        return epSurf;
    }

    private static void AddStandardConstruction(
        RadPolygon s,
        EpBuildingSurface epSurf,
        Dictionary<string, EpMaterial> materials,
        Dictionary<string, EpConstruction> constructions)
    {
        // Surfaces that share a name share one material: the first such surface fixes its
        // type-based properties and reflectance, and later ones reuse it.
        string constrName = string.IsNullOrEmpty(s.Name) ? "DefaultConstruction" : s.Name;
        epSurf.ConstructionName = constrName;

        // Because constructions is checked too, a standard surface whose name already exists as a
        // vegetation construction reuses that construction and adds no material.
        if (!materials.ContainsKey(constrName) && !constructions.ContainsKey(constrName))
        {
            materials.Add(constrName, DefaultMaterialFor(s.Type, s.refl));
            constructions.Add(constrName, new EpConstruction { OutsideLayer = constrName });
        }
    }

    private static void AddVegetationConstruction(
        string name,
        EpBuildingSurface epSurf,
        Dictionary<string, EpVegetationMaterial> vegetation,
        Dictionary<string, EpConstruction> constructions)
    {
        string constrName = string.IsNullOrEmpty(name) ? "GreenRoofConstruction" : name;
        epSurf.ConstructionName = constrName;

        // Same rule as the standard path: an existing construction of that name from either path
        // is reused without adding a vegetation material.
        if (!vegetation.ContainsKey(constrName) && !constructions.ContainsKey(constrName))
        {
            vegetation.Add(constrName, DefaultVegetationMaterial());
            constructions.Add(constrName, new EpConstruction { OutsideLayer = constrName });
        }
    }

    private static void AddShadingSurfaces(
        EpJsonFormat epJson,
        IReadOnlyList<Vec3[]>? shadingPolygons,
        double smallFaceCutoff)
    {
        if (shadingPolygons == null)
        {
            return;
        }

        int shadingCount = 0;
        foreach (Vec3[]? shadPoly in shadingPolygons)
        {
            if (shadPoly == null || shadPoly.Length < 3)
            {
                continue;
            }

            double area = PolygonArea(shadPoly);
            // The effective cutoff is smallFaceCutoff plus 0.1 m², so the default 0.1 drops
            // polygons smaller than 0.2 m².
            if (area < smallFaceCutoff + 0.1)
            {
                continue;
            }

            var shader = new EpShadingSurface
            {
                Vertices = shadPoly.Select(v => new EpVertex { X = v.X, Y = v.Y, Z = v.Z }).ToList(),
                NumberOfVertices = shadPoly.Length
            };
            // Shader numbers advance only for added polygons, so the names stay contiguous.
            epJson.AllShaders.Add($"Shader{shadingCount++}", shader);
        }
    }

    /// <summary>
    /// Splits the polygon into triangles fanned from the first vertex and adds half of each
    /// cross-product length: a unit square gives 0.5 + 0.5 = 1.
    /// </summary>
    private static double PolygonArea(Vec3[] verts)
    {
        if (verts.Length < 3)
        {
            return 0;
        }

        Vec3 origin = verts[0];
        double area = 0;
        for (int i = 1; i < verts.Length - 1; i++)
        {
            Vec3 a = new Vec3(verts[i].X - origin.X, verts[i].Y - origin.Y, verts[i].Z - origin.Z);
            Vec3 b = new Vec3(verts[i + 1].X - origin.X, verts[i + 1].Y - origin.Y, verts[i + 1].Z - origin.Z);
            double cx = (a.Y * b.Z) - (a.Z * b.Y);
            double cy = (a.Z * b.X) - (a.X * b.Z);
            double cz = (a.X * b.Y) - (a.Y * b.X);
            area += Math.Sqrt((cx * cx) + (cy * cy) + (cz * cz)) * 0.5;
        }

        return area;
    }

    private static EpMaterial DefaultMaterialFor(RadiationSurfaceType type, double refl)
    {
        // Absorptance is the complement of reflectance, so refl 0.3 gives 0.7 for both solar and
        // visible absorptance.
        double solarAbs = 1.0 - refl;
        // Ground gets a 0.3 m rough layer, and every other type gets a 0.1 m medium-rough layer
        // with different thermal values.
        return type == RadiationSurfaceType.Ground
            ? new EpMaterial
            {
                Conductivity = 0.9,
                Density = 1500,
                SpecificHeat = 840,
                Thickness = 0.3,
                Roughness = EpRoughness.Rough,
                SolarAbsorptance = solarAbs,
                ThermalAbsorptance = 0.9,
                VisibleAbsorptance = solarAbs
            }
            : new EpMaterial
            {
                Conductivity = 1.95,
                Density = 2240,
                SpecificHeat = 900,
                Thickness = 0.1,
                Roughness = EpRoughness.MediumRough,
                SolarAbsorptance = solarAbs,
                ThermalAbsorptance = 0.9,
                VisibleAbsorptance = solarAbs
            };
    }

    private static EpVegetationMaterial DefaultVegetationMaterial()
    {
        // Every vegetation construction name gets these same fixed properties, whatever the
        // polygon.
        return new EpVegetationMaterial
        {
            HeightOfPlants = 0.5,
            LeafAreaIndex = 2.5,
            LeafReflectivity = 0.22,
            LeafEmissivity = 0.95,
            MinStomatalResistance = 180,
            Roughness = EpRoughness.MediumSmooth,
            Thickness = 0.3,
            ConductivityOfDrySoil = 0.35,
            DensityOfDrySoil = 1100,
            SpecificHeatOfDrySoil = 1200,
            SolarAbsorptance = 0.7,
            ThermalAbsorptance = 0.9,
            VisibleAbsorptance = 0.7,
            SaturationVolumetric = 0.3,
            ResidualVolumetric = 0.01,
            InitialVolumetric = 0.15
        };
    }

    private static string LoadTemplate()
    {
        Assembly asm = Assembly.GetExecutingAssembly();
        using Stream? s = asm.GetManifestResourceStream("Radiance.Radiation.Box.epJSON");
        if (s == null)
        {
            throw new FileNotFoundException("Embedded Box.epJSON template not found.");
        }

        using var reader = new StreamReader(s, System.Text.Encoding.UTF8);
        return reader.ReadToEnd();
    }

    private static string SerializeTrimmed(object obj)
    {
        string raw = JsonConvert.SerializeObject(obj, Formatting.Indented);
        // Strips the outer braces so the members can sit inside the template's object: {"a":1}
        // becomes "a":1, with the comma that replaces the placeholder's own comma.
        return raw.Trim().TrimStart('{').TrimEnd('}').Trim() + ",";
    }

    private static string InjectDictionary<T>(string json, string placeholder, Dictionary<string, T> dict)
    {
        string raw = JsonConvert.SerializeObject(dict, Formatting.Indented).Trim().TrimStart('{').TrimEnd('}').Trim();
        // An empty dictionary serializes to {}, which becomes an empty string, so no comma is
        // added and the placeholder line simply disappears.
        if (!string.IsNullOrWhiteSpace(raw))
        {
            raw += ",";
        }

        return json.Replace("\"" + placeholder + "\": null,", raw);
    }
}
