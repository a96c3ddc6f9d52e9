namespace MetaFOAM;

/// <summary>
/// Direction towards the sun for one sun position. All three components zero means no sun
/// (night), which is also the default value.
/// </summary>
public readonly struct SunVector
{
    public double X { get; init; }
    public double Y { get; init; }
    public double Z { get; init; }

    public bool IsZero => X == 0 && Y == 0 && Z == 0;
}
