using System.Collections.Generic;

namespace Radiance;

/// <summary>
/// The daylight-coefficient Direct–Diffuse–Specular (DDS) pipeline as an
/// ordered list of shell commands, run in sequence from the case folder.
///
/// Steps: epw2wea → gendaymtx (sky + sun matrices) → oconv (scene) →
/// rfluxmtx (sky DC) → dctimestep → oconv (black scene) →
/// rfluxmtx (direct-only sky DC) → gendaymtx -d → dctimestep →
/// suns.rad (solar sources) → oconv → rcontrib (direct sun) → dctimestep →
/// rmtxop into annual_total.ill.
/// </summary>
public static class RadianceDdsSteps
{
    /// <summary>Annual total illuminance the engine reads back.</summary>
    public const string AnnualTotalIll = "Rad/output/annual_total.ill";

    /// <summary>Annual direct-sun illuminance — useful for diagnostics.</summary>
    public const string AnnualDirIll = "Rad/output/annual_dir.ill";

    /// <summary>
    /// The ordered shell commands. Relative paths are used throughout
    /// (cwd = the case folder); the caller stages the Rad asset files first.
    /// </summary>
    public static IReadOnlyList<string> Build(
        string epwPath, string weaName, int sensorCount, int procCount,
        string reinsrcCal, string reinhartCal, bool convertEpw = true)
    {
        // Counts are formatted with the current culture; for plain integers this yields digits
        // only.
        string n = sensorCount.ToString();
        string p = procCount.ToString();
        // The sky matrices sit next to the WEA; the direct-only one gets a trailing "d".
        string wea = $"Rad/output/{weaName}.wea";
        // The direct-only matrix name adds "d" before the extension, e.g. "city" gives city.smx
        // and cityd.smx.
        string smx = $"Rad/output/{weaName}.smx";
        string smxd = $"Rad/output/{weaName}d.smx";

        // Runs first so that every later redirect into Rad/output has a target folder.
        var c = new List<string> { "mkdir -p Rad/output" };

        // Skipped when the caller has already written the WEA at the same path.
        if (convertEpw)
            c.Add($"epw2wea {Q(epwPath)} {Q(wea)}");

        // ── Sky matrices ────────────────────────────────────────────────
        // gendaymtx -m 1 : 145-patch sky.
        // gendaymtx -5 0.533 -d -m 4 : MF:4 sun-only matrix with 0.533° suns for the direct-sun step.
        c.Add($"gendaymtx -m 1 -O1 {Q(wea)} > {Q(smx)}");
        // This matrix must use the same MF:4 subdivision as rcontrib's -e MF:4 below, or the
        // dimensions will not match in dctimestep.
        c.Add($"gendaymtx -5 0.533 -d -m 4 -O1 {Q(wea)} > {Q("Rad/output/sunM4.smx")}");

        // ── Sky daylight coefficients (scene, rfluxmtx + dctimestep) ──
        // -ad 2000 : ambient divisions.
        c.Add($"oconv {Q("Rad/scene.rad")} > {Q("Rad/output/scene.oct")}");
        // -y must equal the number of lines in sensors.pts, or the matrix rows will not line up.
        c.Add($"rfluxmtx -I+ -y {n} -lw 0.0001 -ab 3 -ad 2000 -n {p} - " +
              $"{Q("Rad/skyglowr1.rad")} -i {Q("Rad/output/scene.oct")} < {Q("Rad/sensors.pts")} > " +
              $"{Q("Rad/output/dc_r1.mtx")}");
        // The -c weights combine RGB into one photopic channel, and -t transposes to
        // time-by-sensor rows.
        c.Add($"dctimestep {Q("Rad/output/dc_r1.mtx")} {Q(smx)} | rmtxop -fa -t -c 0.265 0.670 0.065 - > " +
              $"{Q("Rad/output/annualR_dc.ill")}");

        // ── Direct-only sky component (black scene, -ab 1, direct sky matrix) ──
        c.Add($"oconv {Q("Rad/sceneBlack.rad")} > {Q("Rad/output/sceneBlack.oct")}");
        // The black scene with -ab 1 captures only the direct sky contribution, which is later
        // subtracted to avoid counting the sun twice.
        c.Add($"rfluxmtx -I+ -y {n} -lw 0.0001 -ab 1 -ad 2000 -n {p} - " +
              $"{Q("Rad/skyglowr1.rad")} -i {Q("Rad/output/sceneBlack.oct")} < {Q("Rad/sensors.pts")} > " +
              $"{Q("Rad/output/dcd_r1.mtx")}");
        c.Add($"gendaymtx -m 1 -O1 -d {Q(wea)} > {Q(smxd)}");
        c.Add($"dctimestep {Q("Rad/output/dcd_r1.mtx")} {Q(smxd)} | rmtxop -fa -t -c 0.265 0.670 0.065 - > " +
              $"{Q("Rad/output/annualR_dcd.ill")}");

        // ── Direct sun (reinsrc → suns.rad → oconv → rcontrib → dctimestep) ──
        // suns.rad: one light material + 2305 solar sources (MF:4 bins).
        // The whole script runs under bash, so the pipes and quoting compose there.
        c.Add("echo \"void light solar 0 0 3 1e6 1e6 1e6\" > " + Q("Rad/output/suns.rad"));
        // The count 2305 must match the MF:4 bin count used by rcontrib and sunM4.smx. The single
        // quotes keep ${Dx} and the like for rcalc, not bash.
        c.Add("cnt 2305 | rcalc -e MF:4 -f " + Q(reinsrcCal) + " -e Rbin=recno -o 'solar source sun 0 0 4 ${Dx} ${Dy} ${Dz} 0.533' >> " + Q("Rad/output/suns.rad"));
        c.Add($"oconv {Q("Rad/sceneBlack.rad")} {Q("Rad/output/suns.rad")} > {Q("Rad/output/sceneBlackSuns.oct")}");
        // This step is fixed at -n 16 and does not use procCount.
        c.Add($"rcontrib -I+ -ab 1 -y {n} -n 16 -ad 256 -lw 1.0e-3 -dc 1 -dt 0 -dj 0 -faf -e MF:4 -f {Q(reinhartCal)} -b rbin -bn Nrbins -m solar " +
              $"{Q("Rad/output/sceneBlackSuns.oct")} < {Q("Rad/sensors.pts")} > {Q("Rad/output/cdsDDS.mtx")}");
        c.Add($"dctimestep {Q("Rad/output/cdsDDS.mtx")} {Q("Rad/output/sunM4.smx")} | rmtxop -fa -t -c 0.265 0.670 0.065 - > " +
              $"{Q(AnnualDirIll)}");

        // ── Combine: total = sky_dc − sky_direct + direct_sun ─────────
        c.Add($"rmtxop {Q("Rad/output/annualR_dc.ill")} + -s -1 {Q("Rad/output/annualR_dcd.ill")} + {Q(AnnualDirIll)} > " +
              $"{Q(AnnualTotalIll)}");

        // The order matters: each step reads files written by earlier steps.
        return c;
    }

    /// <summary>
    /// Single-quotes the argument for bash. An embedded quote becomes '\'' so that any path is
    /// passed literally.
    /// </summary>
    private static string Q(string s) => "'" + s.Replace("'", "'\\''") + "'";
}
