using System;
using System.Collections.Generic;
using System.Linq;

namespace Radiance
{
    /// <summary>
    /// Maps EnergyPlus ESO output onto Radiance polygons. For each polygon whose
    /// <c>SurfaceName</c> matches a record's <c>Zone</c>, sets <c>SurfaceTemperature</c>
    /// from the hourly series.
    /// </summary>
    public static class EsoResultMapper
    {
        /// <summary>
        /// Tags are compared case-insensitively.
        /// </summary>
        public const string SurfaceTempTag = "Surface Outside Face Temperature";

        /// <summary>
        /// Mutates polygons in place. Returns the count of polygons that received a result.
        /// </summary>
        public static int Map(IReadOnlyList<RadPolygon> polys, IReadOnlyList<EsoResult> esoResults, string tag = SurfaceTempTag)
        {
            // Null inputs return 0 without throwing.
            if (polys == null || esoResults == null)
            {
                return 0;
            }

            // Lookup by surface name, restricted to the requested kind.
            var filtered = esoResults
                .Where(r => r != null && !string.IsNullOrEmpty(r.Zone) && r.Values.Count > 0)
                .Where(r => tag == null || string.Equals(r.Tag, tag, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // If no record carries the requested tag, every usable record is used whatever its
            // tag. A polygon can then receive a different quantity.
            var lut = (filtered.Count > 0 ? filtered : esoResults.Where(r => r != null && !string.IsNullOrEmpty(r.Zone) && r.Values.Count > 0).ToList())
                .ToLookup(r => r.Zone, StringComparer.OrdinalIgnoreCase);

            int hits = 0;
            foreach (var p in polys)
            {
                // Only named polygons that EnergyPlus modelled (Simulated) are considered.
                if (p == null || p.SimulationType != SimulationType.Simulated || string.IsNullOrEmpty(p.SurfaceName))
                {
                    continue;
                }

                // The match on zone and surface name ignores case. With duplicate names, the first
                // record in input order wins. A name that is not found gives an empty group, not
                // an exception.
                var match = lut[p.SurfaceName].FirstOrDefault();
                if (match != null)
                {
                    // Any earlier surface temperature on the polygon is replaced.
                    p.SurfaceTemperature = match.ToFloatArray();
                    hits++;
                }
            }

            return hits;
        }
    }
}
