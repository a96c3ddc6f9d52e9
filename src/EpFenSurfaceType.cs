namespace Radiance;

/// <summary>Kind of fenestration surface, written by name.</summary>
public enum EpFenSurfaceType
{
    Window,
    Door,
    GlassDoor
}
