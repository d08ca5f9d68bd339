using System.Diagnostics;
using System.Threading.Tasks;

namespace PriviLor.Models;

public interface IProgramLauncher
{
    /// <summary>
    /// Starts the program and waits for it to exit.
    /// Returns [false] when it could not be started.
    /// </summary>
    Task<bool> LaunchAppAsync(ProcessStartInfo processStartInfo);
}
