using System.Threading.Tasks;

namespace PriviLor.Models.Services;

public interface IHardwareSettingService
{
    /// <summary>
    /// Writes the hardware settings ini file.
    /// Returns [true] if success [false] if failure
    /// </summary>
    bool WriteHardwareSettingsIni(string filepath, HardwareSettings hardwareSettings);

    /// <summary>
    /// Reads the Hardware Settings Ini file.
    /// If file not found, returns [null]
    /// else, returns the Hardware Setting Object from file
    /// </summary>
    HardwareSettings ReadHardwareSettingsIni(string filepath);

    /// <summary>
    /// Reads the Panel Config Settings Json File.
    /// Returns [null] on [file-does-not-exists]
    /// Returns [PanelConfigContainer] on [file-does-exists]
    /// </summary>
    PanelConfigContainer LoadPanelConfigSettings(string filePath);

    /// <summary>
    /// Writes the Panel Config Settings Container to the JSON file.
    /// Returns a [bool] indicating the result of the operation
    /// </summary>
    Task<bool> SavePanelConfigSettings(string filePath, PanelConfigContainer data);
}
