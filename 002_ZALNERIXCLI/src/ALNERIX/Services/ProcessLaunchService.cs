/*
 * Starts external processes for installed apps and media packages. Launch is the common endpoint.
 * A shell-executed process is waited on and reported by its exit code; otherwise its stdout and
 * stderr are captured and returned as text. LaunchApp builds the start settings from the app's
 * folder, an optional launch-parameter entry chosen by index, and extra arguments. LaunchMedia
 * chooses a viewer from the media's DefaultViewer. A ModelView or Voxatron viewer is found as an
 * installed app through the app service and run through LaunchApp with the media folder as an
 * argument. For a LedHost viewer, the media folder is registered in LedHost.ini through the
 * hardware settings service, and LedHost.exe is then started from the utilities folder.
 */
using ALNERIX.DTOs;
using System.Diagnostics;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;
using ZALNERIX_Common.DTOs;
using ZALNERIX_Common.Interfaces;

namespace ALNERIX.Services
{
    public class ProcessLaunchService : IProcessLaunchService
    {
        private readonly IVAppService _appService;
        private readonly IPathsService _pathsService;
        private readonly IHardwareSettingsService _hardwareSettingsService;
        public ProcessLaunchService(IVAppService appService, IPathsService pathsService, IHardwareSettingsService hardwareSettingsService)
        {
            _appService = appService;
            _pathsService = pathsService;
            _hardwareSettingsService = hardwareSettingsService;
        }
        /// <summary>
        /// Both branches block until the process exits. A null startInfo becomes a shell-executed
        /// start of executablePath.
        /// </summary>
        public string Launch(string executablePath, string[]? arguments = null, ProcessStartInfo? startInfo = null)
        {
            string output = "";
            if (startInfo == null)
            {
                startInfo = new ProcessStartInfo(executablePath)
                {
                    UseShellExecute = true,
                };
            }
            if (startInfo.UseShellExecute)
            {
                // Use ShellExecute
                using Process process = new Process();
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                // Shell execution gives no pipes to read, so the exit code is the only result
                // reported.
                output = "Process exited with code " + process.ExitCode;
            }
            else
            {
                //Redirect stdout and stderr to the console
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.CreateNoWindow = true;


                // Process.Start can return null when no new process is started; output then stays
                // "".
                using (var process = Process.Start(startInfo))
                {

                    if (process != null)
                    {
                        var reader = process.StandardOutput;
                        var error = process.StandardError;


                        var errorRead = error.ReadToEndAsync(); // read both pipes at once, so a full one blocks neither side
                        output = reader.ReadToEnd();
                        var errorOutput = errorRead.Result;
                        // The wait comes after both streams have been read to the end, so the
                        // process can always finish writing before it is waited on.
                        process.WaitForExit();

                        // Stderr text is appended after stdout on a new line with an "Error: "
                        // prefix; an empty stderr adds nothing.
                        if (!string.IsNullOrEmpty(errorOutput))
                        {
                            output += "\r\n" + "Error: " + errorOutput;
                        }

                    }
                }
            }
            return output;
        }
        /// <summary>
        /// A null app or a wrong package type returns a message instead of throwing. The default
        /// index of -1, or any index out of range, means no launch-parameter entry is applied.
        /// </summary>
        public string LaunchApp(VApp vApp, string[]? args = null, int launchParamItemIndex = -1, bool useShell = true)
        {
            //clear variables
            string? executablePath;
            string? workingPath;
            string? configPath;
            bool hostHasOverride = false;
            string? writeFile = null;
            bool writeToFile = false;

            //validate
            if (vApp == null)
            {
                return "No VApp Provided";
            }

            if (vApp.Type != ZALNERIX_PACKAGE_TYPE.PACKAGE_APP)
            {
                return Theme.WriteErrorLine("Not a valid app type (metadata is not tagged as correct type)");
            }

            //STATUS - seems to be a valid app launch... 
            Console.WriteLine("Running App: " + vApp.Name);

            //DEFAULT PATHS.... ADJUSTS FOR OPTIONS BELOW...
            executablePath = Path.Combine(vApp.Path, vApp.ExecutableFile);
            workingPath = vApp.Path;
            configPath = vApp.Path;

            //ADJUST FOR ANY OVERRIDES


            if (vApp.LaunchParams != null && launchParamItemIndex >= 0 && launchParamItemIndex < vApp.LaunchParams.Count)
            {
                Theme.WriteLine($"Using Launch Params {launchParamItemIndex} : {vApp.LaunchParams[launchParamItemIndex].ToString()}");
                //check for an OVERRIDE CONFIGURATION PATH
                if (vApp.LaunchParams[launchParamItemIndex].FilePathOveride != null)
                {
                    configPath = vApp.LaunchParams[launchParamItemIndex].FilePathOveride;
                }

                //check for an OVERRIDE EXECUTABLE FILE
                if (vApp.LaunchParams[launchParamItemIndex].ExecutableFileOveride != null)
                {
                    // Combined with configPath, which may already hold the override from above.
                    executablePath = Path.Combine(configPath, vApp.LaunchParams[launchParamItemIndex].ExecutableFileOveride);
                }

                //check for an OVERRIDE WORKING PATH (otherwise default to App Starting Folder...) 
                if (vApp.LaunchParams[launchParamItemIndex].WorkingPathOveride != null)
                {
                    workingPath = vApp.LaunchParams[launchParamItemIndex].WorkingPathOveride;
                }

                if (vApp.LaunchParams[launchParamItemIndex].LedHostSettingsOveride != null)
                {
                    hostHasOverride = true;
                }

                if (vApp.LaunchParams[launchParamItemIndex].WriteFile != null)
                {
                    writeFile = vApp.LaunchParams[launchParamItemIndex].WriteFile;
                    writeToFile = true;
                }

            }


            //SETUP THE PROCESS....
            ProcessStartInfo processInfo = new ProcessStartInfo(executablePath)
            {
                WorkingDirectory = workingPath,
                UseShellExecute = useShell,
            };

            // Launch-parameter arguments come first and caller args follow after a space. For
            // example, "-a" with ["x","y"] gives "-a x y"; with no launch arguments the result is
            // " x y".
            if (vApp.LaunchParams != null && launchParamItemIndex >= 0 && launchParamItemIndex < vApp.LaunchParams.Count)
            {
                if (vApp.LaunchParams[launchParamItemIndex].Arguments != null)
                {
                    processInfo.Arguments = vApp.LaunchParams[launchParamItemIndex].Arguments;
                }
            }

            if (args != null)
            {
                processInfo.Arguments = processInfo.Arguments + " " + string.Join(" ", args);
            }

            //write to file
            if (writeToFile)
            {
                // The file is written into configPath before the process starts, so the app can
                // read it on startup.
                if (!string.IsNullOrEmpty(writeFile)) FileUtils.WriteFileFromMetaData(configPath, writeFile);
            }


            // The prepared settings are used as they are; useShell decides between an exit-code
            // result and captured output.
            return Launch(executablePath, startInfo: processInfo);
        }

