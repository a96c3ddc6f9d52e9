namespace MetaFOAM;

/// <summary>
/// Calendar helpers for a 365-day year of hourly steps.
/// </summary>
public class SolarGeometry
{
    private static readonly int[] DaysInMonth = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

    /// <summary>
    /// Splits an hour of the year (0–8759) into month (0–11), day of month (0–30) and hour of
    /// day (0–23), all zero-based.
    /// </summary>
    public void HourOfYear_To_MDH(int hourOfYear, ref int month, ref int day, ref int hour)
    {
        hour = hourOfYear % 24;
        int dayOfYear = hourOfYear / 24;
        month = 0;
        while (month < 11 && dayOfYear >= DaysInMonth[month])
        {
            dayOfYear -= DaysInMonth[month];
            month++;
        }

        day = dayOfYear;
    }
}
