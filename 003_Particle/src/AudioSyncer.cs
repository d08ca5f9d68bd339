using System.Collections;
using UnityEngine;

// Base of the effects that follow one band of AudioPeer's spectrum
public class AudioSyncer : MonoBehaviour
{
    public enum Channel
    {
        Stereo,
        Right,
        Left,
    }

    // Band of AudioPeer.instance.freqBand* this object follows, and from which channel
    public int myBand;
    public Channel myChannel;

    // Last value read from the band; the band value that counts as full scale (values are divided by it)
    public float audioValue;
    public float filterBias = 1f;

    // Lerp speed per second towards the audio-driven target
    public float smoothValue = 10f;

    // A beat is the band rising past filterBias, at most once every timeStep seconds;
    // MoveToScale grows in timeToBeat seconds and eases back in restSmoothTime
    public float timeStep = 0.2f;
    public float timeToBeat = 0.05f;
    public float restSmoothTime = 0.3f;

    private float beatTimer;
    private float previousKick;
    private int checkedFrame = -1;
    private bool isBeat;
    private Vector3 restingScale;

    // Spawners call this on the object they spawned as index of maxCount
    public virtual void Initialise(int index, int maxCount)
    {
    }

    public virtual void OnBeat()
    {
    }

    // Effects declare their own Update or LateUpdate, hiding one of these two; beats are looked for in the other
    private void Update()
    {
        CheckBeat();
    }

    private void LateUpdate()
    {
        CheckBeat();
    }

    private void CheckBeat()
    {
        if (checkedFrame == Time.frameCount)
        {
            return;
        }
        checkedFrame = Time.frameCount;
        beatTimer += Time.deltaTime;

        float[] bands = myChannel == Channel.Left ? AudioPeer.instance.freqBandL
            : myChannel == Channel.Right ? AudioPeer.instance.freqBandR : AudioPeer.instance.freqBandStereo;
        float kick = (myBand < bands.Length ? bands[myBand] : 0f) / filterBias;

        if (kick >= 1f && previousKick < 1f && beatTimer >= timeStep)
        {
            beatTimer = 0f;
            OnBeat();
        }
        previousKick = kick;
    }

    // Started by name on a beat: grow to target, then ease back to the scale held before the beat
    private IEnumerator MoveToScale(Vector3 target)
    {
        if (!isBeat)
        {
            restingScale = transform.localScale;
        }
        isBeat = true;

        Vector3 from = transform.localScale;
        for (float t = 0f; t < timeToBeat; t += Time.deltaTime)
        {
            transform.localScale = Vector3.Lerp(from, target, t / timeToBeat);
            yield return null;
        }
        for (float t = 0f; t < restSmoothTime; t += Time.deltaTime)
        {
            transform.localScale = Vector3.Lerp(target, restingScale, t / restSmoothTime);
            yield return null;
        }
        transform.localScale = restingScale;
        isBeat = false;
    }
}
