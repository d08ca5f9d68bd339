/*
 * Launches FireworkTrail children from this object when the summed spectrum in its sample range
 * jumps sharply, then waits out a cooldown. Update picks a gradient colour each frame and calls
 * ShootParticles once the cooldown has run out. Louder audio makes the cooldown run out faster.
 * Trails that have already been destroyed compare equal to null in Unity, so each frame drops them
 * from the list.
 */
using Assets.Scripts.ReactiveEffects.Base;
using System.Collections.Generic;
using UnityEngine;

public class ReactiveFirework : VisualizationEffectBase
{
    public FireworkTrail particlePrefab;
    public float threshold = 1f;
    private float cooldownMax = 1.5f;
    public ParticleSystem explodePrefab;
    private float cooldown;
    public Gradient colourGradient;
    float previousAudioValue;


    private List<FireworkTrail> activeParticles = new List<FireworkTrail>();

    public float multi = 0.2f;
    public float launchSpeed = 10;

    private Color myColour;
    public void Start()
    {
        base.Start();
        myColour.a = 255f;
    }

    void Update()
    {
        // Time-based offset in [-1, 0): half the elapsed time times AudioSampleIndex, wrapped by %
        // 1, minus 1.
        float gradOffset = ((Time.time / 2f) * (AudioSampleIndex) % 1f) - 1f;
        myColour = colourGradient.Evaluate(AudioSampleIndex / (float)(endSampleIndex) + Mathf.Sqrt(this.LoopbackAudio.PostScaledEnergy * 0.2f) +gradOffset);
        float[] spectrumData = this.LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);

        if (cooldown<=0)
        ShootParticles(spectrumData);
        // On top of elapsed time, the cooldown also drops by the overall energy and this effect's
        // own sample, so louder audio shortens the wait.
        cooldown -= Time.deltaTime + this.LoopbackAudio.PostScaledEnergy * 0.05f + spectrumData[AudioSampleIndex] * 0.25f;

        // Clean up null references in the list
        activeParticles.RemoveAll(p => p == null);
    }



    void ShootParticles(float[] spectrumData)
    {
        float totalAmplitude = 0f;
        for (int i = startSampleIndex; i <= endSampleIndex && i < spectrumData.Length; i++)
        {
            totalAmplitude += spectrumData[i];
        }
        float aveAmplitude = totalAmplitude / (endSampleIndex - startSampleIndex + 1); // Normalize
        // Fires only when two conditions hold: the total has changed by more than the scaled
        // threshold since the last check, and the average exceeds multi times the overall energy.
        // previousAudioValue only updates while the cooldown has run out. Lerp then clamps the
        // speed between 0 and launchSpeed.
        if (Mathf.Abs(totalAmplitude - previousAudioValue) > threshold * AudioControls.instance.globalAmplificationModifier * visualiserAmpMod && aveAmplitude >(this.LoopbackAudio.PostScaledEnergy * multi))
        {

            FireworkTrail instance = Instantiate<FireworkTrail>(particlePrefab, transform.position, Quaternion.identity, transform);
            instance.myColour = myColour;
            instance.speed = Mathf.Lerp(0, launchSpeed, aveAmplitude- this.LoopbackAudio.PostScaledEnergy);
            activeParticles.Add(instance); // Add to the list
            cooldown = cooldownMax;
        }
        previousAudioValue = totalAmplitude;
    }
    /// <summary>
    /// Spawned trails are parented to this transform, so destroying the children removes all of
    /// them when the effect is disabled.
    /// </summary>
    void OnDisable()
    {
        // Loop through all child transforms of this GameObject
        foreach (Transform child in transform)
        {
            // Destroy each child GameObject
            Destroy(child.gameObject);
        }
    }
    public void OnBeat()
    {

    }
}
