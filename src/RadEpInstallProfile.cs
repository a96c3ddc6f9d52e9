namespace Radiance;

/// <summary>
/// Profile describing the container layout of a Radiance + EnergyPlus
/// toolchain that the engine should drive. The default profile targets a
/// radiance-energyplus image with Radiance rad6R0P2 and EnergyPlus 9.4.0.
/// Container mount points come from here rather than being baked into the
/// engine code.
/// </summary>
public sealed class RadEpInstallProfile
{
    /// <summary>
    /// Identifies the profile; the default combines the Radiance and EnergyPlus versions.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>Container image reference for the Radiance + EnergyPlus stack.</summary>
    public required string DockerImageName { get; init; }

    /// <summary>Platform for the Docker container; defaults to linux/amd64.</summary>
    public string DockerPlatform { get; init; } = "linux/amd64";

    /// <summary>Container mount point for Radiance tools.</summary>
    public string DockerRadianceBin { get; init; } = "/opt/radiance/bin";

    /// <summary>Container mount point for Radiance library (RAYPATH).</summary>
    public string DockerRadianceLib { get; init; } = "/opt/radiance/lib";

    /// <summary>Container mount point for EnergyPlus binaries.</summary>
    public string DockerEnergyPlusDir { get; init; } = "/usr/local/EnergyPlus-9-4-0";

    /// <summary>Default profile that mirrors the radiance-energyplus Docker image.</summary>
    public static RadEpInstallProfile Default { get; } = new()
    {
        Name = "Radiance-rad6R0P2_EnergyPlus-9.4.0",
        DockerImageName = "sampleuser/radiance-energyplus:rad6R0P2-ep940",
    };
}
