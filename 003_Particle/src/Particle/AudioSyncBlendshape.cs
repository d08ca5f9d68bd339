using UnityEngine;

public class AudioSyncBlendshape : AudioSyncer
{
    public float visibilityThreshold = -1f;

    public float beatValue = 100f;

    public SkinnedMeshRenderer skinnedMeshRenderer;
    public int blendShapeIndex;

    public float restValue;

    private void Update()
    {
        // Fetch audio value based on the passed in Channel
        float sample = 0.0f;

        switch (myChannel)
        {
            case Channel.Stereo:
                sample = AudioPeer.instance.freqBandStereo[myBand];
                break;

            case Channel.Right:
                sample = AudioPeer.instance.freqBandR[myBand];
                break;

            case Channel.Left:
                sample = AudioPeer.instance.freqBandL[myBand];
                break;
        }

        // Calculate audio value relative to band's size for normalization
        float audioValue = sample / filterBias;

        // If the value for the object(variable affected) is greater than specified visibilityThreshold enable the object to be visible
        // Smoothly decrease object value to rest value
        float value = Mathf.Lerp(skinnedMeshRenderer.GetBlendShapeWeight(blendShapeIndex), Mathf.Lerp(restValue, beatValue, audioValue), smoothValue * Time.deltaTime);

        if (value < visibilityThreshold)
        {
            skinnedMeshRenderer.enabled = false;
        }
        else
        {
            skinnedMeshRenderer.enabled = true;
            skinnedMeshRenderer.SetBlendShapeWeight(blendShapeIndex, value);
        }
    }
}
