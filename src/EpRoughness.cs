namespace Radiance;

/// <summary>Outside roughness of an EnergyPlus material, written by name.</summary>
public enum EpRoughness
{
    Rough,
    MediumRough,
    MediumSmooth
}
