using UnityEngine;

public class AudioSyncScale : AudioSyncer
{
    public bool setBandCount;

    public Vector3 beatScale;
    public Vector3 restScale;

    public void Update()
    {
        if (setBandCount)
        {
            audioValue = AudioPeer.instance.freqBandStereo[myBand];
        }
        audioValue = AudioPeer.instance.freqBandStereo[myBand];

        // Calculate audio value relative to band's size for normalization
        float audioKick = audioValue / filterBias;

        // Scale the object's current scale towards the audioValue(lerp between restScale and beatScale Vector3s based on calculated value
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.Lerp(restScale, beatScale, audioKick), smoothValue * Time.deltaTime);
    }
}
