using UnityEngine;

// The analyser the AudioSyncer effects read: the spectrum of the AudioSource beside it, left and right,
// grouped into objectCount bands that widen towards the treble
[RequireComponent(typeof(AudioSource))]
public class AudioPeer : MonoBehaviour
{
    public static AudioPeer instance;

    // Spectrum bins read per channel (a power of two, 64 to 8192)
    public int spectrumSize = 512;

    [SerializeField] private int bandCount = 8;

    // Summed spectrum amplitude of each band
    public float[] freqBandStereo;
    public float[] freqBandR;
    public float[] freqBandL;

    private AudioSource audioSource;
    private float[] spectrumL;
    private float[] spectrumR;

    // Number of bands; the band arrays always have this length
    public int objectCount
    {
        get { return bandCount; }
        set
        {
            bandCount = value;
            System.Array.Resize(ref freqBandStereo, value);
            System.Array.Resize(ref freqBandR, value);
            System.Array.Resize(ref freqBandL, value);
        }
    }

    private void Awake()
    {
        instance = this;
        audioSource = GetComponent<AudioSource>();
        objectCount = bandCount;
    }

    private void Update()
    {
        if (spectrumL == null || spectrumL.Length != spectrumSize)
        {
            spectrumL = new float[spectrumSize];
            spectrumR = new float[spectrumSize];
        }
        audioSource.GetSpectrumData(spectrumL, 0, FFTWindow.Blackman);
        audioSource.GetSpectrumData(spectrumR, 1, FFTWindow.Blackman);

        for (int band = 0; band < bandCount; band++)
        {
            float left = 0f;
            float right = 0f;
            for (int i = FirstBin(band); i < Mathf.Max(FirstBin(band) + 1, FirstBin(band + 1)) && i < spectrumSize; i++)
            {
                left += spectrumL[i];
                right += spectrumR[i];
            }
            freqBandL[band] = left;
            freqBandR[band] = right;
            freqBandStereo[band] = (left + right) / 2f;
        }
    }

    // Bands split bins 1 to spectrumSize evenly on a logarithmic scale (bin 0 is the constant part)
    private int FirstBin(int band)
    {
        return Mathf.FloorToInt(Mathf.Pow(spectrumSize, (float)band / bandCount));
    }
}
