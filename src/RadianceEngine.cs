using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using MetaFOAM;

namespace Radiance;

/// <summary>
/// Drives Radiance. The supported path is <see cref="RunDdsNative"/>: the
/// full Direct-Diffuse-Specular (annual daylight) pipeline from the case's
/// <c>Rad</c> folder straight to <c>Rad/output/</c>, using the native
/// Radiance tools. The step chain contains shell pipes, so it runs as a bash
/// script (Git Bash on Windows) with forward-slashed paths.
/// </summary>
public sealed class RadianceEngine
{
    /// <summary>
    /// Injected so tests can capture the started process instead of running it.
    /// </summary>
    private readonly ICommandExecutor _executor;

    public RadianceEngine(ICommandExecutor? executor = null)
        => _executor = executor ?? new ProcessCommandExecutor();

    public string Name => "Radiance (native)";

    /// <summary>
    /// Needs both the Radiance tools and a bash; a missing bash leaves reason set by FindBashPath.
    /// </summary>
    public bool IsAvailable(out string reason)
    {
        try
        {
            ToolPaths.CheckRadiance();
            return FindBashPath(out reason) != null;
        }
        catch (Exception ex) { reason = ex.Message; return false; }
    }

    // ── Native DDS (the supported path) ──────────────────────────────────────

    /// <summary>
    /// Run the full native DDS pipeline on an already-built Rad folder.
    /// Stages the sky-glow files and the WEA, runs the steps as one script
    /// from the case folder, and returns the tools' combined output.
    /// </summary>
    public string RunDdsNative(string caseDir, string epwPath, int sensorCount,
        int procCount = 0, int timeoutMinutes = 30)
    {
        ToolPaths.CheckRadiance();
        if (!File.Exists(epwPath)) throw new FileNotFoundException($"EPW not found: {epwPath}");
        var rad = Path.Combine(caseDir, "Rad");
        var outDir = Path.Combine(rad, "output");
        // Created up front because both the calibration copy and the WEA are written here before
        // the script runs.
        Directory.CreateDirectory(outDir);

        RadianceAssets.WriteSkyGlow(Path.Combine(rad, "skyglowr1.rad"), "r1");
        RadianceAssets.WriteSkyGlow(Path.Combine(rad, "skyglowr4.rad"), "r4");
        // The reinsrc calibration file is placed in the output folder, while reinhart.cal is read
        // from the Radiance library.
        var reinsrcCal = RadianceAssets.EnsureReinhartSourceCal(ToolPaths.RadianceLibDir, outDir);
        var reinhartCal = Path.Combine(ToolPaths.RadianceLibDir, "reinhart.cal");

        // The WEA and sky matrices take the EPW's base name.
        var weaName = Path.GetFileNameWithoutExtension(epwPath);
        // Zero or negative means auto: one core is left free, with a minimum of 1.
        if (procCount <= 0)
            procCount = Math.Max(1, Environment.ProcessorCount - 1);

        // Converted in .NET, so the script is built with convertEpw false and epw2wea is never
        // needed.
        EpwWeaConverter.Convert(epwPath,
            Path.Combine(outDir, weaName + ".wea"));

        var cmds = RadianceDdsSteps.Build(Fs(epwPath), weaName, sensorCount, procCount,
            Fs(reinsrcCal), Fs(reinhartCal), convertEpw: false);

        var script = WriteScript(caseDir, cmds);
        var bash = FindBashPath(out var bashReason);
        if (bash == null) throw new InvalidOperationException(bashReason);

        var start = new ProcessStartInfo(bash);
        start.ArgumentList.Add(Fs(script));

        CommandResult result = _executor.Execute(start, timeoutMinutes);
        if (result.ExitCode != 0)
            throw new InvalidOperationException(
                $"Radiance DDS failed (exit {result.ExitCode}).\n{result.StdErr}\n{result.StdOut}");
        // The two streams are returned concatenated, with no separator, because the tools log
        // progress on stderr.
        return result.StdOut + result.StdErr;
    }

    // ── helpers ─────────────────────────────────────────────────────────────

