using UnityEngine;

// A row of a settings page: while selected it takes the stick and the two buttons;
// button 1 confirms the change, button 2 reverts it
public class SettingOption : MonoBehaviour
{
    public bool selected;

    public SettingsPage settingsPage;

    protected virtual void Update()
    {
    }

    public virtual void ReceiveInput(float xAxis, float yAxis, bool input1Down, bool input2Down)
    {
        if (input1Down)
        {
            ConfirmChange();
        }
        else if (input2Down)
        {
            RevertChange();
        }
    }

    public virtual void ConfirmChange()
    {
    }

    public virtual void RevertChange()
    {
    }
}
