using System.Diagnostics;

namespace MetaFOAM;

/// <summary>
/// Runs the command as a child process, without a shell, and collects both streams whole.
/// </summary>
public sealed class ProcessCommandExecutor : ICommandExecutor
{
    /// <summary>
    /// Waits up to <paramref name="timeoutInMinutes"/>; past it the whole process tree is killed
    /// and a <see cref="TimeoutException"/> is thrown.
    /// </summary>
    public CommandResult Execute(ProcessStartInfo start, int timeoutInMinutes)
    {
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;

        using var process = Process.Start(start)
            ?? throw new InvalidOperationException($"Could not start {start.FileName}.");
        // Both streams are drained concurrently so that neither pipe can fill up and block the
        // child.
        Task<string> stdOut = process.StandardOutput.ReadToEndAsync();
        Task<string> stdErr = process.StandardError.ReadToEndAsync();

        if (!process.WaitForExit(TimeSpan.FromMinutes(timeoutInMinutes)))
        {
            process.Kill(entireProcessTree: true);
            throw new TimeoutException(
                $"{start.FileName} did not finish within {timeoutInMinutes} minute(s).");
        }

        return new CommandResult(process.ExitCode, stdOut.Result, stdErr.Result);
    }
}