    /// <summary>
    /// Preamble that points Radiance at its library and binaries. Windows and
    /// POSIX differ in the RAYPATH separator (<c>;</c> vs <c>:</c>): native
    /// paths joined by <c>;</c> on Windows, POSIX paths joined by <c>:</c>
    /// elsewhere. PATH is always POSIX-style for bash.
    /// </summary>
    public static IReadOnlyList<string> EnvPreamble()
    {
        string lib = ToolPaths.RadianceLibDir;
        string bin = ToolPaths.RadianceBinDir;
        // On POSIX the native paths are already bash paths and are used unchanged.
        if (!IsWindows)
            return new[] { $"export RAYPATH=\".:{lib}:{bin}:$RAYPATH\"", $"export PATH=\".:{lib}:{bin}:$PATH\"" };
        // Windows: ';' joins native paths (drive colons stay legal); PATH keeps POSIX too.
        return new[] { $"export RAYPATH=\".;{Fs(lib)};{Fs(bin)};$RAYPATH\"", $"export PATH=\".:{Posix(lib)}:{Posix(bin)}:$PATH\"" };
    }

    /// <summary>Native path with forward slashes (bash-safe; also valid for Radiance itself).</summary>
    private static string Fs(string path) => path.Replace('\\', '/');

    /// <summary>Windows path → MSYS bash path (<c>C:/x/y</c> → <c>/c/x/y</c>). Unchanged elsewhere.</summary>
    private static string Posix(string path)
    {
        string f = Fs(path);
        // Only "X:" drive prefixes are rewritten. UNC and relative paths pass through
        // forward-slashed.
        return (f.Length >= 2 && f[1] == ':')
            ? "/" + char.ToLowerInvariant(f[0]) + f[2..] : f;
    }

    private string WriteScript(string caseDir, IReadOnlyList<string> commands)
    {
        var sb = new StringBuilder();
        // No set -u: the preamble expands $RAYPATH, which may be unset.
        sb.Append("#!/bin/bash\n");
        // With set -e and pipefail, any failing step or failing pipe stage stops the script with a
        // nonzero exit instead of feeding partial matrices onward.
        sb.Append("set -e\n");
        sb.Append("set -o pipefail\n");
        foreach (string line in EnvPreamble())
            sb.Append(line).Append('\n');
        // The cd follows the preamble, because every step path is relative to the case folder.
        sb.Append($"cd '{Fs(caseDir).Replace("'", "'\\''")}'\n");
        foreach (string cmd in commands)
            sb.Append(cmd).Append('\n');

        // The script is rewritten in the case folder on every run.
        string path = Path.Combine(caseDir, "run_radiance_dds.sh");
        File.WriteAllText(path, sb.ToString());
        // The execute bit is added for direct use, although the engine passes the script to bash
        // explicitly.
        if (!IsWindows)
            File.SetUnixFileMode(path, File.GetUnixFileMode(path) |
                UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
        return path;
    }

    private static readonly bool IsWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    /// <summary>
    /// Locate a bash executable to run the pipeline script. Elsewhere than
    /// Windows this is <c>/bin/bash</c>; on Windows the standard
    /// Git-for-Windows and Scoop installs are checked.
    /// </summary>
    internal static string? FindBashPath(out string reason)
    {
        // Elsewhere than Windows, /bin/bash is assumed without checking that it exists.
        if (!IsWindows) { reason = ""; return "/bin/bash"; }

        // Scoop's root is taken from the SCOOP variable when set, otherwise ~/scoop.
        string? scoop = Environment.GetEnvironmentVariable("SCOOP")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "scoop");
        string?[] candidates =
        {
            CombineOrNull(Environment.GetEnvironmentVariable("ProgramFiles"), "Git", "bin", "bash.exe"),
            CombineOrNull(Environment.GetEnvironmentVariable("ProgramFiles(x86)"), "Git", "bin", "bash.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Programs", "Git", "bin", "bash.exe"),
            Path.Combine(scoop, "apps", "git", "current", "bin", "bash.exe"),
        };
        // Candidates are tried in order and the first existing file wins. Null entries come from
        // unset ProgramFiles variables.
        foreach (string? c in candidates)
            if (c != null && File.Exists(c)) { reason = ""; return c; }

        reason = "Git Bash not found (it drives the Radiance pipe chain on "
               + "Windows). Install Git for Windows or use the Docker engine.";
        return null;
    }

    /// <summary>
    /// Returns null for an empty or missing root, so an unset variable never yields a relative
    /// path.
    /// </summary>
    private static string? CombineOrNull(string? root, params string[] parts)
        => string.IsNullOrEmpty(root) ? null : Path.Combine(root, Path.Combine(parts));
}
