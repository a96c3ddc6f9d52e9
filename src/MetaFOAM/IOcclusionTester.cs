namespace MetaFOAM;

/// <summary>
/// Ray tests against the scene geometry; implementations must allow concurrent calls.
/// </summary>
public interface IOcclusionTester
{
    /// <summary>True when something blocks the segment between the two points.</summary>
    bool Occluded(Vec3 from, Vec3 to);

    /// <summary>True when a ray from the origin along the direction hits the scene.</summary>
    bool HitsAlongRay(Vec3 origin, Vec3 direction);
}
