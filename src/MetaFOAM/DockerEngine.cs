using System.Runtime.InteropServices;

namespace MetaFOAM;

/// <summary>
/// Locates the Docker command-line client.
/// </summary>
public static class DockerEngine
{
    /// <summary>The first docker executable on PATH, or null when there is none.</summary>
    public static string? GetDockerPath()
    {
        string name = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "docker.exe" : "docker";
        string path = Environment.GetEnvironmentVariable("PATH") ?? "";
        foreach (string dir in path.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
        {
            string candidate = Path.Combine(dir, name);
            if (File.Exists(candidate))
                return candidate;
        }

        return null;
    }
}