        /// <summary>
        /// The default index is 0, unlike the -1 in LaunchApp, so the first launch-parameter entry
        /// is applied whenever one exists.
        /// </summary>
        public string LaunchMedia(VMedia media,string[]? args = null, int launchParamItemIndex = 0, bool useShell = true)
        {
            if (media == null)
            {
                return "No media provided";
            }

            if (media.Type != ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA)
            {
                return Theme.WriteErrorLine("Not a valid media type {metadata is not tagged");
            }

            //STATUS - seems to be a valid app launch... 
            Console.WriteLine("Opening Media: " + media.Name);

            //DEFAULT VIEWER...
            if (media.DefaultViewer == null)
            {
                return "No default viewer provided...";
            }
            else {
                media.DefaultViewer.GetStringValue();
            }
            
            
            string? path = media.Path;



            // Any WriteFile content is written into the media folder before a viewer starts.
            if (media.LaunchParams != null && launchParamItemIndex >= 0 && launchParamItemIndex < media.LaunchParams.Count)
            {
                Theme.WriteLine($"Using Launch Params {launchParamItemIndex} : {media.LaunchParams[launchParamItemIndex].ToString()}");
                if (media.LaunchParams[launchParamItemIndex].WriteFile != null)
                {
                    FileUtils.WriteFileFromMetaData(path, media.LaunchParams[launchParamItemIndex].WriteFile);
                }
            }


            //SWITCH BASED ON VIEWER TYPE (EXTERNAL CLI OR VIA LEDHOST....)
            switch (media.DefaultViewer)
            {
                case VPACK_META_MEDIA_VIEWER_TYPES.VPACK_META_MEDIA_VIEWER_NULL:
                    Theme.WriteLine("Default viewer not found for " + media.Name+ "... using default viewer");
                    break;

                case VPACK_META_MEDIA_VIEWER_TYPES.VPACK_META_MEDIA_VIEWER_NONE:
                    Theme.WriteLine("Default viewer not set " + media.Name + "... using default viewer");
                    break;
                
                case VPACK_META_MEDIA_VIEWER_TYPES.VPACK_META_MEDIA_VIEWER_MODELVIEW:
                    Theme.WriteLine("Opening "+media.Name+"... in ModelView");
                    // Without caller args the viewer gets batch mode and the quoted folder, for
                    // example -modelspath="C:\M\Cube"; with caller args both flags are added after
                    // them.
                    if (args == null)
                    {
                        args = ["-batchmode", "-modelspath=" + '"' + media.Path + '"'];
                    }
                    else
                    {
                        args = [.. args.Concat(new string[] { "-batchmode" })];
                        args = [.. args.Concat(new string[] { "-modelspath=" +'"' + media.Path +'"' })];
                    }

                    // The first lookup is by PackageId, with a fixed Id as fallback.
                    // ResetProperties runs between the two lookups so the second query does not
                    // still carry the PackageId.
                    VApp app_query = new VApp();
                    app_query.ResetProperties();
                    app_query.PackageId = "modelview";
                    VApp? app = _appService.FindFirstInstalledApp(app_query);

                    if (app == null)
                    {
                        app_query.ResetProperties();
                        app_query.Id = new Guid("0D8C3DAB-D0D8-47F4-B2C9-C201AD16C8FA");
                        app = _appService.FindFirstInstalledApp(app_query);

                        if (app == null)
                        {
                            return Theme.WriteErrorLine("ModelView not found... cannot launch " + media.Name);
                        }
                    }
                    // Called with the LaunchApp defaults: index -1, so no launch-parameter entry
                    // of the viewer is applied, and shell execution, so the result is an exit
                    // code.
                    return LaunchApp(app,args);


                case VPACK_META_MEDIA_VIEWER_TYPES.VPACK_META_MEDIA_VIEWER_VOXATRON:
                    Theme.WriteLine("Opening " + media.Name + "... in Voxatron");
                    // Without caller args only the quoted folder is passed; with caller args,
                    // batch mode and the folder are added after them.
                    if (args == null)
                    {
                        args = ["-modelspath=" + '"' + media.Path + '"'];
                    }
                    else
                    {
                        args = [.. args.Concat(new string[] { "-batchmode" })];
                        args = [.. args.Concat(new string[] { "-modelspath=" + '"' + media.Path + '"' })];
                    }

                    VApp voxatron_query = new VApp();
                    voxatron_query.ResetProperties();
                    voxatron_query.PackageId = "voxatron";
                    VApp? voxatron = _appService.FindFirstInstalledApp(voxatron_query);

                    if (voxatron == null)
                    {
                        return Theme.WriteErrorLine("Voxatron not found... cannot launch " + media.Name);
                    }
                    return LaunchApp(voxatron, args);
                
                case VPACK_META_MEDIA_VIEWER_TYPES.VPACK_META_MEDIA_VIEWER_LEDHOST:
                    Theme.WriteLine("Opening " + media.Name + "... in LedHost");
                    // show the media folder in LedHost.exe through the addfiles of LedHost.ini, as Hardware Advanced in PriviLor does
                    string ledHostIni = Path.Join(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), "LedHost.ini");
                    // A null result is reported as a missing ini file.
                    HardwareSettings? hardwareSettings = _hardwareSettingsService.ReadHardwareSettingsIni(ledHostIni);
                    if (hardwareSettings == null)
                    {
                        return Theme.WriteErrorLine("LedHost.ini file not found at " + ledHostIni);
                    }
                    // The pattern is "<media folder>\*.*". It is added only when absent, so
                    // repeated launches add no duplicate entry and the ini is rewritten only on a
                    // change.
                    string mediaFiles = Path.Join(media.Path, "*.*");
                    if (!hardwareSettings.AddFiles.Contains(mediaFiles))
                    {
                        hardwareSettings.AddFiles.Add(mediaFiles);
                        _hardwareSettingsService.WriteHardwareSettingsIni(ledHostIni, hardwareSettings);
                    }

                    string utilitiesPath = _pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_UTILITIES_PATH);
                    string ledHostExe = Path.Join(utilitiesPath, "LedHost.exe");
                    if (!File.Exists(ledHostExe))
                    {
                        return Theme.WriteErrorLine("LedHost.exe not found at " + ledHostExe + "... cannot launch " + media.Name);
                    }
                    // No arguments are passed; LedHost runs from the utilities folder.
                    return Launch(ledHostExe, startInfo: new ProcessStartInfo(ledHostExe) { WorkingDirectory = utilitiesPath, UseShellExecute = useShell });
                
                default:
                    Theme.WriteLine("Default viewer not found for " + media.Name+ "... using default viewer");
                    break;
            }


            // Reached only through the cases that break out of the switch.
            return Theme.WriteErrorLine("couldn't find a way to launch media");
        }
    }
}
