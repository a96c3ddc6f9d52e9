/*
 * Runs Radiance DDS and EnergyPlus commands in a Docker image through an injectable command
 * executor. Each run stages inputs under the case directory, such as a copied weather file, sky
 * glow files and a cal file, and builds a list of shell commands. RunInContainer joins those
 * commands under bash in a container that is removed afterwards and mounts the case directory at
 * /case as its working directory. A nonzero exit code throws with both output streams, and success
 * returns them concatenated. IsAvailable and IsImageAvailable let callers check for the CLI and
 * the local image before running.
 */
using System.Diagnostics;
using MetaFOAM;

namespace Radiance;

/// <summary>
/// Runs DDS radiation and EnergyPlus through a Docker Radiance image.
/// </summary>
public sealed class RadiationDockerEngine
{
    private const string ContainerMount = "/case";

    /// <summary>
    /// Written verbatim to Rad/output/reinsrc.cal by RunDdsDocker; MF and Rbin are not defined in
    /// this text and must come from the commands that load it.
    /// </summary>
    internal const string ReinhartSourceCal =
        "{ Compute Reinhart sky directions from bin number }\r\n" +
        "DEGREE : PI/180;\r\n" +
        "x1 = .5; x2 = .5;\r\n" +
        "alpha : 90/(MF*7 + .5);\r\n" +
        "tnaz(r) : select(r, 30, 30, 24, 24, 18, 12, 6);\r\n" +
        "rnaz(r) : if(r-(7*MF-.5), 1, MF*tnaz(floor((r+.5)/MF) + 1));\r\n" +
        "raccum(r) : if(r-.5, rnaz(r-1) + raccum(r-1), 0);\r\n" +
        "RowMax : 7*MF + 1;\r\n" +
        "Rmax : raccum(RowMax);\r\n" +
        "Rfindrow(r, rem) : if(rem-rnaz(r)-.5, Rfindrow(r+1, rem-rnaz(r)), r);\r\n" +
        "Rrow = if(Rbin-(Rmax-.5), RowMax-1, Rfindrow(0, Rbin));\r\n" +
        "Rcol = Rbin - raccum(Rrow) - 1;\r\n" +
        "Razi_width = 2*PI / rnaz(Rrow);\r\n" +
        "RAH : alpha*DEGREE;\r\n" +
        "Razi = if(Rbin-.5, (Rcol + x2 - .5)*Razi_width, 2*PI*x2);\r\n" +
        "Ralt = if(Rbin-.5, (Rrow + x1)*RAH, asin(-x1));\r\n" +
        "Romega = if(.5-Rbin, 2*PI, if(Rmax-.5-Rbin,\r\n" +
        "    Razi_width*(sin(RAH*(Rrow+1)) - sin(RAH*Rrow)),\r\n" +
        "    2*PI*(1 - cos(RAH/2)) ) );\r\n" +
        "cos_ralt = cos(Ralt);\r\n" +
        "Dx = sin(Razi)*cos_ralt;\r\n" +
        "Dy = cos(Razi)*cos_ralt;\r\n" +
        "Dz = sin(Ralt);\r\n";

    private readonly ICommandExecutor _executor;
    private readonly RadEpInstallProfile _profile;

    public RadiationDockerEngine(RadEpInstallProfile? profile = null, ICommandExecutor? executor = null)
    {
        _profile = profile ?? RadEpInstallProfile.Default;
        // Without an injected executor, a ProcessCommandExecutor is used; injecting one lets the
        // Docker calls be replaced.
        _executor = executor ?? new ProcessCommandExecutor();
    }

    public string Name => "Radiance + EnergyPlus (Docker)";

    /// <summary>True when Docker CLI is present.</summary>
    public bool IsAvailable(out string reason)
    {
        if (string.IsNullOrEmpty(DockerEngine.GetDockerPath()))
        {
            reason = "Docker not found. Please install Docker Desktop.";
            return false;
        }

        reason = string.Empty;
        return true;
    }

    /// <summary>True when the configured Radiance/EnergyPlus image exists locally.</summary>
    public bool IsImageAvailable(out string reason)
    {
        string? docker = DockerEngine.GetDockerPath();
        if (string.IsNullOrEmpty(docker))
        {
            reason = "Docker not found. Please install Docker Desktop.";
            return false;
        }

        var psi = new ProcessStartInfo(docker);
        psi.ArgumentList.Add("image");
        psi.ArgumentList.Add("inspect");
        psi.ArgumentList.Add(_profile.DockerImageName);
        ConfigureDockerPath(psi);

        // docker image inspect exits nonzero when the image is not present locally; the check is
        // limited to one minute.
        if (_executor.Execute(psi, timeoutInMinutes: 1).ExitCode != 0)
        {
            reason = "Docker image '" + _profile.DockerImageName + "' is not available locally. " +
                     "Fetch it once with: docker pull " + _profile.DockerImageName;
            return false;
        }

        reason = string.Empty;
        return true;
    }

