using MetaFOAM;

namespace Radiance
{
    /// <summary>
    /// Fallback <see cref="IOcclusionTester"/> that reports every ray as unobstructed,
    /// so direct-sun shortwave contributions are not reduced by any shading.
    /// </summary>
    public sealed class NoOcclusion : IOcclusionTester
    {
        /// <summary>
        /// Both methods always return false, so any nonzero sun vector facing the surface counts
        /// fully as direct sun.
        /// </summary>
        public bool Occluded(Vec3 from, Vec3 to) => false;
        public bool HitsAlongRay(Vec3 origin, Vec3 direction) => false;
    }
}
