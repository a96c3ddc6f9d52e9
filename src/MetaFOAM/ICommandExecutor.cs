using System.Diagnostics;

namespace MetaFOAM;

/// <summary>
/// Runs an external command to completion; the engines take one so that tests can stand in for
/// the process.
/// </summary>
public interface ICommandExecutor
{
    CommandResult Execute(ProcessStartInfo start, int timeoutInMinutes);
}
