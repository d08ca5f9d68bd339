using System;
using UnityEngine;

// The settings the visualisers share: global amplification, the colour palette and which visualiser is showing
public class AudioControls : MonoBehaviour
{
    public static AudioControls instance;

    public float globalAmplificationModifier = 1f;

    [SerializeField] private Color[] palette;
    [SerializeField] private int paletteOffset;
    [SerializeField] private int visualizer;

    // Raised whenever the palette, its offset or the visualiser changes
    public event Action OnUpdateColours;

    public Color[] globalColors
    {
        get { return palette; }
        set { palette = value; OnUpdateColours?.Invoke(); }
    }

    public int colourOffset
    {
        get { return paletteOffset; }
        set { paletteOffset = value; OnUpdateColours?.Invoke(); }
    }

    public int currentVisualizer
    {
        get { return visualizer; }
        set { visualizer = value; OnUpdateColours?.Invoke(); }
    }

    private void Awake()
    {
        instance = this;
    }
}
