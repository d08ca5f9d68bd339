/*
 * Launches firework rockets when the audio level of its band and channel reaches threshold, and
 * detonates some of them on beats. Update tries to fire whenever the cooldown has run out or no
 * rockets are alive, and a successful launch resets the cooldown. Launched rockets are kept in a
 * list that is pruned each frame once they have been destroyed. Initialise gives the launcher a
 * colour from its position in the spawned set.
 */
using Assets.Scripts.ReactiveEffects.Base;
using System.Collections.Generic;
using UnityEngine;

public class FireworkLauncher : AudioSyncer
{
    public float threshold = 1f;
    private float cooldownMax = 1.5f;
    public FireworkTrail particlePrefab;
    public ParticleSystem explodePrefab;

    private float cooldown = 0f;

    public Gradient colourGradient;

    private Color myColour;

    private List<FireworkTrail> activeParticles = new List<FireworkTrail>();

    void Awake()
    {
    }

    public override void Initialise(int index, int maxCount)
    {
        // The float cast avoids integer division, so index 2 of maxCount 8 samples the gradient at
        // 0.25.
        myColour = colourGradient.Evaluate((float)index / maxCount);
    }

    // Update is called once per frame
    void Update()
    {
        // With no live rockets this checks the audio every frame, whatever the cooldown.
        if(cooldown <= 0 || activeParticles.Count == 0)
        {
            ShootParticles();
        }

        cooldown -= Time.deltaTime;

        // Iterates backwards so RemoveAt does not skip entries; destroyed Unity objects compare
        // equal to null.
        for (int i = activeParticles.Count - 1; i >= 0; i--)
        {
            if (activeParticles[i] == null)
            {
                activeParticles.RemoveAt(i);
            }
        }
    }

    private void ShootParticles()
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

        if (audioValue >= threshold)
        {
            // Instantiate and play the particle system
            var particle = Instantiate(particlePrefab, transform.position, Quaternion.identity);

            particle.myColour = myColour;

            // With audioValue 5 and threshold 1 this gives 3 + [0,1] + 2, so a speed between 5 and
            // 6.
            particle.speed = 3f + Random.Range(0f, 1f) + Mathf.Sqrt(audioValue - threshold);

            activeParticles.Add(particle);

            cooldown = cooldownMax;
        }
    }

    public override void OnBeat()
    {
        foreach (var particle in activeParticles)
        {
            // Rockets whose speed still exceeds their age are skipped half the time; any others
            // always explode.
            if(particle.speed - particle.timeAlive > 0f && Random.Range(0f, 1f) > 0.5f)
            {
                continue;
            }

            var exploded = Instantiate(explodePrefab, particle.transform.position, Quaternion.identity);

            // Keeps the explosion until its emission time plus its longest particle lifetime have
            // passed.
            Destroy(exploded.gameObject, exploded.main.duration + exploded.main.startLifetime.constantMax);

            Destroy(particle.gameObject);
        }
    }
}
