/*
 * Converts a two-hour EPW into a Radiance WEA file and checks its exact text, and checks that an
 * EPW without a LOCATION line is refused.
 */
namespace Radiance.Tests;

public class EpwWeaConverterTests
{
    [Fact]
    public void Convert_WritesHeaderAndMidHourRows()
    {
        string dir = TestFiles.NewDir();
        string epw = TestFiles.WriteEpw(dir, (10, 0, 50), (12.5, 400, 120));
        string wea = Path.Combine(dir, "site.wea");

        EpwWeaConverter.Convert(epw, wea);

        // Each hour is written at its middle: hours 1 and 2 become 0.500 and 1.500, followed by
        // the two irradiance values of each tuple.
        Assert.Equal(
            "place Test_City_Test_Land\nlatitude 42.5\nlongitude 71.25\ntime_zone 75\nsite_elevation 10\n" +
            "weather_data_file_units 1\n1 1 0.500 0 50\n1 1 1.500 400 120\n",
            File.ReadAllText(wea));
    }

    [Fact]
    public void Convert_WithoutLocationHeader_Throws()
    {
        string dir = TestFiles.NewDir();
        string epw = Path.Combine(dir, "bad.epw");
        File.WriteAllText(epw, "DESIGN CONDITIONS,0,,,,,,,,\n");

        Assert.Throws<InvalidDataException>(() => EpwWeaConverter.Convert(epw, Path.Combine(dir, "bad.wea")));
    }
}
