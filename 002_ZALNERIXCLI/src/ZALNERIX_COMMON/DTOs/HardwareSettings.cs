/*
 * Holds the in-memory form of the host settings file: HardwareSettings groups a panel profile,
 * general hardware and software sections, extra file entries and the raw key=value pairs read from
 * the file. Each section keeps its header comment in sectionName and holds nullable values with
 * defaults, and the ToString methods render them for display. PanelConfigSettings copies another
 * profile by reflection over its writable properties and deep-copies its module list, which
 * UpdateAllHardwareSettings relies on when taking over another settings object.
 */
using System.Text;

namespace ZALNERIX_Common.DTOs;

public class HardwareSettings
{
    /// <summary>
    /// Header comment line of the file; the service reads it from the file's second line and writes
    /// it back with a "// " prefix when it holds no "//".
    /// </summary>
    public string Name = "// ZALNERIX Host Settings File";
    public PanelConfigSettings CurrentPanelConfig { get; set; } = new PanelConfigSettings();

    /// <summary>
    /// No public setter, so only code inside this class replaces this object; other code edits its
    /// fields in place.
    /// </summary>
    private GeneralHardwareSettings generalHardwareSettings = new ();
    public GeneralHardwareSettings GeneralHardwareSettings
    {
        get { return generalHardwareSettings; }
    }

    private SoftwareSettings softwareSettings = new ();
    public SoftwareSettings SoftwareSettings
    {
        get { return softwareSettings; }
        set { softwareSettings = value; }
    }

    /// <summary>
    /// One entry per addfiles= line, in file order, written back one per line.
    /// </summary>
    public List<string> AddFiles { get; set; } = new List<string>();

    /// <summary>
    /// Every key=value pair found in the file, keyed as written (e.g. "minrpm" or "mod[0].x0"); the
    /// writer appends the ones its fixed lines did not already emit.
    /// </summary>
    public Dictionary<string, string> RawValues { get; set; } = new ();

    /// <summary>
    /// Takes every value of the given settings: the panel profile, files and raw values as copies,
    /// the general and software settings as the same objects (the pages replace those whole).
    /// </summary>
    public void UpdateAllHardwareSettings(HardwareSettings? hardwareSettings)
    {
        // Without the self check, CurrentPanelConfig would be replaced by an empty profile before
        // it is read as the copy source.
        if (hardwareSettings == null || hardwareSettings == this)
            return;
        Name = hardwareSettings.Name;
        CurrentPanelConfig = new PanelConfigSettings();
        CurrentPanelConfig.UpdateSettings(hardwareSettings.CurrentPanelConfig);
        generalHardwareSettings = hardwareSettings.GeneralHardwareSettings;
        softwareSettings = hardwareSettings.SoftwareSettings;
        AddFiles = new List<string>(hardwareSettings.AddFiles);
        RawValues = new Dictionary<string, string>(hardwareSettings.RawValues);
    }
}


/// <summary>
/// One module entry of six integer fields; ToString prints it under index 0, and
/// PanelConfigSettings.GetModuleConfigurations rewrites that index.
/// </summary>
public class Module
{
    public int x0 { get; set; }
    public int y0 { get; set; }
    public int xs { get; set; }
    public int ys { get; set; }
    public int rot { get; set; }
    public int rbswap { get; set; }

    public Module(int x0, int y0, int xs, int ys, int rot, int rbswap)
    {
        this.x0 = x0;
        this.y0 = y0;
        this.xs = xs;
        this.ys = ys;
        this.rot = rot;
        this.rbswap = rbswap;
    }

    public override string ToString()
    {
        // Matches the mod[n].field=value; form that the service parses, with a ';' after every
        // field.
        return $"mod[0].x0={x0}; mod[0].y0={y0}; mod[0].xs={xs}; mod[0].ys={ys}; mod[0].rot={rot}; mod[0].rbswap={rbswap};";
    }

    
}

/// <summary>
/// Panel profile; every value is nullable, and a null value is written as nothing after its '='.
/// </summary>
public class PanelConfigSettings
{
    public string sectionName { get; set; } = "// Panel Profile Settings:";
    public string model { get; set; } = "VX2";
    public int? ft_presc { get; set; } = -1;
    public int? hub75per { get; set; } = 8;
    public int? config { get; set; } = 1;
    public float? offaxdist { get; set; } = -9.5f;
    public int? xsiz { get; set; } = 128;
    public int? ysiz { get; set; } = 128;
    public int? minrpm { get; set; } = 100;
    public int? defrpm { get; set; } = 900;
    public int? maxrpm { get; set; } = 900;
    public int? stprpm { get; set; } = 50;
    
