/*
 * Parses the arguments into mode flags, a path, a profile name and key/value pairs. It then runs
 * at most one mode, in this precedence: report, export, set profile, list profiles. Any collected
 * pairs are then read or assigned through reflection over the three settings sections, with
 * AddFiles and the raw values as fallbacks. The local path variable is shared, so a default filled
 * in by a mode stays in effect for the get/set step. Ini reading and writing go through the
 * injected hardware settings service, and default roots come from the paths service.
 */
using System.Globalization;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ZALNERIX_Common.DTOs;
using ZALNERIX_Common.Interfaces;

namespace ALNERIX.Commands
{
    class SystemHardwareCommand : ICommand
    {
        /// <summary>
        /// Reads and writes the ini files and reports a setting's declared data type by name; used
        /// by report, export, set profile and the get/set step.
        /// </summary>
        private readonly IHardwareSettingsService _hardwareSettingService;
        /// <summary>
        /// Resolves the runtime root from which LedHost.ini and the profiles folder are built
        /// whenever no path argument is given.
        /// </summary>
        private readonly IPathsService _pathsService;

        /// <summary>
        /// Options holds the recognised flag names; Execute matches each lowercased argument
        /// against its keys, so a flag missing from it is never treated as a flag.
        /// </summary>
        public SystemHardwareCommand(IPathsService pathsService, IHardwareSettingsService hardwareSettingService, Dictionary<string, CommandOption> options)
        {
            _hardwareSettingService = hardwareSettingService;
            _pathsService = pathsService;
            Options = options;
        }
        public string Description => "Manages hardware and platform settings (LedHost.ini).";
        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();
        public Dictionary<string, CommandOption> Options { get; set; }
        public void Execute(string[] args)
        {
            // One flag per mode; if several are given, the if/else chain after parsing runs only
            // the first of report, export, set profile and list profiles.
            bool setProfile = false;
            bool exportProfile = false;
            bool listProfiles = false;
            bool report = false;
            string path = string.Empty;
            string profile = string.Empty;

            // getset tracks whichever of -set or -get came last, so it decides how each later
            // key/value argument is parsed; sets records that a pair was parsed in set mode, even
            // if a later -get turns getset off again.
            bool getset = false;
            bool sets = false;

            // Keys are stored lowercased; a null value means display only and a non-null value
            // means assign. A repeated key makes Dictionary.Add throw, which is caught and
            // printed, so the first occurrence wins.
            Dictionary<string, string> setValues = new Dictionary<string, string>();

            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    // Classification order matters: known flag, then existing directory, then
                    // bracketed or quoted profile name, then key/value form, and anything else
                    // becomes the path. A plain word such as defRpm without braces or '='
                    // therefore ends up as the path. With Options null, no argument is treated as
                    // a flag.
                    if (Options != null && Options.ContainsKey(arg.ToLower()))
                    {
                        if (arg.ToLower() == "-setprofile") { setProfile = true; }
                        else if (arg.ToLower() == "-exportprofile") { exportProfile = true; }
                        else if (arg.ToLower() == "-listprofiles") { listProfiles = true; }
                        else if (arg.ToLower() == "-report") { report = true; }
                        else if (arg.ToLower() == "-set") { getset = true; }
                        else if (arg.ToLower() == "-get") { getset = false; }
                    }
                    else if (PathUtils.IsValidPath(arg) && Directory.Exists(arg))
                    {
                        path = arg;
                    }
                    else if ((arg.StartsWith("[") && arg.EndsWith("]")) || (arg.StartsWith("\"") && arg.EndsWith("\"")))
                    {
                        // Trim strips any mix of brackets and quotes from both ends, e.g. [studio]
                        // and "studio" both give studio.
                        profile = arg.Trim(['[', ']', '"']);
                    }
                    else if ((arg.StartsWith("{") && arg.EndsWith("}")) || ((arg).Contains('=')))
                    {
                        // The same text is parsed differently depending on whether -set or -get
                        // came last before it.
                        if (getset)
                        {
                            sets = true;
                            // Exactly one '=' is required here: defRpm=900 splits into [defRpm,
                            // 900] and is stored as defrpm -> 900, while a=b=c splits into three
                            // parts and is skipped without a message.
                            string[] keyValue = arg.Trim(['{', '}']).Split('=');
                            if (keyValue.Length == 2)
                            {
                                try
                                {
                                    setValues.Add(keyValue[0].ToLower(), keyValue[1]);
                                }
                                catch (Exception ex)
                                {
                                    Theme.WriteErrorLine($"Error adding {keyValue[0]} = {keyValue[1]} to getsetValues: {ex.Message}");
                                }
                            }
                        }
                        else
                        {
                            // In get mode any text after '=' is dropped: {defRpm} and defRpm=900
                            // both store defrpm with a null value, so the setting is only
                            // displayed.
                            string[] keyValue = arg.Trim(['{', '}']).Split('=');
                            try
                            {
                                setValues.Add(keyValue[0].ToLower(), null);
                            }
                            catch (Exception ex)
                            {
                                Theme.WriteErrorLine($"Error adding {keyValue[0]} to getsetValues: {ex.Message}");
                            }
                        }
                    }
                    else
                    {
                        // Fallback: an argument that matches nothing above, such as a path to a
                        // file rather than a folder, becomes the path; a later one overwrites an
                        // earlier one.
                        path = arg;
                    }
                }
            }

