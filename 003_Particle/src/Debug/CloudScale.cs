/*
 * Gives each cloud a random size that picks its frequency band, then stretches it with that band's
 * level.
 */
using UnityEngine;

public class CloudScale : AudioSyncer
{
    public bool setBandCount;
    public Vector3 beatScale;
    public Vector3 restScale;

    void Start()
    {

        float minScale = 0.25f;
        float maxScale = 0.6f;

        float rndScale = Random.Range(minScale, maxScale);
        float scalePercent = Mathf.InverseLerp(minScale, maxScale, rndScale);

        // Size maps to band in reverse: with eight bands, scale 0.6 gives band 0 and 0.25 gives
        // band 7.
        myBand = Mathf.RoundToInt(Mathf.Lerp(AudioPeer.instance.freqBandStereo.Length - 1, 0f, scalePercent));

        // Larger clouds listen to lower bands; set rest and beat scale from the random size
        restScale = rndScale * Vector3.one;
        // The beat shape stretches height 2.5 times but width only 1.25 times.
        beatScale = new Vector3(restScale.x * 1.25f, restScale.y * 2.5f, restScale.z * 1.25f);
    }

    public void Update()
    {
        // myBand must lie inside the chosen channel's array, yet Start sizes it from the stereo
        // array only.
        switch (myChannel)
        {
            case Channel.Stereo:
                audioValue = AudioPeer.instance.freqBandStereo[myBand];
                break;
            case Channel.Right:
                audioValue = AudioPeer.instance.freqBandR[myBand];
                break;
            case Channel.Left:
                audioValue = AudioPeer.instance.freqBandL[myBand];
                break;
        }

        //  Each frame, move transform.localScale towards the rest/beat blend with damping
        float magnitude = audioValue / filterBias;
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.Lerp(restScale, beatScale, magnitude), smoothValue * Time.deltaTime);
    }
}
