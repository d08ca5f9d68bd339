/*
 * Writes HardwareSettings to an INI path, reads them back, and reports a named property's data
 * type as a string.
 */
using ZALNERIX_Common.DTOs;

namespace ZALNERIX_Common.Interfaces
{
    public interface IHardwareSettingsService
    {
        bool                   WriteHardwareSettingsIni(string path, HardwareSettings settings);
        HardwareSettings        ReadHardwareSettingsIni(string path);

        string GetPropertyDataType(string propertyName);
    }
}
