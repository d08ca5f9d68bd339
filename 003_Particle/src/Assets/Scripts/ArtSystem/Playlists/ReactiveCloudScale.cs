/*
 * Each frame, eases the object's scale toward a size between a random rest size and beatScale,
 * chosen by the average loudness of a range of spectrum samples.
 */
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

public class ReactiveCloudScale : VisualizationEffectBase
{
    public bool setBandCount;
    public Vector3 beatScale;
    public Vector3 restScale;
    int myBand;


    void Start()
    {
        base.Start();
        

        float minLimit = 0.25f;
        float maxLimit = 0.6f;
        // Each instance gets its own uniform rest size between 0.25 and 0.6.
        float randomValue = UnityEngine.Random.Range(minLimit, maxLimit);
        float lerpedValue = Mathf.InverseLerp(minLimit, maxLimit, randomValue);

        restScale = randomValue * Vector3.one;
    }

    public void Update()
    {
        
    // Access all the spectrum data across all bands
    float[] spectrumData = this.LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);

        float totalAmplitude = 0f;
        for (int i = startSampleIndex; i <= endSampleIndex && i < spectrumData.Length; i++)
        {
            totalAmplitude += spectrumData[i];
        }
        // Example: indices 2 to 5 summing 0.8 give 0.8 / 4 = 0.2.
        totalAmplitude /= (endSampleIndex - startSampleIndex + 1); // Normalize

        // Scale the clouds according to total amplitude
        float currValue = totalAmplitude * visualiserAmpMod;

        // Vector3.Lerp clamps t to 0..1, so loudness above 1 stays at beatScale. The outer lerp
        // moves the scale a damping * deltaTime fraction of the way each frame.
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.Lerp(restScale, beatScale, currValue), damping * Time.deltaTime);
    }
}
