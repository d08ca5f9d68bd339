/*
 * Fires its particle system whenever its band rises past a threshold, and colours it by its place
 * among its spawned siblings.
 */
using UnityEngine;

public class AudioParticle : AudioSyncer
{
    private ParticleSystem ps;

    public float triggerThreshold = 2f;

    private SphereCollider col;

    public Vector3 beatScale = Vector3.one * 2.0f;
    public Vector3 restScale = Vector3.one;

    public Gradient colourGradient;

    private void OnEnable()
    {
        ps = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Spawners call this right after Instantiate, after OnEnable has cached ps; index 3 of 8 takes
    /// the gradient at 0.375.
    /// </summary>
    public override void Initialise(int index, int maxCount)
    {
        var start = ps.main;
        start.startColor = colourGradient.Evaluate((float)index / maxCount);
    }

    public void LateUpdate()
    {
        float audioValue = 0f;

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

        float magnitude = audioValue / filterBias;

        // Play is called on every frame that the level stays above the threshold.
        if (magnitude > 0 && magnitude > triggerThreshold)
        {
            // register burst for particle system
            ps.Play();
        }
    }

    public override void OnBeat()
    {
        base.OnBeat();
        // Stopping by name before restarting lets a new beat replace a scale change that is still
        // running.
        StopCoroutine("MoveToScale");
        StartCoroutine("MoveToScale", beatScale);
    }
}
