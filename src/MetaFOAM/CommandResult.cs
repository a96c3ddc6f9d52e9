namespace MetaFOAM;

/// <summary>
/// Exit code and the whole standard output and error of a finished command.
/// </summary>
public sealed record CommandResult(int ExitCode, string StdOut, string StdErr);
