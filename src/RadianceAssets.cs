namespace Radiance;

/// <summary>
/// Small Radiance input files that both engines stage into a case before the DDS run.
/// </summary>
public static class RadianceAssets
{
    /// <summary>
    /// Writes the rfluxmtx sky receiver: the ground hemisphere first, then the sky hemisphere
    /// subdivided as <paramref name="hemisphere"/> (e.g. r1 for Reinhart MF:1), so that its rows
    /// line up with gendaymtx's ground and sky patches.
    /// </summary>
    public static void WriteSkyGlow(string path, string hemisphere)
    {
        File.WriteAllText(path,
            "#@rfluxmtx h=u u=Y\n" +
            "void glow ground_glow\n0\n0\n4 1 1 1 0\n\n" +
            "ground_glow source ground\n0\n0\n4 0 0 -1 180\n\n" +
            $"#@rfluxmtx h={hemisphere} u=Y\n" +
            "void glow sky_glow\n0\n0\n4 1 1 1 0\n\n" +
            "sky_glow source sky\n0\n0\n4 0 0 1 180\n");
    }

    /// <summary>
    /// Writes <c>reinsrc.cal</c> into <paramref name="outDir"/>: the library's own copy when the
    /// Radiance library folder holds one, else the built-in text. Returns its path.
    /// </summary>
    public static string EnsureReinhartSourceCal(string radianceLibDir, string outDir)
    {
        string target = Path.Combine(outDir, "reinsrc.cal");
        string libCopy = Path.Combine(radianceLibDir, "reinsrc.cal");
        if (File.Exists(libCopy))
            File.Copy(libCopy, target, true);
        else
            File.WriteAllText(target, RadiationDockerEngine.ReinhartSourceCal);
        return target;
    }
}
