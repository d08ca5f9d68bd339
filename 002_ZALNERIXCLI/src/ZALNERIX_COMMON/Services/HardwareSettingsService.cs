/*
 * Converts the host settings file to and from HardwareSettings. ReadHardwareSettingsIni walks each
 * line, splits it into ';'-separated pieces, records every key=value pair in RawValues, fills the
 * matching typed properties and builds Module entries from mod[ lines; any exception makes it
 * return null. WriteHardwareSettingsIni writes a fixed layout of sections, values and trailing //
 * comments, then appends the raw pairs that layout did not cover, and returns false on any
 * exception. GetPropertyDataType maps a key name to the type name of its value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using ZALNERIX_Common.DTOs;
using ZALNERIX_Common.Interfaces;

namespace ZALNERIX_COMMON.Services;

public class HardwareSettingsService : IHardwareSettingsService
{
    public HardwareSettingsService()
    {
    }

    /// <summary>
    /// Lookup ignores case, e.g. "XSIZ" gives "int" and "offaxdist" gives "float"; any name not
    /// listed gives "unknown".
    /// </summary>
    public string GetPropertyDataType(string propertyName)
    {
        return propertyName.ToLower() switch
        {
            "name" => "string",
            "comtyp" => "int",
            "ft_presc" => "int",
            "timerscale" => "float",
            "disablemot" => "int",
            "badslicemode" => "int",
            "minsliceby" => "int",
            "dithmode" => "int",
            "dithresh" => "int",
            "gammapow" => "float",
            "drawbord" => "int",
            "rotoffs" => "int",
            "drawbilin" => "int",
            "wireframe" => "int",
            "logfile" => "string",
            "model" => "string",
            "hub75per" => "int",
            "config" => "int",
            "offaxdist" => "float",
            "xsiz" => "int",
            "ysiz" => "int",
            "minrpm" => "int",
            "defrpm" => "int",
            "maxrpm" => "int",
            "stprpm" => "int",
            "addfiles" => "string",
            "x0" => "int",
            "y0" => "int",
            "xs" => "int",
            "ys" => "int",
            "rot" => "int",
            "rbswap" => "int",
            "sectionname" => "string",

            _ => "unknown"
        };
    }
    public HardwareSettings ReadHardwareSettingsIni(string filePath)
    {
        // Starts from a fresh object, so keys missing from the file keep the class defaults, e.g.
        // xsiz stays 128, while the module list, files and raw values start empty.
        HardwareSettings hardwareSettings = new HardwareSettings();
        hardwareSettings.AddFiles = new List<string>();
        hardwareSettings.CurrentPanelConfig = new PanelConfigSettings();
        hardwareSettings.CurrentPanelConfig.modules.Clear();
        hardwareSettings.RawValues = new Dictionary<string, string>();

        // Lines starting with this header are skipped; every other non-blank line is parsed.
        string header = "[LEDHOST]";
        try
        {
            string[] lines = File.ReadAllLines(filePath);
            int lineCounter = 0;
            foreach (var line in lines)
            {
                // The second line (index 1) becomes Name whatever it holds, e.g. "// ZALNERIX Host
                // Settings File"; a blank second line gives an empty Name. That line is still
                // parsed below like any other.
                if (lineCounter == 1)
                {
                    hardwareSettings.Name = line.Trim();
                }
                lineCounter++;
                if (!string.IsNullOrWhiteSpace(line) && !line.StartsWith(header))
                {
                    string cleanedLine = line.Trim();
                    // Example: "minrpm=100; defrpm=900; maxrpm=900; //RPM buttons" yields four
                    // pieces; only the first has no leading space, because only the whole line was
                    // trimmed.
                    string[] parameters = cleanedLine.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var parameter in parameters)
                    {
                        string lowerParameter = parameter.ToLower();
                        if (parameter.Contains("="))
                        {
                            // Splitting at the first '=' only keeps any later '=' inside the
                            // value.
                            string[] keyValue = parameter.Split(new char[] { '=' }, 2, StringSplitOptions.None);
                            string key = keyValue[0].Trim();
                            string value = keyValue[1].Split(new char[] {';'}, StringSplitOptions.None)[0].Trim();
                            // The writer puts the logfile value before tabs and a // comment with
                            // no ';', so the value is cut at "//" and trimmed, giving e.g.
                            // "ledhost.log".
                            if(key.StartsWith("logfile"))
                            {
                                value = value.Split(new[] {"//"}, StringSplitOptions.None)[0].Trim();
                            }

                            // A later piece with the same key overwrites an earlier one. Module
                            // keys such as "mod[0].x0" are stored here too.
                            if (!key.StartsWith("//") && !string.IsNullOrEmpty(key))
                            {
                                hardwareSettings.RawValues[key] = value;
                            }
                        }
                        // Only a piece that starts with "//" at once counts as a section header,
                        // which means a whole trimmed comment line; a later piece such as " //RPM
                        // buttons" goes to the else branch and matches no key.
                        if (parameter.StartsWith("//"))
                        {
                            // Tested by substring in this order; the header text is kept as
                            // sectionName so the writer emits it again.
                            if (parameter.ToLower().Contains("panel settings"))
                            {
                                hardwareSettings.CurrentPanelConfig.sectionName = parameter;
                            }
                            else if (parameter.ToLower().Contains("general hardware settings"))
                            {
                                hardwareSettings.GeneralHardwareSettings.sectionName = parameter;
                            }
                            else if (parameter.ToLower().Contains("software settings"))
                            {
                                hardwareSettings.SoftwareSettings.sectionName = parameter;
                            }
                        }
                        else
                        {
                            // Each test is a substring match on the lowercased piece and none
                            // excludes another, while values are parsed from the original piece.
                            // int.Parse uses the current culture and floats use InvariantCulture,
                            // so "1.0" reads the same on every machine. A value that fails to
                            // parse throws, and the whole read returns null.
                            if (lowerParameter.Contains("comtyp="))
                            {
                                hardwareSettings.GeneralHardwareSettings.comtyp = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("timerscale="))
                            {
                                hardwareSettings.GeneralHardwareSettings.timerscale = float.Parse(parameter.Split('=')[1].Split(';')[0], CultureInfo.InvariantCulture);
                            }
                            if (lowerParameter.Contains("disablemot="))
                            {
                                hardwareSettings.GeneralHardwareSettings.disablemot = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("badslicemode="))
                            {
                                hardwareSettings.GeneralHardwareSettings.badslicemode = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("minsliceby="))
                            {
                                hardwareSettings.GeneralHardwareSettings.minsliceby = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("dithmode="))
                            {
                                hardwareSettings.SoftwareSettings.dithmode = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("dithresh="))
                            {
                                hardwareSettings.SoftwareSettings.dithresh = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("gammapow="))
                            {
                                hardwareSettings.SoftwareSettings.gammapow = float.Parse(parameter.Split('=')[1].Split(';')[0], CultureInfo.InvariantCulture);
                            }
                            if (lowerParameter.Contains("drawbord="))
                            {
                                hardwareSettings.SoftwareSettings.drawbord = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("rotoffs="))
                            {
                                hardwareSettings.SoftwareSettings.rotoffs = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("drawbilin="))
                            {
                                hardwareSettings.SoftwareSettings.drawbilin = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("wireframe="))
                            {
                                hardwareSettings.SoftwareSettings.wireframe = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("logfile="))
                            {
                                // Value taken up to any "//" and trimmed, for the same reason as
                                // the logfile handling for RawValues.
                                hardwareSettings.SoftwareSettings.logfile = parameter.Split('=')[1].Split(new[] {"//"}, StringSplitOptions.None)[0].Trim();
                            }
                            if (lowerParameter.Contains("model="))
                            {
                                hardwareSettings.CurrentPanelConfig.model = parameter.Split('=')[1].Split(';')[0].Trim();
                            }
                            if (lowerParameter.Contains("hub75per="))
                            {
                                hardwareSettings.CurrentPanelConfig.hub75per = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("ft_presc="))
                            {
                                hardwareSettings.CurrentPanelConfig.ft_presc = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("config="))
                            {
                                hardwareSettings.CurrentPanelConfig.config = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("offaxdist="))
                            {
                                hardwareSettings.CurrentPanelConfig.offaxdist = float.Parse(parameter.Split('=')[1].Split(';')[0], CultureInfo.InvariantCulture);
                            }
                            if (lowerParameter.Contains("xsiz="))
                            {
                                hardwareSettings.CurrentPanelConfig.xsiz = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("ysiz="))
                            {
                                hardwareSettings.CurrentPanelConfig.ysiz = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("minrpm="))
                            {
                                hardwareSettings.CurrentPanelConfig.minrpm = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("defrpm="))
                            {
                                hardwareSettings.CurrentPanelConfig.defrpm = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("maxrpm="))
                            {
                                hardwareSettings.CurrentPanelConfig.maxrpm = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }
                            if (lowerParameter.Contains("stprpm="))
                            {
                                hardwareSettings.CurrentPanelConfig.stprpm = int.Parse(parameter.Split('=')[1].Split(';')[0]);
                            }

                            // Each addfiles= line adds one entry, so repeated lines build the list
                            // in file order.
                            if (lowerParameter.Contains("addfiles="))
                            {
                                hardwareSettings.AddFiles.Add(parameter.Split('=')[1].Trim());
                            }
                        }

                        

                    }

                    // Module lines are handled after the piece loop, so their pairs end up both in
                    // RawValues and in the module list.
                    if(cleanedLine.ToLower().StartsWith("mod["))
                    {
                        var moduleParams =  cleanedLine.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        // Fields missing from the line stay 0.
                        int x0 = 0, y0 = 0, xs = 0, ys = 0, rot = 0, rbswap = 0;
                        foreach (var moduleParam in moduleParams)
                        {
                            var param = moduleParam.Split('=');
                            // The field name is the text after the first '.', e.g. "mod[1].xs"
                            // gives "xs"; the bracketed index is ignored and modules are appended
                            // in file order. A piece without '=' or '.' throws, and the read
                            // returns null.
                            var paramName = param[0].Trim().Split('.')[1];
                            var paramValue = param[1].Trim();
                            // Unknown field names are ignored.
                            switch (paramName)
                            {
                                case "x0":
                                    x0 = int.Parse(paramValue);
                                    break;
                                case "y0":
                                    y0 = int.Parse(paramValue);
                                    break;
                                case "xs":
                                    xs = int.Parse(paramValue);
                                    break;
                                case "ys":
                                    ys = int.Parse(paramValue);
                                    break;
                                case "rot":
                                    rot = int.Parse(paramValue);
                                    break;
                                case "rbswap":
                                    rbswap = int.Parse(paramValue);
                                    break;
                            }
                        }
                        hardwareSettings.CurrentPanelConfig.modules.Add(new Module(x0, y0, xs, ys, rot, rbswap));
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any failure, such as a missing file or a bad number, is only traced; callers must
            // check for null.
            Trace.WriteLine("Error reading from file " + filePath + ": " + e.Message);
            return null;
        }

        return hardwareSettings;
    }

    public bool WriteHardwareSettingsIni(string filePath, HardwareSettings settings)
    {
        string header = "[LEDHOST]";
        try
        {
            // The text is built in memory and written in one call at the end, so a failure while
            // building leaves the file untouched.
            var fileContentBuilder = new StringBuilder();
            
            fileContentBuilder.AppendLine($"{header}");
            // Name is written as is when it contains "//", else prefixed with "// ", so it stays a
            // comment and is read back as Name from the second line; an empty Name writes no line,
            // and the blank line after it then reads back as an empty Name.
            if(!string.IsNullOrEmpty(settings.Name))
            {
                if (settings.Name.Contains("//"))
                {
                    fileContentBuilder.AppendLine($"{settings.Name}");
                }
                else
                {    
                    fileContentBuilder.AppendLine($"// {settings.Name}");
                }
            }
            
            fileContentBuilder.AppendLine();
            
            fileContentBuilder.AppendLine($"\t{settings.GeneralHardwareSettings.sectionName}");
            // Lines holding floats use the InvariantCulture overload, so they print with a '.'
            // decimal point, which the reader's InvariantCulture parsing accepts; a null value
            // prints as nothing, e.g. "comtyp=;".
            fileContentBuilder.AppendLine(CultureInfo.InvariantCulture, $"comtyp={settings.GeneralHardwareSettings.comtyp}; timerscale={settings.GeneralHardwareSettings.timerscale};");
            fileContentBuilder.AppendLine($"disablemot={settings.GeneralHardwareSettings.disablemot};\t\t\t//Global motor disable");
            fileContentBuilder.AppendLine($"badslicemode={settings.GeneralHardwareSettings.badslicemode};\t\t\t//0=clear slice, 1=retain old slice (for missed packets)");
            // The explicit "\n" plus AppendLine leaves an extra blank line after this entry.
            fileContentBuilder.AppendLine($"minsliceby={settings.GeneralHardwareSettings.minsliceby};\t\t\t//<=256:bad; 288:almost works, 320:seems ok; 384:definitely safe\n");
            
            fileContentBuilder.AppendLine();
            
            fileContentBuilder.AppendLine($"\t{settings.SoftwareSettings.sectionName}");
            fileContentBuilder.AppendLine(CultureInfo.InvariantCulture, $"rotoffs={settings.SoftwareSettings.rotoffs};\t\t\t//Offset default angle in degrees (add to IR sensor)");
            fileContentBuilder.AppendLine($"dithmode={settings.SoftwareSettings.dithmode};\t\t\t//0=error diffusion (good), 1=ordered dither (crap/negligibly faster)");
            fileContentBuilder.AppendLine($"dithresh={settings.SoftwareSettings.dithresh};\t\t\t//Initial voxel density threshold (brightness)");
            fileContentBuilder.AppendLine(CultureInfo.InvariantCulture, $"gammapow={settings.SoftwareSettings.gammapow};\t\t\t//Gamma for proper color intensity (recommend 2.0)");
            fileContentBuilder.AppendLine($"drawbord={settings.SoftwareSettings.drawbord};\t\t\t//0=hide border, 1=show border");
            fileContentBuilder.AppendLine($"drawbilin={settings.SoftwareSettings.drawbilin};\t\t\t//Toggles bilinear filtering 0 = off, 1 = on. default is 1");
            fileContentBuilder.AppendLine($"wireframe={settings.SoftwareSettings.wireframe};\t\t\t//Renders meshs called through vxl_drawpol() as wireframe");
            // No ';' before the comment here; the reader cuts the logfile value at "//" instead.
            fileContentBuilder.AppendLine($"logfile={settings.SoftwareSettings.logfile}\t\t\t//Logs Ledhost.dll activity. Sets the filename - if no path supplied writes to where LedHost.dll is");
            
            fileContentBuilder.AppendLine();
            fileContentBuilder.AppendLine();
            
            fileContentBuilder.AppendLine($"\t{settings.CurrentPanelConfig.sectionName}");
            fileContentBuilder.AppendLine($"model={settings.CurrentPanelConfig.model};");
            fileContentBuilder.AppendLine(CultureInfo.InvariantCulture, $"ft_presc={settings.CurrentPanelConfig.ft_presc};\t\t\t//-1=100MHz, 2=50MHz, 4=25MHz, 6=16.67MHz, 8=12.5MHz, 10=10MHz, 12=8.33MHz, 14=7.14MHz, 16=6.25MHz");
            fileContentBuilder.AppendLine(CultureInfo.InvariantCulture, $"offaxdist={settings.CurrentPanelConfig.offaxdist}; hub75per={settings.CurrentPanelConfig.hub75per}; xsiz={settings.CurrentPanelConfig.xsiz}; ysiz={settings.CurrentPanelConfig.ysiz}; //total pixel dimensions");
            fileContentBuilder.AppendLine($"minrpm={settings.CurrentPanelConfig.minrpm}; defrpm={settings.CurrentPanelConfig.defrpm}; maxrpm={settings.CurrentPanelConfig.maxrpm}; //RPM buttons");
            fileContentBuilder.AppendLine($"config={settings.CurrentPanelConfig.config}; stprpm={settings.CurrentPanelConfig.stprpm};");
            
            // One mod[i] line per module from GetModuleConfigurations, followed by a further
            // newline from this AppendLine.
            fileContentBuilder.AppendLine($"{settings.CurrentPanelConfig.GetModuleConfigurations()}");
            fileContentBuilder.AppendLine();
            
            fileContentBuilder.AppendLine($"\t//Show media in LedHost.exe - add your models here. Can be .obj, .stl. .kv6 or .zip. * wildcard supported");
            
            foreach (var file in settings.AddFiles)
            {
                fileContentBuilder.AppendLine($"addfiles={file}");
            }

            // keep the settings read from the file that none of the lines above writes
            string written = fileContentBuilder.ToString();
            // The check runs against a snapshot taken before any raw pair is appended. Example:
            // RawValues["minrpm"] is skipped because "minrpm=" starts a line, while an unknown key
            // foo with value 3 is appended as "foo=3;".
            foreach (var (key, value) in settings.RawValues)
            {
                // The key must follow a line start, whitespace or ';', so a key "siz" does not
                // count as written by "xsiz="; matching ignores case, and Regex.Escape handles the
                // brackets and dots in module keys.
                if (!Regex.IsMatch(written, $@"(^|[\s;]){Regex.Escape(key)}=", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    fileContentBuilder.AppendLine($"{key}={value};");
                }
            }
            
            // Replaces the whole file content.
            File.WriteAllText(filePath, fileContentBuilder.ToString());
            return true;
        }
        catch (Exception e)
        {
            // Failures are traced and reported to the caller only through the false result.
            Trace.WriteLine("Error hardware Ini settings to file " + filePath + " " + e.Message);
            return false;
        }
    }
}
