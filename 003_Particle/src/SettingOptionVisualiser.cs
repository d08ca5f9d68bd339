/*
 * Lets the player switch visualisers on and off from a paged list of four rows. It stores the
 * on/off states in PlayerPrefs as a string of T and F, and restores them on revert.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingOptionVisualiser : SettingOption
{
    public int currentIndex;
    public string currentValue;

    public string previousSavedValue;

    public List<GameObject> options;

    public List<GameObject> visualisers;

    public List<bool> enabledArray;

    public int scrollPage = 0;

    // Start is called before the first frame update
    void Start()
    {
    }


    public string GetStringCode()
    {
        // One letter per entry, so [on, off, on] becomes "TFT".
        string code = "";

        for (int i = 0; i < enabledArray.Count; i++)
        {
            if (enabledArray[i])
            {
                code += "T";
            }
            else
            {
                code += "F";
            }
        }

        return code;
    }

    public void LoadFromPlayerPrefs()
    {
        // With nothing saved, every entry defaults to on; a shorter saved code leaves the
        // remaining entries unchanged.
        string savedCode = PlayerPrefs.GetString("SettingCode", new string('T', enabledArray.Count));
        for (int i = 0; i < savedCode.Length && i < enabledArray.Count; i++)
        {
            enabledArray[i] = savedCode[i] == 'T';
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!selected)
            return;

        for (int i = 0; i < options.Count; i++)
        {
            // Only the row under the cursor shows its options object.
            options[i].SetActive(i == currentIndex);
        }
    }

    public override void ReceiveInput(float xAxis, float yAxis, bool input1Down, bool input2Down)
    {
        base.ReceiveInput(xAxis, yAxis, input1Down, input2Down);

        if (yAxis > 0.33f)
        {
            currentIndex++;
            if (currentIndex >= 4)
            {
                currentIndex = 0;
                scrollPage++;
                // Moving past row 3 wraps to the next page. With 10 visualisers there are three
                // pages, so page 2 wraps back to page 0.
                if (scrollPage >= Mathf.CeilToInt(visualisers.Count / 4f))
                {
                    scrollPage = 0;
                }
            }
        }
        else if (yAxis < -0.33f)
        {
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = 3;
                scrollPage--;
                if(scrollPage < 0)
                {
                    scrollPage = Mathf.CeilToInt(visualisers.Count / 4f) - 1;
                }
            }
        }

        // The toggle only acts on real entries: page 2, row 3 is entry 11, which is ignored when
        // there are 10.
        if (Mathf.Abs(xAxis) > 0.33f && (scrollPage * 4) + currentIndex < enabledArray.Count)
        {
            int enabledIndex = (scrollPage * 4) + currentIndex;
            enabledArray[enabledIndex] = !enabledArray[enabledIndex];
        }
    }

    public override void ConfirmChange()
    {
        base.ConfirmChange();

        string code = GetStringCode();
        PlayerPrefs.SetString("SettingCode", code);


        previousSavedValue = currentValue;

        settingsPage.Deselect();
    }

    public override void RevertChange()
    {
        base.RevertChange();

        currentValue = previousSavedValue;
        // Re-reading the saved code undoes any toggles that were not confirmed.
        LoadFromPlayerPrefs();
        settingsPage.Deselect();
    }
}