    /// <summary>
    /// Runs the DDS pipeline inside one Radiance container.
    /// </summary>
    public string RunDdsDocker(string caseDir, string epwPath, int sensorCount, int procCount = 0, int timeoutMinutes = 30)
    {
        if (!File.Exists(epwPath))
        {
            throw new FileNotFoundException("EPW not found: " + epwPath);
        }

        string radDir = Path.Combine(caseDir, "Rad");
        string radOut = Path.Combine(radDir, "output");
        Directory.CreateDirectory(radOut);

        RadianceAssets.WriteSkyGlow(Path.Combine(radDir, "skyglowr1.rad"), "r1");
        RadianceAssets.WriteSkyGlow(Path.Combine(radDir, "skyglowr4.rad"), "r4");
        // Written before the steps run; the steps refer to it by a relative path that resolves
        // against the /case working directory.
        File.WriteAllText(Path.Combine(radOut, "reinsrc.cal"), ReinhartSourceCal);

        // Overwrites any earlier copy; the container sees it at /case/weather.epw.
        File.Copy(epwPath, Path.Combine(caseDir, "weather.epw"), true);

        if (procCount <= 0)
        {
            // Leaves one core free, but never uses fewer than 1: a single-core machine gets
            // procCount 1.
            procCount = Math.Max(1, Environment.ProcessorCount - 1);
        }

        IReadOnlyList<string> steps = RadianceDdsSteps.Build(
            "weather.epw",
            "weather",
            sensorCount,
            procCount,
            "Rad/output/reinsrc.cal",
            _profile.DockerRadianceLib + "/reinhart.cal",
            convertEpw: true);

        return RunInContainer(caseDir, steps, timeoutMinutes);
    }

    /// <summary>Runs EnergyPlus in the same image.</summary>
    public string RunEnergyPlusDocker(
        string caseDir,
        string inputRelative,
        string epwPath,
        string project = "EddySim",
        int timeoutMinutes = 30)
    {
        if (!File.Exists(epwPath))
        {
            throw new FileNotFoundException("EPW not found: " + epwPath);
        }

        File.Copy(epwPath, Path.Combine(caseDir, "weather.epw"), true);

        string[] cmds = new[]
        {
            "cd Ep && energyplus -r -w " + ContainerMount + "/weather.epw -p " + ShellQuote(project) + " " + ShellQuote(inputRelative)
        };

        return RunInContainer(caseDir, cmds, timeoutMinutes);
    }

    private static string ShellQuote(string? value)
    {
        // Wraps the value in single quotes and turns each embedded quote into '\'': O'Neil becomes
        // 'O'\''Neil', and null becomes ''.
        return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
    }

    private string RunInContainer(string caseDir, IReadOnlyList<string> commands, int timeoutMinutes)
    {
        string docker = DockerEngine.GetDockerPath()
            ?? throw new InvalidOperationException("Docker not found. Please install Docker Desktop.");
        // && stops at the first failing command, and pipefail makes a failure inside any piped
        // stage fail the whole chain.
        string combined = "set -o pipefail && " + string.Join(" && ", commands);

        var psi = new ProcessStartInfo
        {
            FileName = docker,
            WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
        };
        psi.ArgumentList.Add("run");
        psi.ArgumentList.Add("--rm");
        psi.ArgumentList.Add("--platform");
        psi.ArgumentList.Add(_profile.DockerPlatform);
        psi.ArgumentList.Add("--entrypoint");
        psi.ArgumentList.Add("/bin/bash");
        psi.ArgumentList.Add("-v");
        // Docker reads a bind source that is not an absolute path as a volume name, so the case
        // path is made absolute.
        psi.ArgumentList.Add(Path.GetFullPath(caseDir) + ":" + ContainerMount);
        psi.ArgumentList.Add("-w");
        psi.ArgumentList.Add(ContainerMount);
        psi.ArgumentList.Add(_profile.DockerImageName);
        psi.ArgumentList.Add("-c");
        psi.ArgumentList.Add(combined);
        ConfigureDockerPath(psi);

        CommandResult executionResult = _executor.Execute(psi, timeoutMinutes);

        if (executionResult.ExitCode != 0)
        {
            throw new InvalidOperationException(
                "Docker radiation run failed (exit " + executionResult.ExitCode + ").\n" +
                executionResult.StdErr + "\n" + executionResult.StdOut);
        }

        // On success, standard error is appended after standard output, not interleaved with it.
        return executionResult.StdOut + executionResult.StdErr;
    }

    private static void ConfigureDockerPath(ProcessStartInfo psi)
    {
        // On macOS the process PATH may not include the Docker Desktop CLI directory.
        // Prepend the standard Docker Desktop and Homebrew locations.
        if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
            System.Runtime.InteropServices.OSPlatform.OSX))
        {
            // Only macOS needs the extra search paths; on other platforms the inherited PATH is
            // used unchanged.
            return;
        }

        // Falls back to /usr/bin:/bin when PATH is unset.
        string currentPath = Environment.GetEnvironmentVariable("PATH") ?? "/usr/bin:/bin";

        string[] candidateDirs =
        {
            "/usr/local/bin",
            "/opt/homebrew/bin",
            "/Applications/Docker.app/Contents/Resources/bin",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".docker/bin")
        };

        string extraPath = string.Join(":", candidateDirs);

        // Prepending searches these directories first; the change applies only to the child
        // process environment.
        psi.Environment["PATH"] = extraPath + ":" + currentPath;
    }
}