    /// <summary>
    /// modules has no setter, so the reflection copy skips it and UpdateSettings fills this list by
    /// hand.
    /// </summary>
    private List<Module> _modules = new ();
    public List<Module> modules { get { return _modules; } }
    
    /// <summary>
    /// Returns a string that represents the module configurations.
    /// </summary>
    public string GetModuleConfigurations()
    {
        var moduleConfigurations = new StringBuilder();
        for (int i = 0; i < modules.Count; i++)
        {
            // Example: the third module prints mod[0].x0=... and becomes mod[2].x0=...; each
            // module gets its own line.
            moduleConfigurations.AppendLine(modules[i].ToString().Replace("mod[0]", $"mod[{i}]"));
        }
        return moduleConfigurations.ToString();
    }

    public void SetDefault()
    {
        // A fresh instance has the initializer defaults and an empty module list, so this also
        // removes every module.
        UpdateSettings(new PanelConfigSettings());
    }

    /// <summary>
    /// Takes every value of the given profile; [null] leaves this one as it is.
    /// </summary>
    public void UpdateSettings(PanelConfigSettings? panelConfigSettings)
    {
        // Copying from itself would clear the source list before AddRange reads it, leaving no
        // modules.
        if (panelConfigSettings == null || panelConfigSettings == this)
            return;
        // Copies every public property with a setter, including sectionName and model, so a
        // settable property added to this class is copied with no further code.
        foreach (var property in typeof(PanelConfigSettings).GetProperties().Where(p => p.CanWrite))
            property.SetValue(this, property.GetValue(panelConfigSettings));
        _modules.Clear();
        // New Module objects are built, so later edits to either profile's modules do not reach
        // the other.
        _modules.AddRange(panelConfigSettings.modules.Select(m => new Module(m.x0, m.y0, m.xs, m.ys, m.rot, m.rbswap)));
    }
    
    public override string ToString()
    {
        var str = new StringBuilder();
        str.AppendLine($"Section Name: {sectionName}");
        str.AppendLine($"Model: {model}");
        str.AppendLine($"FT Prescaler: {ft_presc}");
        str.AppendLine($"Hub75 Per: {hub75per}");
        str.AppendLine($"Config: {config}");
        str.AppendLine($"Off-Axis Distance: {offaxdist}");
        str.AppendLine($"X Size: {xsiz}");
        str.AppendLine($"Y Size: {ysiz}");
        str.AppendLine($"Min RPM: {minrpm}");
        str.AppendLine($"Default RPM: {defrpm}");
        str.AppendLine($"Max RPM: {maxrpm}");
        str.AppendLine($"Step RPM: {stprpm}");
        str.AppendLine($"Modules:");
        str.AppendLine($"{GetModuleConfigurations()}");
        return str.ToString();
    }
   
}

public class GeneralHardwareSettings
{
        public string sectionName { get; set; } = "// General Hardware Settings:";
        public int? comtyp { get; set; } = 0;
        public float? timerscale { get; set; } = 1.0f;
        public int? disablemot { get; set; } = 0;
        public int? minsliceby { get; set; } = 384;
        public int? badslicemode { get; set; } = 0;
        
        public override string ToString()
        {
            var str = new StringBuilder();
            str.AppendLine($"Section Name: {sectionName}");
            str.AppendLine($"Minimum Slice Size (in bytes): {minsliceby}");
            str.AppendLine($"Disable Motor: {disablemot}");
            str.AppendLine($"Bad Slice Mode: {badslicemode}");
            return str.ToString();
        }
}

public class SoftwareSettings
{
    public string sectionName { get; set; } = "// Software Settings:";
    public int? rotoffs { get; set; } = 0;
    public int? dithmode { get; set; } = 0;
    public int? dithresh { get; set; } = 64;
    public float? gammapow { get; set; } = 2.0f;
    public int? drawbord { get; set; } = 1;
    public int? drawbilin { get; set; } = 1;
    public int? wireframe { get; set; } = 0;
    public string logfile { get; set; } = "ledhost.log";
    
    public override string ToString()
    {
        var str = new StringBuilder();
        str.AppendLine($"Section Name: {sectionName}");
        str.AppendLine($"Rotational Offset: {rotoffs}");
        str.AppendLine($"Dithering Mode: {dithmode}");
        str.AppendLine($"Dithering Threshold: {dithresh}");
        str.AppendLine($"Gamma Power: {gammapow}");
        str.AppendLine($"Draw Border: {drawbord}");
        str.AppendLine($"Bilinear Filtering: {drawbilin}");
        str.AppendLine($"Wireframe Mode: {wireframe}");
        str.AppendLine($"Log File: {logfile}");
        return str.ToString();
    }
}
