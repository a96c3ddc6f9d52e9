using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Radiance
{
    /// <summary>
    /// Converts a latitude/longitude weather text file to a Radiance weather text file
    /// (the <c>.wea</c> format). Supports the EnergyPlus EPW
    /// and the ASHRAE IWEC variant, both of which use the same 8-line header followed
    /// by hourly rows.
    ///
    /// Reference: <a href="https://www.radiance-online.org/learning/documentation/online-manpages-bsd-format/wea">Radiance WEA format</a>.
    /// </summary>
    public static class EpwWeaConverter
    {
        /// <summary>
        /// Reads an EPW (or IWEC) file and writes a Radiance .wea file.
        /// </summary>
        /// <param name="epwPath"> Path to the input .epw or .iwec file.</param>
        /// <param name="weaPath">Path where the Radiance .wea file will be written.</param>
        public static void Convert(string epwPath, string weaPath)
        {
            // The whole output is built in memory and written at the end. If parsing throws, no
            // .wea file is created or overwritten.
            using var reader = new StreamReader(epwPath);

            // --- Line 1: LOCATION,CityName,StateProvince,Country,Source,WMO#,LAT,LON,TimeZone,Elevation
            string locationLine = reader.ReadLine() ?? throw new InvalidDataException("EPW is empty: " + epwPath);
            string[] loc = locationLine.Split(',');
            // Fields up to index 9 are read below, so at least ten fields are required.
            if (loc.Length < 10 || !loc[0].Trim().Equals("LOCATION", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("EPW LOCATION header not found: " + epwPath);
            }

            // Spaces become underscores so the place and country form a single word on the place
            // line.
            string place     = loc[1].Trim().Replace(' ', '_');
            string country   = loc[3].Trim().Replace(' ', '_');
            // Invariant culture keeps "." as the decimal separator whatever the machine locale is.
            // A non-numeric field throws FormatException.
            double latitude  = double.Parse(loc[6], CultureInfo.InvariantCulture);
            double longitude = double.Parse(loc[7], CultureInfo.InvariantCulture);
            double timeZone  = double.Parse(loc[8], CultureInfo.InvariantCulture);
            double elevation = double.Parse(loc[9], CultureInfo.InvariantCulture);

            // --- Lines 2-8: DESIGN CONDITIONS, TYPICAL/EXTREME PERIODS, GROUND TEMPS,
            // HOLIDAY/DAYLIGHT SAVINGS, COMMENTS 1, COMMENTS 2, DATA PERIODS — skip.
            for (int i = 0; i < 7; i++)
            {
                // Header lines are skipped without checking their content. On a shorter file the
                // reads return null and no hourly rows follow.
                reader.ReadLine();
            }

            // --- Build the Radiance .wea header.
            var inv = CultureInfo.InvariantCulture;
            var sb = new StringBuilder();
            sb.Append($"place {place}_{country}\n");
            sb.Append($"latitude {latitude.ToString(inv)}\n");
            // The sign is flipped for the .wea convention. For example, longitude -71.03 is
            // written as 71.03.
            sb.Append($"longitude {(-longitude).ToString(inv)}\n");
            // Hours from GMT become the standard meridian in degrees with the sign flipped. For
            // example, time zone -5 is written as 75.
            sb.Append($"time_zone {(-15.0 * timeZone).ToString(inv)}\n");
            sb.Append($"site_elevation {elevation.ToString(inv)}\n");
            sb.Append("weather_data_file_units 1\n");

            // --- Hourly data starts on line 9.
            // EPW timestamps end at the hour (i.e. "10:00" is the hour 09:00–10:00),
            // so each row is written at the middle of its hour.
            string dataLine;
            while ((dataLine = reader.ReadLine()) != null)
            {
                // Blank lines, such as a trailing newline, are skipped.
                if (string.IsNullOrWhiteSpace(dataLine))
                {
                    continue;
                }

                string[] v = dataLine.Split(',');

                // EPW row: Year(1),Month(2),Day(3),Hour(4),Min(5),DataSource(6),
                //          Dry Bulb(7),Dew Point(8),RH(9),Pressure(10),ExtHoriz(11),
                //          ExtDirect(12),HorizIR(13),GHI(14),DNI(15),DHI(16), ...
                if (v.Length < 16)
                {
                    // Short rows are dropped silently, because index 15 must exist.
                    continue;
                }

                // Indices are zero-based, so v[1] is field 2 (Month) and v[14] and v[15] are
                // fields 15 (DNI) and 16 (DHI).
                int month = int.Parse(v[1], inv);
                int day   = int.Parse(v[2], inv);
                int hour  = int.Parse(v[3], inv);

                // For example, hour 10 is written as 9.500. The radiation values are copied as
                // trimmed text and are not parsed or checked.
                sb.Append(inv, $"{month} {day} {hour - 0.5:0.000} {v[14].Trim()} {v[15].Trim()}\n");
            }

            File.WriteAllText(weaPath, sb.ToString());
        }
    }
}
