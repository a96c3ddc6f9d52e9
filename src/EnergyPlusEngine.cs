using System;
using System.Diagnostics;
using System.IO;

using MetaFOAM;

namespace Radiance;

/// <summary>
/// Drives the EnergyPlus CLI: <c>energyplus -r -w &lt;epw&gt; -p &lt;project&gt; &lt;input&gt;</c>,
/// run inside the input's folder, and returns the path of the ESO output.
/// </summary>
public sealed class EnergyPlusEngine
{
    /// <summary>
    /// Defaults to a real process runner; tests can pass their own executor.
    /// </summary>
    private readonly ICommandExecutor _executor;

    public EnergyPlusEngine(ICommandExecutor? executor = null)
        => _executor = executor ?? new ProcessCommandExecutor();

    public string Name => "EnergyPlus (native)";

    /// <summary>
    /// Reports availability without throwing; the check's exception message becomes the reason.
    /// </summary>
    public bool IsAvailable(out string reason)
    {
        try
        {
            ToolPaths.CheckEnergyPlus();
            reason = "";
            return true;
        }
        catch (Exception ex) { reason = ex.Message; return false; }
    }

    /// <summary>
    /// Run EnergyPlus on <paramref name="inputFile"/> with <paramref name="epwPath"/>.
    /// Writes its output into the input's folder and returns the
    /// <c>&lt;project&gt;out.eso</c> path.
    /// </summary>
    public string RunNative(string caseDir, string inputFile, string epwPath,
                            string projectName = "QuadaLor", int timeoutMinutes = 30)
    {
        ToolPaths.CheckEnergyPlus();
        if (!File.Exists(inputFile))
            throw new FileNotFoundException($"EnergyPlus input not found: {inputFile}");
        if (!File.Exists(epwPath))
            throw new FileNotFoundException($"EPW not found: {epwPath}");

        // EnergyPlus writes its outputs into the working directory, so it runs in the input's own
        // folder. caseDir is not used here.
        var dir = Path.GetDirectoryName(Path.GetFullPath(inputFile))!;
        var start = new ProcessStartInfo(ToolPaths.EnergyPlusExe) { WorkingDirectory = dir };
        start.ArgumentList.Add("-r");
        start.ArgumentList.Add("-w"); start.ArgumentList.Add(Path.GetFullPath(epwPath));
        // The -p prefix names the output files: the default "QuadaLor" yields "QuadaLorout.eso".
        start.ArgumentList.Add("-p"); start.ArgumentList.Add(projectName);
        start.ArgumentList.Add(Path.GetFullPath(inputFile));

        CommandResult result = _executor.Execute(start, timeoutMinutes);
        // A nonzero exit fails with both streams, since EnergyPlus may report errors on either
        // one.
        if (result.ExitCode != 0)
            throw new InvalidOperationException(
                $"EnergyPlus failed (exit {result.ExitCode}).\n{result.StdErr}\n{result.StdOut}");

        string esoPath = Path.Combine(dir, projectName + "out.eso");
        // A zero exit is not trusted alone. The ESO must also exist where the prefix predicts.
        if (!File.Exists(esoPath))
            throw new FileNotFoundException($"EnergyPlus produced no ESO at {esoPath}.");
        return esoPath;
    }
}
