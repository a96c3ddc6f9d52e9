/*
 * Checks Utci.Calc against reference values, the input clamping in CalcCorrectBounds and the edges
 * of the stress bands.
 */
namespace Radiance.Tests;

public class UtciTests
{
    [Fact]
    public void Calc_GivesPublishedReferenceValues()
    {
        Assert.Equal(35.51, Utci.Calc(30, 90, 0.5, 30), 0.01);
        Assert.Equal(16.24, Utci.Calc(20, 50, 3, 20), 0.01);
    }

    [Fact]
    public void CalcCorrectBounds_ClampsEachInputBeforeCalc()
    {
        // MRT is bounded relative to the clamped air temperature.
        Assert.Equal(Utci.Calc(50, 5, 17, 120), Utci.CalcCorrectBounds(60, 2, 25, 200));
        // Traced bounds: first input −50 to 50, second 5 to 100, third 0.5 to 17, and MRT from 30
        // below to 70 above the clamped air temperature.
        Assert.Equal(Utci.Calc(-50, 100, 0.5, -80), Utci.CalcCorrectBounds(-60, 120, 0, -100));
    }

    [Fact]
    public void ThermalStressCategory_BandsAreClosedBelow()
    {
        // 26 is the lower edge of category 1, so 25.99 stays in category 0.
        Assert.Equal(0, Utci.ThermalStressCategory(25.99));
        Assert.Equal(1, Utci.ThermalStressCategory(26));
        Assert.Equal("slight heat stress", Utci.CategoryName(Utci.ThermalStressCategory(26)));
        Assert.Equal("no thermal stress", Utci.CategoryName(Utci.ThermalStressCategory(9)));
    }
}