            // Report reads the given file or the runtime LedHost.ini and prints each section
            // through its ToString, then the AddFiles list and every raw key/value pair.
            if (report)
            {
                if (path == string.Empty)
                {
                    path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "LedHost.ini");
                }

                // A null result means the ini could not be read, which is reported as not found.
                HardwareSettings? hardwareSetting = _hardwareSettingService.ReadHardwareSettingsIni(path);
                if (hardwareSetting != null)
                {
                    Theme.WriteHeadLine("Hardware Settings for ");
                    Theme.WriteMark(path + "\n");
                    Theme.WriteSubLine(hardwareSetting.Name + " :");
                    Theme.WriteLine("");
                    Theme.WriteSubLine("General Hardware Settings :");
                    Theme.WriteLine(hardwareSetting.GeneralHardwareSettings.ToString());
                    Theme.WriteLine("");
                    Theme.WriteSubLine("Software Settings :");
                    Theme.WriteLine(hardwareSetting.SoftwareSettings.ToString());
                    Theme.WriteLine("");
                    Theme.WriteSubLine("Panel Configs :");
                    Theme.WriteLine(hardwareSetting.CurrentPanelConfig.ToString());
                    Theme.WriteLine("");
                    Theme.WriteSubLine("Add Files:");

                    // AddFiles entries go on one line, each followed by ': '.
                    foreach (var file in hardwareSetting.AddFiles)
                    {

                        Theme.Write(file + ": ");
                    }
                    Theme.WriteLine("");
                    Theme.WriteSubLine("Raw Data : ");
                    foreach (var kvp in hardwareSetting.RawValues)
                    {
                        Theme.WriteMark(kvp.Key + ": ");
                        Theme.Write(kvp.Value + " \n");
                    }


                }
                else
                {
                    Theme.WriteErrorLine("LedHost.ini file not found at " + path);
                }
            }
            else if (exportProfile)
            {
                // The source is always the runtime LedHost.ini; a path argument only chooses the
                // destination, which defaults to LedHost.ini inside the runtime profiles folder.
                string ledhost = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "LedHost.ini");
                HardwareSettings? hardwareSetting = _hardwareSettingService.ReadHardwareSettingsIni(ledhost);
                if (hardwareSetting != null)
                {
                    if (path == string.Empty)
                    {
                        path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "profiles", "LedHost.ini");
                    }

                    Theme.WriteHeadLine("Exporting Hardware Settings (from " + ledhost + ") to " + path); //might be default or custom
                    // GetFullPath comes first because GetDirectoryName of a bare file name is
                    // empty, which CreateDirectory rejects. Creating the parent folder lets the
                    // write succeed when the profiles folder does not exist yet.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
                    _hardwareSettingService.WriteHardwareSettingsIni(path, hardwareSetting);
                }
                else
                {
                    Theme.WriteErrorLine("LedHost.ini file not found at " + ledhost);
                }

            }
            else if (setProfile)
            {
                // A path argument naming an existing file is used as is. Otherwise, if a profile
                // name was given, the file is taken from the runtime profiles folder, with .ini
                // added when missing; e.g. [studio] resolves to profiles/studio.ini.
                if (path == string.Empty)
                {
                    path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "profiles");
                }

                if (!File.Exists(path) && !string.IsNullOrEmpty(profile))
                {
                    if (profile.EndsWith(".ini"))
                    {
                        path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "profiles", profile);
                    }
                    else
                    {
                        path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "profiles", profile + ".ini");
                    }
                }

                // Without a profile name the path must already be an existing file; the default
                // profiles folder is a directory, so -setprofile on its own lands here.
                if (profile == string.Empty && !File.Exists(path))
                {
                    Theme.WriteErrorLine("No profile name specified or path not valid " + profile + " : " + path);
                    return;
                }

                // The profile is applied by reading it into a HardwareSettings object and writing
                // that object over the runtime LedHost.ini.
                if (File.Exists(path))
                {
                    Theme.WriteHeadLine("Loading Hardware Settings from " + path);
                    HardwareSettings? hardwareSetting = _hardwareSettingService.ReadHardwareSettingsIni(path);
                    Theme.WriteHeadLine("Saving Hardware Settings to default ('ledhost.ini')");
                    _hardwareSettingService.WriteHardwareSettingsIni(Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "LedHost.ini"), hardwareSetting);
                }

            }
            else if (listProfiles)
            {
                // Lists the *.ini files in the given folder, or in the runtime profiles folder by
                // default.
                if (path == string.Empty)
                {
                    path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "profiles");
                }

                if (Directory.Exists(path))
                {
                    // Get all files with .ini extension in the specified directory
                    string[] files = Directory.GetFiles(path, "*.ini");
                    if (files.Length > 0)
                    {
                        Theme.WriteHeadLine("Available Profiles:");
                        foreach (var file in files)
                        {
                            // Print the file name and the profile name from its second line
                            string fileName = Path.GetFileName(file);
                            // The second line of each file is shown as the profile name; a file
                            // with fewer than two lines shows Not named.
                            string name = File.ReadLines(file).Skip(1).FirstOrDefault() ?? "Not named";
                            Theme.WriteSub(fileName);
                            Theme.Write(" : " + name + "\n");
                        }
                    }
                    else
                    {
                        Theme.WriteErrorLine("No profiles (*.ini files) found in the " + path + " folder.");
                    }
                }
                else
                {
                    Theme.WriteErrorLine("No valid directory not found at " + path);
                }
            }


            // -set was the last mode flag but no key was collected; this check runs whether or not
            // a mode ran above.
            if (getset && setValues.Count == 0)
            {
                Theme.WriteErrorLine("Nothing to set: use -set PROPERTY=VALUE (make sure there is an =), e.g. defRpm=900");
            }

            // Get/set runs after any mode above and reuses path, so a default set by that mode
            // still applies here; otherwise path defaults to the runtime LedHost.ini.
            if (setValues.Count > 0)
            {
                if (path == string.Empty)
                {
                    path = Path.Join(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "LedHost.ini");
                }

                HardwareSettings? hardwareSetting = _hardwareSettingService.ReadHardwareSettingsIni(path);
                if (hardwareSetting == null)
                {
                    Theme.WriteErrorLine("LedHost.ini file not found at " + path);
                    return;
                }
                // changes becomes true only when a value is actually assigned, so a pure get never
                // rewrites the file; addFilesFirstTime makes the first addfiles value replace the
                // existing list.
                bool changes = false;
                bool addFilesFirstTime = true;
                // The header reflects the flags at the end of parsing. getset false with sets true
                // means pairs were set before a later -get switched mode, e.g. -set a=1 -get {b}.
                if (getset && sets)
                {
                    Theme.WriteHead("Setting Hardware Settings to ");
                }
                else if (!getset && sets)
                {
                    Theme.WriteHead("Getting and Setting Hardware Settings to ");
                }
                else
                {
                    Theme.WriteHead("Getting Hardware Settings from ");
                }

                Theme.WriteMark(path + "\n");
                // Each key is tried in a fixed order: GeneralHardwareSettings, SoftwareSettings,
                // CurrentPanelConfig, addfiles, then RawValues. The first match handles it, so a
                // name found in two sections only touches the first. GetProperty receives the
                // stored lowercased key.
                foreach (var setting in setValues)
                {

                    if (hardwareSetting.GeneralHardwareSettings.GetType().GetProperty(setting.Key) is not null)
                    {
                        // The current value is printed before any assignment, so a set shows the
                        // old value followed by the update message.
                        var value = hardwareSetting.GeneralHardwareSettings.GetType().GetProperty(setting.Key).GetValue(hardwareSetting.GeneralHardwareSettings);

                        Theme.WriteSub(setting.Key + " ");
                        Theme.Write($": {value} ");
                        if (setting.Value != null)
                        {
                            // The target type comes from the service by name, not from the
                            // reflected property type. Int parsing uses the current culture; float
                            // parsing uses the invariant culture, so 1.5 is read with a dot on any
                            // locale.
                            var propertyDataType = _hardwareSettingService.GetPropertyDataType(setting.Key);
                            switch (propertyDataType)
                            {
                                case "int":
                                    if (int.TryParse(setting.Value, out int intValue))
                                    {
                                        hardwareSetting.GeneralHardwareSettings.GetType().GetProperty(setting.Key)
                                            .SetValue(hardwareSetting.GeneralHardwareSettings, intValue);
                                    }
                                    else
                                    {
                                        Theme.WriteErrorLine("Not a valid int for " + setting.Key + ": " + setting.Value);
                                        // continue skips the update message, the trailing newline
                                        // and setting changes, so an unparsable value leaves the
                                        // property unchanged.
                                        continue;
                                    }
                                    break;
                                case "float":
                                    if (float.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                                    {
                                        hardwareSetting.GeneralHardwareSettings.GetType().GetProperty(setting.Key)
                                            .SetValue(hardwareSetting.GeneralHardwareSettings, floatValue);
                                    }
                                    else
                                    {
                                        Theme.WriteErrorLine("Not a valid float for " + setting.Key + ": " + setting.Value);
                                        continue;
                                    }
                                    break;
                                case "string":
                                    hardwareSetting.GeneralHardwareSettings.GetType().GetProperty(setting.Key).SetValue(hardwareSetting.GeneralHardwareSettings, setting.Value);
                                    break;
                                // Any type name other than int, float or string is reported and
                                // that key is skipped.
                                default:
                                    Theme.WriteErrorLine("Unknown property type for " + setting.Key + " - " + propertyDataType);
                                    continue;
                            }
                            Theme.WriteMark("Updated " + setting.Key + " to " + setting.Value);
                            changes = true;
                        }
                        Theme.Write("\n");
                    }
                    else if (hardwareSetting.SoftwareSettings.GetType().GetProperty(setting.Key) is not null)
                    {
                        // Same display, parse and assign steps as the general section, applied to
                        // SoftwareSettings.
                        var value = hardwareSetting.SoftwareSettings.GetType().GetProperty(setting.Key).GetValue(hardwareSetting.SoftwareSettings);

                        Theme.WriteSub(setting.Key + " ");
                        Theme.Write($": {value} ");
                        if (setting.Value != null)
                        {
                            var propertyDataType = _hardwareSettingService.GetPropertyDataType(setting.Key);
                            switch (propertyDataType)
                            {
                                case "int":
                                    if (int.TryParse(setting.Value, out int intValue))
                                    {
                                        hardwareSetting.SoftwareSettings.GetType().GetProperty(setting.Key)
                                            .SetValue(hardwareSetting.SoftwareSettings, intValue);
                                    }
                                    else
                                    {
                                        Theme.WriteErrorLine("Not a valid int for " + setting.Key + ": " + setting.Value);
                                        continue;
                                    }
                                    break;
                                case "float":
                                    if (float.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                                    {
                                        hardwareSetting.SoftwareSettings.GetType().GetProperty(setting.Key)
                                            .SetValue(hardwareSetting.SoftwareSettings, floatValue);
                                    }
                                    else
                                    {
                                        Theme.WriteErrorLine("Not a valid float for " + setting.Key + ": " + setting.Value);
                                        continue;
                                    }
                                    break;
                                case "string":
                                    hardwareSetting.SoftwareSettings.GetType().GetProperty(setting.Key).SetValue(hardwareSetting.SoftwareSettings, setting.Value);
                                    break;
                                default:
                                    Theme.WriteErrorLine("Unknown property type for " + setting.Key + " - " + propertyDataType);
                                    continue;
                            }
                            Theme.WriteMark("Updated " + setting.Key + " to " + setting.Value);
                            changes = true;
                        }
                        Theme.Write("\n");
                    }
                    else if (hardwareSetting.CurrentPanelConfig.GetType().GetProperty(setting.Key) is not null)
                    {
                        // Same display, parse and assign steps as the general section, applied to
                        // CurrentPanelConfig.
                        var value = hardwareSetting.CurrentPanelConfig.GetType().GetProperty(setting.Key).GetValue(hardwareSetting.CurrentPanelConfig);

                        Theme.WriteSub(setting.Key + " ");
                        Theme.Write($": {value} ");
                        if (setting.Value != null)
                        {
                            var propertyDataType = _hardwareSettingService.GetPropertyDataType(setting.Key);
                            switch (propertyDataType)
                            {
                                case "int":
                                    if (int.TryParse(setting.Value, out int intValue))
                                    {
                                        hardwareSetting.CurrentPanelConfig.GetType().GetProperty(setting.Key)
                                            .SetValue(hardwareSetting.CurrentPanelConfig, intValue);
                                    }
                                    else
                                    {
                                        Theme.WriteErrorLine("Not a valid int for " + setting.Key + ": " + setting.Value);
                                        continue;
                                    }
                                    break;
                                case "float":
                                    if (float.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                                    {
                                        hardwareSetting.CurrentPanelConfig.GetType().GetProperty(setting.Key)
                                            .SetValue(hardwareSetting.CurrentPanelConfig, floatValue);
                                    }
                                    else
                                    {
                                        Theme.WriteErrorLine("Not a valid float for " + setting.Key + ": " + setting.Value);
                                        continue;
                                    }
                                    break;
                                case "string":
                                    hardwareSetting.CurrentPanelConfig.GetType().GetProperty(setting.Key).SetValue(hardwareSetting.CurrentPanelConfig, setting.Value);
                                    break;
                                default:
                                    Theme.WriteErrorLine("Unknown property type for " + setting.Key + " - " + propertyDataType);
                                    continue;
                            }
                            Theme.WriteMark("Updated " + setting.Key + " to " + setting.Value);
                            changes = true;
                        }
                        Theme.Write("\n");
                    }
                    else if (setting.Key.ToLower() == ("addfiles"))
                    {
                        Theme.WriteSub(setting.Key + " : ");
                        for (int i = 0; i < hardwareSetting.AddFiles.Count; i++)
                        {
                            Theme.Write(hardwareSetting.AddFiles[i] + "  ");
                        }
                        Theme.Write("\n");
                        if (setting.Value != null)
                        {

                            // The existing list is cleared before the first value is added, e.g.
                            // addfiles=extra.ini leaves AddFiles as [extra.ini].
                            if (addFilesFirstTime)
                            {
                                hardwareSetting.AddFiles.Clear();
                                addFilesFirstTime = false;
                            }
                            else
                            {
                                Theme.WriteMark("Cleared AddFiles");
                            }

                            hardwareSetting.AddFiles.Add(setting.Value);
                            Theme.WriteMark("Added " + setting.Value + " to AddFiles");
                            Theme.Write("\n");
                            changes = true;
                        }

                    }
                    else if (hardwareSetting.RawValues.ContainsKey(setting.Key))
                    {
                        var value = hardwareSetting.RawValues.GetValueOrDefault(setting.Key);
                        if (value is not null)
                        {
                            Theme.Write(setting.Key + " : " + value + " (found in raw)");
                            if (setting.Value != null)
                            {
                                hardwareSetting.RawValues[setting.Key] = setting.Value;
                                Theme.WriteMark("Set " + setting.Key + " to " + setting.Value);
                                changes = true;
                            }
                            Theme.Write("\n");
                        }
                        else
                        {
                            Theme.WriteErrorLine("No value found for " + setting.Key);
                        }
                    }
                    else
                    {
                        Theme.WriteErrorLine("No value found for " + setting.Key);
                    }
                }

                // The file is rewritten only when something was assigned; a false return from the
                // service is printed as an error.
                if (changes)
                {
                    Theme.WriteHeadLine("Saving Hardware Settings to " + path);
                    if (!_hardwareSettingService.WriteHardwareSettingsIni(path, hardwareSetting))
                    {
                        Theme.WriteErrorLine("Failed to write Hardware Settings to " + path);
                    }
                }

            }

        }

    }
}
