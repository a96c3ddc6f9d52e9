/*
 * Computes the Universal Thermal Climate Index from air temperature, humidity, wind speed and mean
 * radiant temperature, then maps the result to an eleven-step stress scale and its label. Calc
 * turns relative humidity into water vapour pressure and hands it to CalcWithPa, which evaluates
 * the polynomial; CalcCorrectBounds clamps the inputs first and then goes through Calc.
 * ThermalStressCategory and CategoryName work on the finished UTCI value and share its category
 * numbering from -5 to 5. The class is static and keeps no state, so the methods can be called in
 * any order.
 */
using System;

namespace Radiance;

/// <summary>
/// UTCI — Universal Thermal Climate Index, evaluated with the sixth-order
/// regression polynomial. VapourPressure supplies the water vapour pressure
/// the polynomial expects. CalcCorrectBounds clamps inputs to the
/// polynomial's valid domain before evaluating it.
/// </summary>
public static class Utci
{
    /// <summary>UTCI from air temperature (°C), relative humidity (%), wind speed (m/s) and MRT (°C).</summary>
    public static double Calc(double airTempC, double relHumidityPct,
                              double windSpeed, double meanRadiantTempC)
    {
        // Relative humidity is given in percent here, so 50 means 50 %, not 0.5; the polynomial
        // takes the pressure in kPa instead of humidity.
        double pa = VapourPressure(airTempC, relHumidityPct);
        // No clamping happens on this path, so values outside the polynomial's range are evaluated
        // as given; callers wanting the valid domain use CalcCorrectBounds.
        return CalcWithPa(airTempC, pa, windSpeed, meanRadiantTempC);
    }

    /// <summary>UTCI with each input clamped into the polynomial's valid range first.</summary>
    public static double CalcCorrectBounds(double airTempC, double relHumidityPct,
                                           double windSpeed, double meanRadiantTempC)
    {
        // Working copies start as the raw inputs and are only replaced when a bound is crossed, so
        // in-range values pass through unchanged.
        double ta = airTempC, hr = relHumidityPct, mrt = meanRadiantTempC, va = windSpeed;

        // Air temperature is clamped first because the radiant bound below is measured against the
        // clamped value, not the raw one.
        if (airTempC < -50) ta = -50;
        else if (airTempC > 50) ta = 50;

        // The radiant temperature is held within 30 °C below to 70 °C above the already-clamped
        // air temperature. Example: air 60 °C and MRT 150 °C give ta = 50, then 150 − 50 = 100 >
        // 70, so mrt becomes 120.
        if (meanRadiantTempC - ta < -30) mrt = ta - 30;
        else if (meanRadiantTempC - ta > 70) mrt = ta + 70;

        // Humidity is kept between 5 % and 100 %, so a reading of 0 % is evaluated as 5 %.
        if (relHumidityPct < 5) hr = 5;
        else if (relHumidityPct > 100) hr = 100;

        // Wind below 0.5 m/s, including zero or negative readings, is raised to 0.5; anything
        // above 17 m/s is cut to 17.
        if (windSpeed > 17) va = 17;
        else if (windSpeed < 0.5) va = 0.5;

        // The clamped values are passed in Calc's own argument order (air, humidity, wind,
        // radiant), which differs from the order the locals are declared in.
        return Calc(ta, hr, va, mrt);
    }

    /// <summary>Water vapour pressure (kPa) from air temperature (°C) and relative humidity (%).</summary>
    public static double VapourPressure(double airTempC, double relHumidityPct)
    {
        // The saturation formula works in kelvin, so Celsius is shifted by 273.15 before the
        // powers are formed.
        double tk = airTempC + 273.15;
        // The powers up to the fourth are needed by the exponent terms below; they are built by
        // successive multiplication rather than Math.Pow.
        double tk2 = tk * tk, tk3 = tk2 * tk, tk4 = tk3 * tk;

        // Saturation pressure in Pa; × 1e-5 × RH (%) gives the actual pressure in kPa.
        return Math.Exp(2.7150305 * Math.Log(tk)
                        - 2836.5744 / tk2
                        - 6028.076559 / tk
                        + 19.54263612
                        - 0.02737830188 * tk
                        + 1.6261698e-5 * tk2
                        + 7.0229056e-10 * tk3
                        - 1.8680009e-13 * tk4) * 1e-5 * relHumidityPct;
    }

