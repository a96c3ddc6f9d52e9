/*
 * Checks the DDS result path and the command list: two small ASCII matrices, rows as hours and
 * columns as probes, are read back and mapped onto probes with their SolarCal gain; a missing
 * result file reads as no rows; and the step builder's optional EPW conversion and bash quoting
 * are checked.
 */
namespace Radiance.Tests;

public class DdsTests
{
    /// <summary>
    /// A two-by-two, single-component ASCII header; the blank line ends the header before the data
    /// rows.
    /// </summary>
    private const string Header = "#?RADIANCE\nNROWS=2\nNCOLS=2\nNCOMP=1\nFORMAT=ascii\n\n";

    [Fact]
    public void ReadAndMap_PutsColumnOnProbeAndSolarGain()
    {
        string dir = TestFiles.NewDir();
        string total = Path.Combine(dir, "annual_total.ill");
        string direct = Path.Combine(dir, "annual_dir.ill");
        File.WriteAllText(total, Header + "500 300\n200 100\n");
        File.WriteAllText(direct, Header + "400 0\n0 0\n");
        var probes = new[] { new RadProbe(), new RadProbe() };

        // Elevation is given per row, 30° for the first hour and −5° for the second, so in the
        // second hour the sun is below the horizon and the projected area factor is zero.
        DdsResultMapper.Map(probes, DdsIllReader.Read(total), DdsIllReader.Read(direct), new[] { 30.0, -5.0 });

        // Column 0 goes to probe 0 and column 1 to probe 1, each row being one hour.
        TestFiles.AssertSeries(new[] { 500.0, 200 }, probes[0].TotalRad);
        TestFiles.AssertSeries(new[] { 300.0, 100 }, probes[1].TotalRad);
        TestFiles.AssertSeries(new[] { 400.0, 0 }, probes[0].DirRad);
        // SolarCal by hand, β = 30°: f_p = 0.308·cos(29.4°) = 0.26833;
        // ΔMRT = 0.7/0.95 · (0.5·100 + 0.26833·400) / 6.012 = 19.283.
        Assert.Equal(19.283, probes[0].SolarGain_dMRT[0], 0.001);
        // Sun down: only the diffuse half counts, 0.7/0.95 · 0.5·200 / 6.012.
        Assert.Equal(12.256, probes[0].SolarGain_dMRT[1], 0.001);
    }

    [Fact]
    public void Read_MissingFile_GivesNoRows()
    {
        Assert.Empty(DdsIllReader.Read(Path.Combine(TestFiles.NewDir(), "none.ill")));
    }

    [Fact]
    public void Build_ConvertsEpwOnlyWhenAskedAndQuotesForBash()
    {
        var withEpw = RadianceDdsSteps.Build("it's.epw", "site", 2, 1, "r.cal", "h.cal", convertEpw: true);
        var withoutEpw = RadianceDdsSteps.Build("it's.epw", "site", 2, 1, "r.cal", "h.cal", convertEpw: false);

        // Bash cannot escape inside single quotes, so the quote is closed, escaped and reopened:
        // it's becomes 'it'\''s.epw'.
        Assert.Contains(@"epw2wea 'it'\''s.epw' 'Rad/output/site.wea'", withEpw);
        Assert.DoesNotContain(withoutEpw, c => c.Contains("epw2wea"));
        // Turning the conversion off removes exactly one command, the epw2wea one, and leaves the
        // rest.
        Assert.Equal(withEpw.Count - 1, withoutEpw.Count);
    }
}
