using UnityEngine;

// A page of setting rows, one of which may be selected to take the input
public class SettingsPage : MonoBehaviour
{
    public void Deselect()
    {
        foreach (SettingOption option in FindObjectsOfType<SettingOption>())
        {
            if (option.settingsPage == this)
            {
                option.selected = false;
            }
        }
    }
}