    /// <summary>UTCI given an already-computed water vapour pressure (kPa).</summary>
    public static double CalcWithPa(double airTempC, double pa, double windSpeed,
                                    double meanRadiantTempC)
    {
        // Ta, va and Pa are used unchanged; only the radiant input is re-expressed, as an offset
        // from air temperature.
        double Ta = airTempC, va = windSpeed, Pa = pa;
        // The polynomial is written in terms of the radiant-minus-air difference, so equal MRT and
        // air temperature make every D_Tmrt term vanish. Example: air 20 °C and MRT 35 °C give
        // D_Tmrt = 15.
        double D_Tmrt = meanRadiantTempC - Ta;

        // Powers are computed once and reused across roughly two hundred terms.
        double Ta_2 = Ta * Ta, Ta_3 = Ta_2 * Ta, Ta_4 = Ta_3 * Ta, Ta_5 = Ta_4 * Ta, Ta_6 = Ta_5 * Ta;
        // Wind powers run to the sixth, the highest order any single variable reaches in the sum.
        double va_2 = va * va, va_3 = va_2 * va, va_4 = va_3 * va, va_5 = va_4 * va, va_6 = va_5 * va;
        // Radiant-difference powers also run to the sixth; a negative difference keeps its sign in
        // the odd powers.
        double D_Tmrt_2 = D_Tmrt * D_Tmrt, D_Tmrt_3 = D_Tmrt_2 * D_Tmrt, D_Tmrt_4 = D_Tmrt_3 * D_Tmrt,
               D_Tmrt_5 = D_Tmrt_4 * D_Tmrt, D_Tmrt_6 = D_Tmrt_5 * D_Tmrt;
        // Vapour-pressure powers are taken in kPa, so Pa stays small and the higher powers shrink
        // quickly for ordinary humidity.
        double Pa_2 = Pa * Pa, Pa_3 = Pa_2 * Pa, Pa_4 = Pa_3 * Pa, Pa_5 = Pa_4 * Pa, Pa_6 = Pa_5 * Pa;

        // The sum is air temperature plus an offset polynomial, so the result reads directly in
        // °C. Example: with Ta, va, D_Tmrt and Pa all zero, every term but the constant drops out
        // and the result is 0.607562052.
        return Ta +
            0.607562052 +
            (-0.0227712343) * Ta +
            8.06470249E-4 * Ta_2 +
            (-1.54271372E-4) * Ta_3 +
            (-3.24651735E-6) * Ta_4 +
            7.32602852E-8 * Ta_5 +
            1.35959073E-9 * Ta_6 +
            (-2.25836520) * va +
            0.0880326035 * Ta * va +
            0.00216844454 * Ta_2 * va +
            (-1.53347087E-5) * Ta_3 * va +
            (-5.72983704E-7) * Ta_4 * va +
            (-2.55090145E-9) * Ta_5 * va +
            (-0.751269505) * va_2 +
            (-0.00408350271) * Ta * va_2 +
            (-5.21670675E-5) * Ta_2 * va_2 +
            1.94544667E-6 * Ta_3 * va_2 +
            1.14099531E-8 * Ta_4 * va_2 +
            0.158137256 * va_3 +
            (-6.57263143E-5) * Ta * va_3 +
            2.22697524E-7 * Ta_2 * va_3 +
            (-4.16117031E-8) * Ta_3 * va_3 +
            (-0.0127762753) * va_4 +
            9.66891875E-6 * Ta * va_4 +
            2.52785852E-9 * Ta_2 * va_4 +
            4.56306672E-4 * va_5 +
            (-1.74202546E-7) * Ta * va_5 +
            (-5.91491269E-6) * va_6 +
            0.398374029 * D_Tmrt +
            1.83945314E-4 * Ta * D_Tmrt +
            (-1.73754510E-4) * Ta_2 * D_Tmrt +
            (-7.60781159E-7) * Ta_3 * D_Tmrt +
            3.77830287E-8 * Ta_4 * D_Tmrt +
            5.43079673E-10 * Ta_5 * D_Tmrt +
            (-0.0200518269) * va * D_Tmrt +
            8.92859837E-4 * Ta * va * D_Tmrt +
            3.45433048E-6 * Ta_2 * va * D_Tmrt +
            (-3.77925774E-7) * Ta_3 * va * D_Tmrt +
            (-1.69699377E-9) * Ta_4 * va * D_Tmrt +
            1.69992415E-4 * va_2 * D_Tmrt +
            (-4.99204314E-5) * Ta * va_2 * D_Tmrt +
            2.47417178E-7 * Ta_2 * va_2 * D_Tmrt +
            1.07596466E-8 * Ta_3 * va_2 * D_Tmrt +
            8.49242932E-5 * va_3 * D_Tmrt +
            1.35191328E-6 * Ta * va_3 * D_Tmrt +
            (-6.21531254E-9) * Ta_2 * va_3 * D_Tmrt +
            (-4.99410301E-6) * va_4 * D_Tmrt +
            (-1.89489258E-8) * Ta * va_4 * D_Tmrt +
            8.15300114E-8 * va_5 * D_Tmrt +
            7.55043090E-4 * D_Tmrt_2 +
            (-5.65095215E-5) * Ta * D_Tmrt_2 +
            (-4.52166564E-7) * Ta_2 * D_Tmrt_2 +
            2.46688878E-8 * Ta_3 * D_Tmrt_2 +
            2.42674348E-10 * Ta_4 * D_Tmrt_2 +
            1.54547250E-4 * va * D_Tmrt_2 +
            5.24110970E-6 * Ta * va * D_Tmrt_2 +
            (-8.75874982E-8) * Ta_2 * va * D_Tmrt_2 +
            (-1.50743064E-9) * Ta_3 * va * D_Tmrt_2 +
            (-1.56236307E-5) * va_2 * D_Tmrt_2 +
            (-1.33895614E-7) * Ta * va_2 * D_Tmrt_2 +
            2.49709824E-9 * Ta_2 * va_2 * D_Tmrt_2 +
            6.51711721E-7 * va_3 * D_Tmrt_2 +
            1.94960053E-9 * Ta * va_3 * D_Tmrt_2 +
            (-1.00361113E-8) * va_4 * D_Tmrt_2 +
            (-1.21206673E-5) * D_Tmrt_3 +
            (-2.18203660E-7) * Ta * D_Tmrt_3 +
            7.51269482E-9 * Ta_2 * D_Tmrt_3 +
            9.79063848E-11 * Ta_3 * D_Tmrt_3 +
            1.25006734E-6 * va * D_Tmrt_3 +
            (-1.81584736E-9) * Ta * va * D_Tmrt_3 +
            (-3.52197671E-10) * Ta_2 * va * D_Tmrt_3 +
            (-3.36514630E-8) * va_2 * D_Tmrt_3 +
            1.35908359E-10 * Ta * va_2 * D_Tmrt_3 +
            4.17032620E-10 * va_3 * D_Tmrt_3 +
            (-1.30369025E-9) * D_Tmrt_4 +
            4.13908461E-10 * Ta * D_Tmrt_4 +
            9.22652254E-12 * Ta_2 * D_Tmrt_4 +
            (-5.08220384E-9) * va * D_Tmrt_4 +
            (-2.24730961E-11) * Ta * va * D_Tmrt_4 +
            1.17139133E-10 * va_2 * D_Tmrt_4 +
            6.62154879E-10 * D_Tmrt_5 +
            4.03863260E-13 * Ta * D_Tmrt_5 +
            1.95087203E-12 * va * D_Tmrt_5 +
            (-4.73602469E-12) * D_Tmrt_6 +
            5.12733497 * Pa +
            (-0.312788561) * Ta * Pa +
            (-0.0196701861) * Ta_2 * Pa +
            9.99690870E-4 * Ta_3 * Pa +
            9.51738512E-6 * Ta_4 * Pa +
            (-4.66426341E-7) * Ta_5 * Pa +
            0.548050612 * va * Pa +
            (-0.00330552823) * Ta * va * Pa +
            (-0.00164119440) * Ta_2 * va * Pa +
            (-5.16670694E-6) * Ta_3 * va * Pa +
            9.52692432E-7 * Ta_4 * va * Pa +
            (-0.0429223622) * va_2 * Pa +
            0.00500845667 * Ta * va_2 * Pa +
            1.00601257E-6 * Ta_2 * va_2 * Pa +
            (-1.81748644E-6) * Ta_3 * va_2 * Pa +
            (-0.00125813502) * va_3 * Pa +
            (-1.79330391E-4) * Ta * va_3 * Pa +
            2.34994441E-6 * Ta_2 * va_3 * Pa +
            1.29735808E-4 * va_4 * Pa +
            1.29064870E-6 * Ta * va_4 * Pa +
            (-2.28558686E-6) * va_5 * Pa +
            (-0.0369476348) * D_Tmrt * Pa +
            0.00162325322 * Ta * D_Tmrt * Pa +
            (-3.14279680E-5) * Ta_2 * D_Tmrt * Pa +
            2.59835559E-6 * Ta_3 * D_Tmrt * Pa +
            (-4.77136523E-8) * Ta_4 * D_Tmrt * Pa +
            0.0086420339 * va * D_Tmrt * Pa +
            (-6.87405181E-4) * Ta * va * D_Tmrt * Pa +
            (-9.13863872E-6) * Ta_2 * va * D_Tmrt * Pa +
            5.15916806E-7 * Ta_3 * va * D_Tmrt * Pa +
            (-3.59217476E-5) * va_2 * D_Tmrt * Pa +
            3.28696511E-5 * Ta * va_2 * D_Tmrt * Pa +
            (-7.10542454E-7) * Ta_2 * va_2 * D_Tmrt * Pa +
            (-1.24382300E-5) * va_3 * D_Tmrt * Pa +
            (-7.38584400E-9) * Ta * va_3 * D_Tmrt * Pa +
            2.20609296E-7 * va_4 * D_Tmrt * Pa +
            (-7.32469180E-4) * D_Tmrt_2 * Pa +
            (-1.87381964E-5) * Ta * D_Tmrt_2 * Pa +
            4.80925239E-6 * Ta_2 * D_Tmrt_2 * Pa +
            (-8.75492040E-8) * Ta_3 * D_Tmrt_2 * Pa +
            2.77862930E-5 * va * D_Tmrt_2 * Pa +
            (-5.06004592E-6) * Ta * va * D_Tmrt_2 * Pa +
            1.14325367E-7 * Ta_2 * va * D_Tmrt_2 * Pa +
            2.53016723E-6 * va_2 * D_Tmrt_2 * Pa +
            (-1.72857035E-8) * Ta * va_2 * D_Tmrt_2 * Pa +
            (-3.95079398E-8) * va_3 * D_Tmrt_2 * Pa +
            (-3.59413173E-7) * D_Tmrt_3 * Pa +
            7.04388046E-7 * Ta * D_Tmrt_3 * Pa +
            (-1.89309167E-8) * Ta_2 * D_Tmrt_3 * Pa +
            (-4.79768731E-7) * va * D_Tmrt_3 * Pa +
            7.96079978E-9 * Ta * va * D_Tmrt_3 * Pa +
            1.62897058E-9 * va_2 * D_Tmrt_3 * Pa +
            3.94367674E-8 * D_Tmrt_4 * Pa +
            (-1.18566247E-9) * Ta * D_Tmrt_4 * Pa +
            3.34678041E-10 * va * D_Tmrt_4 * Pa +
            (-1.15606447E-10) * D_Tmrt_5 * Pa +
            (-2.80626406) * Pa_2 +
            0.548712484 * Ta * Pa_2 +
            (-0.00399428410) * Ta_2 * Pa_2 +
            (-9.54009191E-4) * Ta_3 * Pa_2 +
            1.93090978E-5 * Ta_4 * Pa_2 +
            (-0.308806365) * va * Pa_2 +
            0.0116952364 * Ta * va * Pa_2 +
            4.95271903E-4 * Ta_2 * va * Pa_2 +
            (-1.90710882E-5) * Ta_3 * va * Pa_2 +
            0.00210787756 * va_2 * Pa_2 +
            (-6.98445738E-4) * Ta * va_2 * Pa_2 +
            2.30109073E-5 * Ta_2 * va_2 * Pa_2 +
            4.17856590E-4 * va_3 * Pa_2 +
            (-1.27043871E-5) * Ta * va_3 * Pa_2 +
            (-3.04620472E-6) * va_4 * Pa_2 +
            0.0514507424 * D_Tmrt * Pa_2 +
            (-0.00432510997) * Ta * D_Tmrt * Pa_2 +
            8.99281156E-5 * Ta_2 * D_Tmrt * Pa_2 +
            (-7.14663943E-7) * Ta_3 * D_Tmrt * Pa_2 +
            (-2.66016305E-4) * va * D_Tmrt * Pa_2 +
            2.63789586E-4 * Ta * va * D_Tmrt * Pa_2 +
            (-7.01199003E-6) * Ta_2 * va * D_Tmrt * Pa_2 +
            (-1.06823306E-4) * va_2 * D_Tmrt * Pa_2 +
            3.61341136E-6 * Ta * va_2 * D_Tmrt * Pa_2 +
            2.29748967E-7 * va_3 * D_Tmrt * Pa_2 +
            3.04788893E-4 * D_Tmrt_2 * Pa_2 +
            (-6.42070836E-5) * Ta * D_Tmrt_2 * Pa_2 +
            1.16257971E-6 * Ta_2 * D_Tmrt_2 * Pa_2 +
            7.68023384E-6 * va * D_Tmrt_2 * Pa_2 +
            (-5.47446896E-7) * Ta * va * D_Tmrt_2 * Pa_2 +
            (-3.59937910E-8) * va_2 * D_Tmrt_2 * Pa_2 +
            (-4.36497725E-6) * D_Tmrt_3 * Pa_2 +
            1.68737969E-7 * Ta * D_Tmrt_3 * Pa_2 +
            2.67489271E-8 * va * D_Tmrt_3 * Pa_2 +
            3.23926897E-9 * D_Tmrt_4 * Pa_2 +
            (-0.0353874123) * Pa_3 +
            (-0.221201190) * Ta * Pa_3 +
            0.0155126038 * Ta_2 * Pa_3 +
            (-2.63917279E-4) * Ta_3 * Pa_3 +
            0.0453433455 * va * Pa_3 +
            (-0.00432943862) * Ta * va * Pa_3 +
            1.45389826E-4 * Ta_2 * va * Pa_3 +
            2.17508610E-4 * va_2 * Pa_3 +
            (-6.66724702E-5) * Ta * va_2 * Pa_3 +
            3.33217140E-5 * va_3 * Pa_3 +
            (-0.00226921615) * D_Tmrt * Pa_3 +
            3.80261982E-4 * Ta * D_Tmrt * Pa_3 +
            (-5.45314314E-9) * Ta_2 * D_Tmrt * Pa_3 +
            (-7.96355448E-4) * va * D_Tmrt * Pa_3 +
            2.53458034E-5 * Ta * va * D_Tmrt * Pa_3 +
            (-6.31223658E-6) * va_2 * D_Tmrt * Pa_3 +
            3.02122035E-4 * D_Tmrt_2 * Pa_3 +
            (-4.77403547E-6) * Ta * D_Tmrt_2 * Pa_3 +
            1.73825715E-6 * va * D_Tmrt_2 * Pa_3 +
            (-4.09087898E-7) * D_Tmrt_3 * Pa_3 +
            0.614155345 * Pa_4 +
            (-0.0616755931) * Ta * Pa_4 +
            0.00133374846 * Ta_2 * Pa_4 +
            0.00355375387 * va * Pa_4 +
            (-5.13027851E-4) * Ta * va * Pa_4 +
            1.02449757E-4 * va_2 * Pa_4 +
            (-0.00148526421) * D_Tmrt * Pa_4 +
            (-4.11469183E-5) * Ta * D_Tmrt * Pa_4 +
            (-6.80434415E-6) * va * D_Tmrt * Pa_4 +
            (-9.77675906E-6) * D_Tmrt_2 * Pa_4 +
            0.0882773108 * Pa_5 +
            (-0.00301859306) * Ta * Pa_5 +
            1.04452989E-3 * va * Pa_5 +
            2.47090539E-4 * D_Tmrt * Pa_5 +
            0.00148348065 * Pa_6;
    }

