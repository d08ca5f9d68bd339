/*
 * Recolours every material on this object from the shared AudioControls palette, and repaints
 * whenever AudioControls raises OnUpdateColours.
 */
using System.Collections;
using UnityEngine;

public class ColourOverride : MonoBehaviour
{
    Material[] materials;
    public int myColourOffset;
    void Start()
    {
        materials = GetComponent<Renderer>().materials;
        

    }
    void OnEnable()
    {
        StartCoroutine(WaitForFrame());
    }
    void OnDisable()
    {
        AudioControls.instance.OnUpdateColours -= SetColour;
    }
    /// <summary>
    /// Waiting until the end of the frame lets Start, which runs after OnEnable, fill materials
    /// before SetColour reads it.
    /// </summary>
    IEnumerator WaitForFrame()
    {
        yield return new WaitForEndOfFrame();
        SetColour();
        AudioControls.instance.OnUpdateColours += SetColour;
    }

    public void SetColour()
    {
        for (int i = 0; i < materials.Length; i++)
        {

            // Example index: colourOffset 2, material 1, visualizer 3 and myColourOffset 0 with
            // four colours gives 6 % 4 = 2.
            int colourIndex = (AudioControls.instance.colourOffset + i + AudioControls.instance.currentVisualizer + myColourOffset) % (AudioControls.instance.globalColors.Length);

            materials[i].color = AudioControls.instance.globalColors[colourIndex];
        }
    }
}
