using System.Globalization;

namespace Radiance;

/// <summary>
/// One hourly variable of an EnergyPlus ESO file: its key (the surface name), the variable name
/// and its values in file order.
/// </summary>
public class EsoResult
{
    /// <summary>The ESO key, e.g. S_0.</summary>
    public string Zone { get; set; }

    /// <summary>The variable name without its unit, e.g. "Surface Outside Face Temperature".</summary>
    public string Tag { get; set; }

    public List<double> Values { get; set; } = new();

    public float[] ToFloatArray() => Values.Select(v => (float)v).ToArray();

    /// <summary>
    /// Reads every variable of the data dictionary (<c>id,1,key,name [unit] !freq</c>) and then
    /// appends each data line <c>id,value</c> to its variable. Ids 1–6 are the ESO time stamps
    /// and are skipped.
    /// </summary>
    public static List<EsoResult> Read(string esoPath)
    {
        var byId = new Dictionary<int, EsoResult>();
        var results = new List<EsoResult>();
        bool inDictionary = true;
        foreach (string line in File.ReadLines(esoPath))
        {
            if (line.StartsWith("End of Data Dictionary"))
            {
                inDictionary = false;
                continue;
            }

            if (line.StartsWith("End of Data"))
                break;

            string[] parts = line.Split(',');
            if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int id) || id <= 6)
                continue;

            if (inDictionary)
            {
                if (parts.Length < 4)
                    continue;
                string name = parts[3];
                int unit = name.IndexOf('[');
                var result = new EsoResult
                {
                    Zone = parts[2].Trim(),
                    Tag = (unit >= 0 ? name[..unit] : name.Split('!')[0]).Trim()
                };
                byId[id] = result;
                results.Add(result);
            }
            else if (parts.Length > 1 && byId.TryGetValue(id, out EsoResult? record))
            {
                record.Values.Add(double.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }

        return results;
    }
}