    /// <summary>Bucket a UTCI temperature into a thermal-stress category from -5 (extreme cold) to 5 (extreme heat).</summary>
    public static int ThermalStressCategory(double utci)
    {
        // Each threshold is an exclusive upper bound, checked from coldest upward, so a value on a
        // boundary lands in the warmer category. Example: 26 returns 1 and 9 returns 0, while -40
        // returns -4. A NaN fails every comparison and falls through to 5.
        if (utci < -40) return -5;
        else if (utci < -27) return -4;
        else if (utci < -13) return -3;
        else if (utci < 0) return -2;
        else if (utci < 9) return -1;
        else if (utci < 26) return 0;
        else if (utci < 28) return 1;
        else if (utci < 32) return 2;
        else if (utci < 38) return 3;
        else if (utci < 46) return 4;
        else return 5;
    }

    /// <summary>Human-readable label for a thermal-stress category from <see cref="ThermalStressCategory"/>.</summary>
    public static string CategoryName(int category)
    {
        // Categories are matched exactly; 5 and any other value outside -5 to 4 fall to the
        // default arm and read as extreme heat stress.
        return category switch
        {
            -5 => "extreme cold stress",
            -4 => "very strong cold stress",
            -3 => "strong cold stress",
            -2 => "moderate cold stress",
            -1 => "slight cold stress",
            0 => "no thermal stress",
            1 => "slight heat stress",
            2 => "moderate heat stress",
            3 => "strong heat stress",
            4 => "very strong heat stress",
            _ => "extreme heat stress",
        };
    }
}
