using System.Runtime.InteropServices;

namespace MetaFOAM;

/// <summary>
/// Where the native Radiance and EnergyPlus tools are. Each path is read from its environment
/// variable on every access, with the standard install location as the fallback.
/// </summary>
public static class ToolPaths
{
    public static string RadianceBinDir =>
        Environment.GetEnvironmentVariable("RADIANCE_BIN") ?? "/usr/local/radiance/bin";

    public static string RadianceLibDir =>
        Environment.GetEnvironmentVariable("RADIANCE_LIB") ?? "/usr/local/radiance/lib";

    public static string EnergyPlusExe =>
        Environment.GetEnvironmentVariable("ENERGYPLUS_EXE") ?? "/usr/local/EnergyPlus-9-4-0/energyplus";

    /// <summary>Throws when the Radiance bin folder holds no oconv.</summary>
    public static void CheckRadiance()
    {
        string bin = RadianceBinDir;
        string oconv = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "oconv.exe" : "oconv";
        if (!File.Exists(Path.Combine(bin, oconv)))
            throw new FileNotFoundException($"Radiance not found: no {oconv} in {bin}. Set RADIANCE_BIN.");
    }

    /// <summary>Throws when the EnergyPlus executable does not exist.</summary>
    public static void CheckEnergyPlus()
    {
        string exe = EnergyPlusExe;
        if (!File.Exists(exe))
            throw new FileNotFoundException($"EnergyPlus not found at {exe}. Set ENERGYPLUS_EXE.");
    }
}
