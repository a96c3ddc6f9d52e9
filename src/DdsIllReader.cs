/*
 * Reads a whitespace-separated text matrix of illuminance values into a jagged float array, with
 * one inner array per data line. Read scans the header once to find the NCOLS width and the line
 * after FORMAT. It then reads the file a second time, skips those header lines, and passes each
 * remaining line to ParseRow in parallel while keeping the file order. ParseRow splits on spaces
 * and tabs: with a positive width it fills a fixed-size row, and otherwise it counts tokens first
 * and sizes the row to fit.
 */
using System.Globalization;

namespace Radiance;

public static class DdsIllReader
{
    /// <summary>
    /// Parses a DDS "sparse" ill file (val NROWS NCOLS FORMAT=ascii) line by line.
    /// Rows are parsed in parallel.
    /// </summary>
    public static float[][] Read(string illFileName)
    {
        // A missing file gives an empty outer array, so callers see zero rows instead of an
        // exception.
        if (!File.Exists(illFileName))
        {
            return Array.Empty<float[]>();
        }

        // The header ends with the FORMAT line followed by one more line; NCOLS= gives the row width.
        int dataStart = 0;
        int nCols = -1;
        foreach (string line in File.ReadLines(illFileName))
        {
            if (line.StartsWith("NCOLS="))
            {
                // A failed parse makes TryParse set nCols to 0, which ParseRow treats as an
                // unknown width.
                int.TryParse(line.AsSpan(6), NumberStyles.Integer, CultureInfo.InvariantCulture, out nCols);
            }

            // If no line contains FORMAT, dataStart ends equal to the line count and no rows are
            // returned.
            if (line.Contains("FORMAT"))
            {
                dataStart += 2; // FORMAT line + column-titles line
                break;
            }

            dataStart++;
        }

        string[] lines = File.ReadLines(illFileName).Skip(dataStart).ToArray();
        // AsOrdered keeps row i of the result matched to the i-th data line, although rows are
        // parsed on several threads.
        return lines.AsParallel().AsOrdered()
            .Select(line => ParseRow(line.Trim().AsSpan(), nCols))
            .ToArray();
    }

    private static float[] ParseRow(ReadOnlySpan<char> span, int nCols)
    {
        if (span.IsEmpty)
        {
            return Array.Empty<float>();
        }

        if (nCols <= 0)
        {
            // No hint available — count tokens first
            int count = 0;
            int start = 0;
            for (int i = 0; i < span.Length; i++)
            {
                if (span[i] != ' ' && span[i] != '\t')
                    continue;
                // The check i > start skips the empty tokens that consecutive separators would
                // otherwise produce.
                if (i > start) count++;
                start = i + 1;
            }
            // The last token has no trailing separator, so it is counted here.
            if (start < span.Length) count++;
            if (count == 0) return Array.Empty<float>();

            var result = new float[count];
            int idx = 0;
            start = 0;
            for (int i = 0; i < span.Length; i++)
            {
                if (span[i] != ' ' && span[i] != '\t')
                    continue;
                if (i > start)
                    result[idx++] = float.Parse(span[start..i], CultureInfo.InvariantCulture);
                start = i + 1;
            }
            if (start < span.Length)
                result[idx] = float.Parse(span[start..], CultureInfo.InvariantCulture);
            return result;
        }
        else
        {
            // nCols known — fixed-size output, no resizing needed
            var result = new float[nCols];
            int idx = 0;
            int start = 0;
            for (int i = 0; i < span.Length; i++)
            {
                if (span[i] != ' ' && span[i] != '\t')
                    continue;
                // Tokens past nCols are dropped, and missing tokens leave zeros: with nCols 3, the
                // line "1 2" gives [1, 2, 0].
                if (i > start && idx < nCols)
                    result[idx++] = float.Parse(span[start..i], CultureInfo.InvariantCulture);
                start = i + 1;
            }
            if (start < span.Length && idx < nCols)
                result[idx] = float.Parse(span[start..], CultureInfo.InvariantCulture);
            return result;
        }
    }
}
