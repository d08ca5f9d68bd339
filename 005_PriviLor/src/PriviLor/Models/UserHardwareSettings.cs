namespace PriviLor.Models;

/// <summary>
/// The Hardware page's view of the software settings: dither mode, border and table indices instead of raw values.
/// </summary>
public class UserHardwareSettings
{
    public int ditherMode;
    public int ditherThresholdIndex;
    public int drawBorder;
    public int gammaThresholdIndex;

    // The settings this was made from, so the ones the page does not show are kept
    private readonly SoftwareSettings _source;

    public UserHardwareSettings(SoftwareSettings source)
    {
        _source = source;
        ditherMode = source.dithmode ?? 0;
        ditherThresholdIndex = ThresholdTables.NearestIndex(ThresholdTables.DitherThresholdTable, source.dithresh ?? 64);
        drawBorder = source.drawbord ?? 1;
        gammaThresholdIndex = ThresholdTables.NearestIndex(ThresholdTables.GammaThresholdTable, source.gammapow ?? 2.0f);
    }

    public SoftwareSettings ToSoftwareSettings()
    {
        return new SoftwareSettings
        {
            sectionName = _source.sectionName,
            rotoffs = _source.rotoffs,
            drawbilin = _source.drawbilin,
            wireframe = _source.wireframe,
            logfile = _source.logfile,
            dithmode = ditherMode,
            dithresh = ThresholdTables.DitherThresholdTable[ditherThresholdIndex],
            gammapow = ThresholdTables.GammaThresholdTable[gammaThresholdIndex],
            drawbord = drawBorder
        };
    }
}

public static class SoftwareSettingsExtensions
{
    public static UserHardwareSettings ToUserHardwareSettings(this SoftwareSettings softwareSettings) => new(softwareSettings);
}
