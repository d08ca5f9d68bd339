/*
 * Starts a process from the given start info, sends its redirected output and exit code to the
 * trace log, and completes only when the process exits.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace PriviLor.Models.Services;

public class ProgramLauncher : IProgramLauncher
{
    public async Task<bool> LaunchAppAsync(ProcessStartInfo processStartInfo)
    {
        try
        {
            using var process = new Process { StartInfo = processStartInfo };
            // Redirected output goes to the trace log, read as it comes so the program never blocks on a full pipe
            process.OutputDataReceived += (_, e) => { if (e.Data != null) Trace.WriteLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) Trace.WriteLine(e.Data); };
            Trace.WriteLine($"Launching {processStartInfo.FileName}");
            process.Start();
            // Reading begins only after Start and only on streams that were redirected, since
            // BeginOutputReadLine throws otherwise.
            if (processStartInfo.RedirectStandardOutput)
                process.BeginOutputReadLine();
            if (processStartInfo.RedirectStandardError)
                process.BeginErrorReadLine();
            // The result is true whenever the process started and exited, whatever its exit code;
            // it is false only when something here threw.
            await process.WaitForExitAsync();
            Trace.WriteLine($"{processStartInfo.FileName} exited with code {process.ExitCode}");
            return true;
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Could not launch {processStartInfo.FileName}: {e.Message}");
            return false;
        }
    }
}
