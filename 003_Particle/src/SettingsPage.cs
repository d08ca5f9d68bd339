using UnityEngine;

// A page of setting rows, one of which may be selected to take the input
public class SettingsPage : MonoBehaviour
{
    private SettingOption selectedOption;

    public void Select(SettingOption option)
    {
        Deselect();
        selectedOption = option;
        option.selected = true;
    }

    public void Deselect()
    {
        if (selectedOption != null)
        {
            selectedOption.selected = false;
        }
        selectedOption = null;
    }
}
