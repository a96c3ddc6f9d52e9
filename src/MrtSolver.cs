using System.Collections.Generic;
using System.Threading.Tasks;
using MetaFOAM;

namespace Radiance
{
    /// <summary>
    /// Computes MRT per probe across all 8760 hours:
    ///   - For each sun direction, test visibility and incidence per probe.
    ///   - Map each hour to its sun direction; weight by incidence; sum.
    /// </summary>
    public static class MrtSolver
    {
        private const int HoursPerYear = 8760;

        /// <summary>
        /// Direct-shortwave per probe per hour. For each sun direction, cast a single ray
        /// to the sun; if not occluded, weight by N·L × DNI. Also adds DHI × sky VF for
        /// the diffuse part. Mutates probes in place.
        /// </summary>
        public static void ComputeDirectShortwave(
            IReadOnlyList<RadProbe> probes,
            SunVector[] sunPositions,
            IReadOnlyList<double> solarElevation,
            IReadOnlyList<double> directNormalRad,
            IReadOnlyList<double> diffuseHorizontalRad,
            IOcclusionTester sunVisibility)
        {
            SolarGeometry geo = new SolarGeometry();

            // Suns are indexed by month and hour only (m * 24 + h), so all days in a month share
            // one sun direction. For example, m = 2 and h = 13 gives index 61. sunPositions must
            // cover every index produced here.
            int[] hourToSunIdx = new int[HoursPerYear];
            int m = 0, d = 0, h = 0;
            for (int i = 0; i < HoursPerYear; i++)
            {
                geo.HourOfYear_To_MDH(i, ref m, ref d, ref h);
                hourToSunIdx[i] = m * 24 + h;
            }

            // Each iteration writes only its own probe, so no locking is needed. sunVisibility
            // must tolerate concurrent calls.
            Parallel.For(0, probes.Count, i =>
            {
                RadProbe probe = probes[i];
                probe.TotalRad = new float[HoursPerYear];
                probe.DirRad = new float[HoursPerYear];

                // One ray is cast per probe per sun direction, not per hour. Entries left at 0
                // mean no direct sun.
                double[] cosFactor = new double[sunPositions.Length];
                for (int s = 0; s < sunPositions.Length; s++)
                {
                    SunVector sp = sunPositions[s];
                    // A zero sun vector adds no direct contribution.
                    if (sp.IsZero) continue;
                    Vec3 sunDir = new Vec3(sp.X, sp.Y, sp.Z);
                    if (sunVisibility.HitsAlongRay(probe.Point, sunDir)) continue;
                    double dot = Vec3.Dot(probe.Normal, sunDir);
                    // A sun behind the surface is clamped to 0 rather than subtracting.
                    cosFactor[s] = dot < 0 ? 0 : dot;
                }

                double skyVF = 0;
                // A null dictionary or a missing "Sky" entry leaves skyVF at 0, so no diffuse part
                // is added.
                if (probe.VFtoMaterial != null) probe.VFtoMaterial.TryGetValue("Sky", out skyVF);

                // directNormalRad and diffuseHorizontalRad need at least 8760 entries.
                for (int hr = 0; hr < HoursPerYear; hr++)
                {
                    double c = cosFactor[hourToSunIdx[hr]];
                    // For example, DNI 800 with cosine 0.5 gives 400.
                    float dir = (float)(directNormalRad[hr] * c);
                    // For example, DHI 100 with sky view factor 0.4 gives 40.
                    float dif = (float)(diffuseHorizontalRad[hr] * skyVF);

                    probe.TotalRad[hr] = dir + dif;
                    probe.DirRad[hr] = dir;
                }
            });

            // This starts only after the first loop has finished, because it reads each probe's
            // TotalRad and DirRad.
            Parallel.For(0, probes.Count, i =>
            {
                probes[i].SolarGain_dMRT = SolarGain.ComputeStanding(solarElevation, probes[i].TotalRad, probes[i].DirRad);
            });
        }

        /// <summary>
        /// Long-wave MRT per probe per hour as a view-factor weighted sum of polygon
        /// surface temperatures. Polygons with a <see cref="RadPolygon.SurfaceTemperature"/>
        /// use it; sky polygons use the sky temperature; temperature-input polygons use
        /// their override; all others use the ambient temperature.
        /// </summary>
        public static void ComputeLongWaveMrt(
            IReadOnlyList<RadProbe> probes,
            IReadOnlyList<RadPolygon> polys,
            double[] skyTemperature,
            double[] ambientTemperature)
        {
            Parallel.For(0, probes.Count, x =>
            {
                RadProbe probe = probes[x];
                // The array is replaced on every call, so repeated calls do not accumulate.
                probe.LongWave_MRT = new float[HoursPerYear];

                // VFtoPolys[i] refers to polys[i], so polys needs at least as many entries.
                for (int i = 0; i < probe.VFtoPolys.Length; i++)
                {
                    float f = (float)probe.VFtoPolys[i];
                    // Zero or negative view factors are skipped.
                    if (f <= 0) continue;

                    RadPolygon poly = polys[i];
                    // A mapped surface temperature takes precedence over the sky, override and
                    // ambient values.
                    if (poly.SurfaceTemperature != null)
                    {
                        AddWeighted(probe.LongWave_MRT, poly.SurfaceTemperature, f);
                        continue;
                    }

                    if (poly.Type == RadiationSurfaceType.Sky)
                    {
                        // The result is a plain weighted sum. It equals a mean temperature only
                        // when the view factors add up to 1.
                        AddWeighted(probe.LongWave_MRT, skyTemperature, f);
                    }
                    else if (poly.SimulationType == SimulationType.TemperatureInput && poly.TemperatureOverride != null)
                    {
                        AddWeighted(probe.LongWave_MRT, poly.TemperatureOverride, f);
                    }
                    else
                    {
                        // This also covers temperature-input polygons that have no override.
                        AddWeighted(probe.LongWave_MRT, ambientTemperature, f);
                    }
                }
            });
        }

        /// <summary>
        /// Final MRT = long-wave MRT + solar gain. Result lands in
        /// <see cref="RadProbe.Mrt"/> per probe.
        /// </summary>
        public static void ComputeMrtTotal(IReadOnlyList<RadProbe> probes)
        {
            Parallel.For(0, probes.Count, i =>
            {
                RadProbe probe = probes[i];
                float[] mrt = new float[HoursPerYear];
                float[] lw = probe.LongWave_MRT;
                float[] sg = probe.SolarGain_dMRT;
                for (int h = 0; h < HoursPerYear; h++)
                {
                    // A part that has not been computed counts as 0, so the total can be long-wave
                    // only or solar only.
                    float v = (lw != null ? lw[h] : 0f);
                    if (sg != null) v += sg[h];
                    mrt[h] = v;
                }
                probe.Mrt = mrt;
            });
        }

        /// <summary>
        /// temps must have at least mrt.Length (8760) entries. For example, 20 °C at view factor
        /// 0.25 adds 5.
        /// </summary>
        private static void AddWeighted(float[] mrt, float[] temps, float vf)
        {
            for (int i = 0; i < mrt.Length; i++) mrt[i] += temps[i] * vf;
        }

        private static void AddWeighted(float[] mrt, double[] temps, float vf)
        {
            for (int i = 0; i < mrt.Length; i++) mrt[i] += (float)(temps[i] * vf);
        }
    }
}
