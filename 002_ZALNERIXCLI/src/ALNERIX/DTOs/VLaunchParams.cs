using System.Text.Json;
using ALNERIX.Services;

namespace ALNERIX.DTOs
{
    /// <summary>
    /// One way to launch an app or media: its arguments and what it overrides.
    /// </summary>
    public class VLaunchParams
    {
        public string? Arguments { get; set; }
        public string? FilePathOveride { get; set; }
        public string? ExecutableFileOveride { get; set; }
        public string? WorkingPathOveride { get; set; }
        public string? LedHostSettingsOveride { get; set; }
        public string? WriteFile { get; set; }

        public override string ToString()
        {
            return JsonSerializer.Serialize(this, PackageDetailsJsonContext.Default.VLaunchParams);
        }
    }
}
