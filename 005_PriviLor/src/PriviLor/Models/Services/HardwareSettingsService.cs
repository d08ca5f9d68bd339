/*
 * Loads and saves LED panel hardware settings in two formats: panel config containers as JSON
 * through the injected IJsonService, and a sectioned key=value ini text file that is parsed into
 * and rebuilt from a HardwareSettings object. Reading flattens the file into semicolon-separated
 * pieces and skips comment pieces, except that those naming a section are kept as that section's
 * name. Each remaining piece is routed by key prefix into the panel config, general hardware
 * settings or software settings, and module lines and addfiles entries are collected into lists.
 * Writing emits one fixed layout in the same key order every time. Both ini methods catch every
 * exception, log it with Trace and return null or false instead of throwing.
 */
using Avalonia.Platform;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PriviLor.Models.Services
{
    /// <summary>
    /// The only instance state is the injected JSON service, so one instance can serve repeated
    /// reads and writes.
    /// </summary>
    public class HardwareSettingsService : IHardwareSettingService
    {
        private readonly IJsonService _jsonService;
        /// <summary>
        /// Written as the first line of every ini file; on reading it matches no key prefix and is
        /// ignored.
        /// </summary>
        private const string IniHeading = "[LEDHOST]";
        
        public HardwareSettingsService(IJsonService jsonService)
        {
            // A null service is rejected when the object is built rather than at the first JSON
            // load or save.
            _jsonService = jsonService ?? throw new ArgumentNullException(nameof(jsonService));
        }

        /// <summary>
        /// Delegates entirely to the JSON service, so behavior on a missing or malformed file is
        /// whatever ReadJsonFile does.
        /// </summary>
        public PanelConfigContainer LoadPanelConfigSettings(string filePath)
        {
            return _jsonService.ReadJsonFile<PanelConfigContainer>(filePath);
        }

        public async Task<bool> SavePanelConfigSettings(string filePath, PanelConfigContainer data)
        {
            return await _jsonService.WriteJsonFileAsync<PanelConfigContainer>(filePath, data);
        }

        public HardwareSettings ReadHardwareSettingsIni(string filepath)
        {
            HardwareSettings parsedHardwareSettings = new HardwareSettings();
            // AddFiles and CurrentPanelConfig are replaced with fresh objects, while
            // GeneralHardwareSettings and SoftwareSettings are used as the new HardwareSettings
            // already provides them.
            parsedHardwareSettings.AddFiles = new List<string>();
            parsedHardwareSettings.CurrentPanelConfig = new PanelConfigSettings();
            // Cleared so that the list holds only modules read from this file, in file order.
            parsedHardwareSettings.CurrentPanelConfig.modules.Clear();
            // Any failure inside, such as a missing file, a key piece without '=', or a number
            // that does not parse, discards everything read so far and yields null.
            try
            {
                // Read the file and parse it line by line
                var iniFile = File.ReadAllLines(filepath);
                // Several keys may share a line (key=value; key=value;), module lines are read whole
                foreach (var line in iniFile.SelectMany(l => l.TrimStart().StartsWith("mod[") ? new[] { l } : l.Split(';')))
                {
                    // Example: 'config=1; offaxdist=0.5; xsiz=64; ysiz=32; //total pixel
                    // dimensions' arrives as five pieces, and the last trims to a comment and is
                    // skipped below.
                    var trimmedLine = line.Trim();
                    // Comment pieces are never parsed as keys; a section title is stored verbatim
                    // including its leading '//', which the writer later outputs tab-indented.
                    if (trimmedLine.StartsWith("//"))
                    {
                        if(trimmedLine.Contains($"Hardware Profile"))
                        {
                            parsedHardwareSettings.CurrentPanelConfig.sectionName = trimmedLine;
                        }
                        else if (trimmedLine.Contains($"General Hardware Settings"))
                        {
                            parsedHardwareSettings.GeneralHardwareSettings.sectionName = trimmedLine;
                        }
                        else if (trimmedLine.Contains($"Software Settings"))
                        {
                            parsedHardwareSettings.SoftwareSettings.sectionName = trimmedLine;
                        }
                        continue;
                    }

                    // Keys are matched by prefix on the trimmed piece and sections are not
                    // tracked, so a key lands in the same object wherever it appears in the file.
                    if (trimmedLine.StartsWith("model"))
                    {
                        // The value is the text between the first and second '=', so a value
                        // containing another '=' is cut there; model is trimmed here, while
                        // int.Parse and float.Parse accept surrounding whitespace themselves.
                        parsedHardwareSettings.CurrentPanelConfig.model = line.Split('=')[1].Split(';')[0].Trim();
                    }
                    if (trimmedLine.StartsWith("config"))
                    {
                        parsedHardwareSettings.CurrentPanelConfig.config = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("offaxdist"))
                    {
                        // Floats use the invariant culture so '0.5' reads the same on every
                        // machine and matches what the writer emits.
                        parsedHardwareSettings.CurrentPanelConfig.offaxdist = float.Parse(line.Split('=')[1].Split(';')[0], CultureInfo.InvariantCulture);
                    }
                    if (trimmedLine.StartsWith("xsiz"))
                    {
                        parsedHardwareSettings.CurrentPanelConfig.xsiz = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("ysiz"))
                    {
                        parsedHardwareSettings.CurrentPanelConfig.ysiz = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    // Module lines arrive whole; 'mod[0].x0=0; mod[0].y0=0; mod[0].xs=64;
                    // mod[0].ys=32;' becomes Module(0, 0, 64, 32, 0, 0), with rot and rbswap left
                    // at 0 because they are absent.
                    if(trimmedLine.StartsWith("mod["))
                    {
                        var fields = trimmedLine.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        int x0 = 0, y0 = 0, xs = 0, ys = 0, rot = 0, rbswap = 0;

                        foreach (var field in fields)
                        {
                            var keyValue = field.Split('=');
                            // The bracketed index is ignored, so modules are appended in the order
                            // their lines appear, not by index.
                            var key = keyValue[0].Trim().Split('.')[1];  // Get the key (x0, y0, xs, ys, rot, rbswap)
                            var value = keyValue[1].Trim();  // Clean spaces

                            switch (key)
                            {
                                case "x0":
                                    x0 = int.Parse(value);  // Set x0
                                    break;
                                case "y0":
                                    y0 = int.Parse(value);  // Set y0
                                    break;
                                case "xs":
                                    xs = int.Parse(value);  // Set xs
                                    break;
                                case "ys":
                                    ys = int.Parse(value);  // Set ys
                                    break;
                                case "rot":
                                    rot = int.Parse(value);  // Set rot
                                    break;
                                case "rbswap":
                                    rbswap = int.Parse(value);  // Set rbswap
                                    break;
                                // Unknown field names are skipped without error and do not stop
                                // the module from being added.
                                default:
                                    break;
                            }
                        }
                        parsedHardwareSettings.CurrentPanelConfig.modules.Add(new Module(x0, y0, xs, ys, rot, rbswap));
                    }
                    if (trimmedLine.StartsWith("comtyp"))
                    {
                        parsedHardwareSettings.GeneralHardwareSettings.comtyp = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("ft_presc"))
                    {
                        // ft_presc is written under the general hardware section but stored on the
                        // panel config; prefix matching makes reading independent of that
                        // placement.
                        parsedHardwareSettings.CurrentPanelConfig.ft_presc = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("timerscale"))
                    {
                        parsedHardwareSettings.GeneralHardwareSettings.timerscale = float.Parse(line.Split('=')[1].Split(';')[0], CultureInfo.InvariantCulture);
                    }
                    if (trimmedLine.StartsWith("minrpm"))
                    {
                        parsedHardwareSettings.CurrentPanelConfig.minrpm = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("defrpm"))
                    {
                        parsedHardwareSettings.CurrentPanelConfig.defrpm = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("maxrpm"))
                    {
                        parsedHardwareSettings.CurrentPanelConfig.maxrpm = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("dithmode"))
                    {
                        parsedHardwareSettings.SoftwareSettings.dithmode = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("dithresh"))
                    {
                        parsedHardwareSettings.SoftwareSettings.dithresh = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("gammapow"))
                    {
                        parsedHardwareSettings.SoftwareSettings.gammapow = float.Parse(line.Split('=')[1].Split(';')[0], CultureInfo.InvariantCulture);
                    }
                    if (trimmedLine.StartsWith("drawbord"))
                    {
                        parsedHardwareSettings.SoftwareSettings.drawbord = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    if (trimmedLine.StartsWith("rotoffs"))
                    {
                        parsedHardwareSettings.SoftwareSettings.rotoffs = int.Parse(line.Split('=')[1].Split(';')[0]);
                    }
                    // Each addfiles piece adds one entry, so repeated addfiles lines are all kept
                    // in order; a path containing ';' is split by the line splitting above.
                    if (trimmedLine.StartsWith("addfiles"))
                    {
                        parsedHardwareSettings.AddFiles.Add((line.Split('=')[1]).Trim());
                    }
                }
                return parsedHardwareSettings;
            }
            catch (Exception e)
            {
                // Only the message is traced; the caller sees just null.
                Trace.WriteLine($"Error reading from file {filepath}: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Builds the whole text in memory and writes it in one call, so the file is left untouched
        /// if reading any value fails first.
        /// </summary>
        public bool WriteHardwareSettingsIni(string filepath, HardwareSettings hardwareSettings)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine(IniHeading);
                sb.AppendLine();
                // Section names are written as stored, so a name read with its '//' prefix comes
                // back as a comment line.
                sb.AppendLine($"\t{hardwareSettings.CurrentPanelConfig.sectionName}");
                sb.AppendLine($"model={hardwareSettings.CurrentPanelConfig.model};");
                // This AppendLine overload formats every interpolated value with the invariant
                // culture, so offaxdist 0.5 is written as '0.5' and parses back in
                // ReadHardwareSettingsIni.
                sb.AppendLine(CultureInfo.InvariantCulture, $"config={hardwareSettings.CurrentPanelConfig.config}; offaxdist={hardwareSettings.CurrentPanelConfig.offaxdist}; xsiz={hardwareSettings.CurrentPanelConfig.xsiz}; ysiz={hardwareSettings.CurrentPanelConfig.ysiz}; //total pixel dimensions");
                // The reader expects each module line produced here to start with 'mod[' and hold
                // semicolon-separated name.field=value pairs.
                sb.AppendLine(hardwareSettings.CurrentPanelConfig.GetModuleConfigurations());
                sb.AppendLine();
                sb.AppendLine($"\t{hardwareSettings.GeneralHardwareSettings.sectionName}");
                sb.AppendLine(CultureInfo.InvariantCulture, $"comtyp={hardwareSettings.GeneralHardwareSettings.comtyp};\t\t\t//0:USB, 1:FT->SPI");
                // ft_presc comes from the panel config even though it is written in this section.
                sb.AppendLine(CultureInfo.InvariantCulture, $"ft_presc={hardwareSettings.CurrentPanelConfig.ft_presc};\t\t\t//-1=100MHz, 2=50MHz, 4=25MHz, 6=16.67MHz, 8=12.5MHz, 10=10MHz, 12=8.33MHz, 14=7.14MHz, 16=6.25MHz");
                sb.AppendLine(CultureInfo.InvariantCulture, $"timerscale={hardwareSettings.GeneralHardwareSettings.timerscale};\t\t\t// Use to calibrate crap timing of VoxieSpin vs LEDDriver. Should be near 1.0 (ex: 0.95..1.05)");
                sb.AppendLine(CultureInfo.InvariantCulture, $"minrpm={hardwareSettings.CurrentPanelConfig.minrpm}; defrpm={hardwareSettings.CurrentPanelConfig.defrpm}; maxrpm={hardwareSettings.CurrentPanelConfig.maxrpm}; //RPM buttons, increments of 100. DO NOT GO TOO HIGH!");
                sb.AppendLine();
                sb.AppendLine($"\t{hardwareSettings.SoftwareSettings.sectionName}");
                sb.AppendLine(CultureInfo.InvariantCulture, $"dithmode={hardwareSettings.SoftwareSettings.dithmode};\t\t\t//0=error diffusion (good), 1=ordered dither (crap/negligibly faster)");
                sb.AppendLine(CultureInfo.InvariantCulture, $"dithresh={hardwareSettings.SoftwareSettings.dithresh};\t\t\t//Initial voxel density threshold (brightness)");
                sb.AppendLine(CultureInfo.InvariantCulture, $"gammapow={hardwareSettings.SoftwareSettings.gammapow};\t\t\t//Gamma for proper color intensity (recommend 2.0)");
                sb.AppendLine(CultureInfo.InvariantCulture, $"rotoffs={hardwareSettings.SoftwareSettings.rotoffs};\t\t\t//Offset default angle in degrees (add to IR sensor)");
                sb.AppendLine(CultureInfo.InvariantCulture, $"drawbord={hardwareSettings.SoftwareSettings.drawbord};\t\t\t//0=hide border, 1=show border");
                sb.AppendLine();
                // Each entry becomes its own addfiles line with no trailing ';', which the reader
                // takes as a single piece.
                foreach (string file in hardwareSettings.AddFiles)
                {
                    sb.AppendLine($"addfiles={file}");
                }
                // Overwrites the entire file, so keys and comments not modelled here are not
                // preserved.
                File.WriteAllText(filepath, sb.ToString());
                return true;
            }
            catch (Exception e)
            {
                // A null hardwareSettings also ends here, through the first property access, and
                // is reported as false.
                Trace.WriteLine($"Error writing Ini file to file {filepath} {e.Message}");
                return false;
            }
        }
    }
}
