/*
 * Holds the panel profiles; UpdateSettings copies another container's list into a new one, so
 * adding or removing entries stays separate.
 */
using System.Collections.Generic;

namespace PriviLor.Models;

/// <summary>
/// The panel profiles (PanelProfiles.json).
/// </summary>
public class PanelConfigContainer
{
    public List<PanelConfigSettings> PanelConfigList { get; set; } = new();

    public void UpdateSettings(PanelConfigContainer panelConfigContainer)
    {
        PanelConfigList = new List<PanelConfigSettings>(panelConfigContainer.PanelConfigList);
    }
}
