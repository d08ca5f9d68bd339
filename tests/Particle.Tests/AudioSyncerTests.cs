/*
 * Drives the example's AudioPeer and AudioSyncer scripts through the Host and Scenes helpers: each
 * test builds a scene from a synthetic clip or a Scenes preset, steps the player loop for a set
 * time, then reads bands, beat counts, transforms, colours or meshes. Tests that compare levels
 * call a Scenes builder once per level inside a Select and collect the readings, so every reading
 * comes from its own scene. Fields are set after the scene is built and before the run that is
 * measured, so the run sees them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one player per process: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The AudioPeer / AudioSyncer effects in the example's scenes, on the stand-in player loop. The scenes' tones land in
// AudioPeer's bands 1 (and 2), 3 and 5 of 8.
public class AudioSyncerTests
{
    /// <summary>
    /// Levels passed to the Scenes builders; Loud is forty times Quiet, so an effect with a
    /// threshold between them shows in one case and not in the other.
    /// </summary>
    private const float Quiet = 0.02f;
    private const float Loud = 0.8f;

    /// <summary>
    /// Counts OnBeat calls, so a test can see how often AudioSyncer decides a beat happened without
    /// any visual side effect.
    /// </summary>
    private class BeatCounter : AudioSyncer
    {
        public int beats;

        public override void OnBeat() => beats++;
    }

    /// <summary>
    /// Compares colours by their text form rather than by exact float equality.
    /// </summary>
    private static string Text(Color c) => c.ToString();

    // a second of a 700 Hz tone on the left channel, silence on the right
    private static AudioClip LeftOnly()
    {
        // 48000 frames of 2 channels at 48000 Hz is one second, and the interleaved data needs
        // 96000 samples.
        var clip = AudioClip.Create("left only", 48000, 2, 48000, false);
        // Even indices are the left channel and odd the right; i / 2 is the frame index, so frame
        // n on the left is 0.5 · sin(2π · 700 · n / 48000).
        clip.SetData(Enumerable.Range(0, 96000).Select(i => i % 2 == 0 ? 0.5f * Mathf.Sin(2f * Mathf.PI * 700f * (i / 2) / 48000f) : 0f).ToArray(), 0);
        return clip;
    }

    [Fact]
    public void AudioPeerGroupsEachChannelIntoObjectCountBands()
    {
        Host.NewScene(LeftOnly());
        // Set before the first run, so the first update already splits the spectrum into 12 bands.
        AudioPeer.instance.objectCount = 12;
        Host.Run(0.1f);

        AudioPeer peer = AudioPeer.instance;
        Assert.All(new[] { peer.freqBandL, peer.freqBandR, peer.freqBandStereo }, bands => Assert.Equal(12, bands.Length));
        // With 12 bands the 700 Hz tone is expected to peak in band 5 of the left channel.
        Assert.Equal(5, System.Array.IndexOf(peer.freqBandL, peer.freqBandL.Max()));
        Assert.True(peer.freqBandL[5] > 0.5f, $"band 5 {peer.freqBandL[5]}");
        // The right channel is silent, so the stereo band is expected to be half the left one, as
        // an average of the two channels would give.
        Assert.Equal(peer.freqBandL[5] / 2f, peer.freqBandStereo[5], 3);
        Assert.All(peer.freqBandR, v => Assert.Equal(0f, v));
    }

    [Fact]
    public void BeatFiresWhenTheBandRisesPastFilterBiasAtMostOnceATimeStep()
    {
        Host.NewScene(Scenes.Chord(Loud, 4f));
        // Three counters: band 3 with a 0.2 s time step, band 3 with 0.6 s, and band 4, which no
        // tone reaches; the tuple fills myBand and timeStep.
        var counters = new[] { (3, 0.2f), (3, 0.6f), (4, 0.2f) }.Select(c => Host.Spawn<BeatCounter>("Beats", b =>
        {
            (b.myBand, b.timeStep) = c;
            b.filterBias = 0.3f;
        })).ToList();
        Host.Run(2f);

        // Over 2 s a 0.2 s step allows at most about 10 beats and a 0.6 s step about 3; the test
        // expects 7 and 2, and none on the silent band 4.
        Assert.Equal(new[] { 7, 2, 0 }, counters.Select(c => c.beats));
    }

    [Fact]
    public void SpawnersPlaceFaceAndBandTheirPrefabs()
    {
        Component[] spawners = Scenes.Spawners(Loud);
        // The children are collected before the run, so they must already exist when the scene is
        // built.
        var children = spawners.Select(s => s.transform.Cast<Transform>().ToList()).ToList();
        Host.Run(0.5f);

        Assert.Equal(8, AudioPeer.instance.objectCount);
        Assert.Equal(Enumerable.Range(0, 8), children[0].Select(t => t.GetComponent<AudioSyncer>().myBand));
        // The first spawner's 8 children sit on a circle of radius 5 at height 2, each facing the
        // point (0, 2, 0).
        Assert.All(children[0], t =>
        {
            Assert.Equal(2f, t.position.y, 4);
            Assert.Equal(5f, new Vector3(t.position.x, 0f, t.position.z).magnitude, 4);
            Assert.Equal(0f, (t.forward - (new Vector3(0f, 2f, 0f) - t.position).normalized).magnitude, 3);
        });
        Assert.Equal(Enumerable.Range(0, 6), children[1].Select(t => t.GetComponent<AudioSyncer>().myBand));
        // The second spawner's 6 children run in a line from (-2, 0, -1) to (2, 0, 1).
        Assert.Equal("(-2.00, 0.00, -1.00) (2.00, 0.00, 1.00)", $"{children[1][0].position} {children[1][5].position}");
        Assert.Equal(new[] { -6f, -2f, 2f, 6f }, children[2].Select(t => t.position.x));
        Assert.Equal(new[] { 4, 5, 6, 7 }, children[2].Select(t => t.GetComponent<AudioSyncer>().myBand));
        // The third spawner's children, 4 apart in x, take bands 4 to 7; only band 5 carries a
        // tone, so only the second child grows to about 4 while the rest stay at 1.
        Assert.Equal(new[] { 1, 4, 1, 1 }, children[2].Select(t => Mathf.RoundToInt(t.localScale.y)));
    }

    [Fact]
    public void ScrollSpawnerScrollsItsObjectsAndReplacesThosePastTheRespawnDistance()
    {
        ScrollSpawner scroll = Scenes.Scroll();
        // One frame is run first so the scroller has made its objects before they are collected.
        Host.Run(Host.FrameTime);
        var first = scroll.transform.Cast<Transform>().ToList();
        var start = first.Select(t => t.position).ToList();
        Host.Run(0.5f);

        // Each object moves 2 units in 0.5 s, that is 4 units a second.
        Assert.All(first.Zip(start), p => Assert.Equal(2f, Vector3.Distance(p.First.position, p.Second), 3));
        // After 4.5 s in all an original would be about 18 units away, beyond the 8 the last check
        // allows, so every original has been destroyed and replaced.
        Host.Run(4f);
        var now = scroll.transform.Cast<Transform>().ToList();
        Assert.Equal(4, now.Count);
        Assert.All(first, t => Assert.True(t == null));
        Assert.All(now, t => Assert.InRange(Vector3.Distance(t.position, scroll.transform.position), 0f, 8f));
    }

    [Theory]
    [InlineData(Quiet, 1f, 1.2f)]
    [InlineData(Loud, 3.9f, 4f)]
    public void ScaleEffectsFollowTheirBand(float level, float lowest, float highest)
    {
        Component[] scales = Scenes.Scale(level);
        Host.Run(Host.FrameTime);
        var cloud = (CloudScale)scales[0];
        cloud.myBand = 3;
        Host.Run(1f);

        float cloudKick = Mathf.InverseLerp(cloud.restScale.y, cloud.beatScale.y, cloud.transform.localScale.y);
        // The kick is the fraction from rest to beat scale; the bounds map a scale factor f to (f
        // - 1) / 3, so the Loud case's 3.9 to 4 becomes 0.967 to 1.
        Assert.InRange(cloudKick, (lowest - 1f) / 3f, (highest - 1f) / 3f);
    }

    [Fact]
    public void CloudScaleFollowsTheBandOfItsChannel()
    {
        Host.NewScene(LeftOnly());
        // One cloud per channel on the left-only clip, each with a bias of 0.3.
        var clouds = new[] { AudioSyncer.Channel.Left, AudioSyncer.Channel.Right }.Select(channel => Host.Spawn<CloudScale>("Cloud", c => (c.myChannel, c.filterBias) = (channel, 0.3f))).ToList();
        Host.Run(Host.FrameTime);
        clouds.ForEach(c => c.myBand = 3);
        Host.Run(1f);

        // Only the left cloud reaches its beat scale; the right one stays at rest within 0.01.
        Assert.Equal(clouds[0].beatScale.y, clouds[0].transform.localScale.y, 0.01f);
        Assert.Equal(clouds[1].restScale.y, clouds[1].transform.localScale.y, 0.01f);
    }

    [Fact]
    public void ColorAudioSyncColoursAndTurnsWithItsThreeBands()
    {
        var results = new[] { Quiet, Loud }.Select(level =>
        {
            ColorAudioSync sync = Scenes.Colour(level);
            Host.Run(1f);
            return (colour: sync.GetComponent<MeshRenderer>().material.color, turn: Vector3.Distance(sync.transform.forward, Vector3.forward));
        }).ToList();

        // At the Quiet level the colour stays almost black in red and the object keeps facing +Z.
        Assert.True(results[0].colour.r < 0.05f && results[0].turn < 0.01f);
        // At the Loud level red and blue rise, green stays low, and the object turns away from +Z.
        Assert.True(results[1].colour.r > 0.3f && results[1].colour.g < 0.05f && results[1].colour.b > 0.2f && results[1].turn > 0.05f);
    }

    [Theory]
    [InlineData(Quiet, 0f, false)]
    [InlineData(Loud, 100f, true)]
    public void AudioSyncBlendshapeWeighsAndShowsWithTheBand(float level, float weight, bool visible)
    {
        SkinnedMeshRenderer skin = Scenes.Blendshape(level);
        Host.Run(1f);

        // Blend shape 2 is expected to read 0 when quiet and 100 when loud, and the renderer is
        // shown only when loud.
        Assert.Equal(weight, skin.GetBlendShapeWeight(2), 0.5f);
        Assert.Equal(visible, skin.enabled);
    }

    [Fact]
    public void AudioParticleBurstsPastTheThresholdTakesItsColourAndGrowsOnBeats()
    {
        List<AudioParticle> particles = Scenes.Particle(Loud);
        // Keeps each particle object's largest x scale seen over 60 single frames, since a beat's
        // growth may pass between samples.
        var largest = new float[3];
        for (int frame = 0; frame < 60; frame++)
        {
            Host.Run(Host.FrameTime);
            for (int i = 0; i < 3; i++)
            {
                largest[i] = Mathf.Max(largest[i], particles[i].transform.localScale.x);
            }
        }

        Assert.Equal(Text(new Color(1f, 0f, 0f)), Text(particles[0].GetComponent<ParticleSystem>().main.startColor.color));
        // Two thirds of the way from red to green is (1/3, 2/3, 0).
        Assert.Equal(Text(Color.Lerp(new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), 2f / 3f)), Text(particles[1].GetComponent<ParticleSystem>().main.startColor.color));
        // The first particle system never plays, so its band stays under the burst threshold even
        // at the Loud level.
        Assert.Equal(new[] { false, true, true }, particles.Select(p => p.GetComponent<ParticleSystem>().isPlaying));
        Assert.Equal(new[] { 1, 2, 2 }, largest.Select(Mathf.RoundToInt));
    }

    [Fact]
    public void FireworkLauncherLaunchesTrailsThatRiseExplodeAndAreDestroyed()
    {
        Scenes.Firework(Loud);
        Host.Run(Host.FrameTime);
        // After one frame exactly one trail is expected in flight.
        FireworkTrail flying = Object.FindObjectsOfType<FireworkTrail>().Single();
        Host.Run(0.1f);

        Assert.True(flying.transform.position.y > -8.4f);
        Assert.Equal(Text(new Color(0f, 1f, 0f)), Text(flying.GetComponent<ParticleSystem>().main.startColor.color));
        Host.Run(1f);
        // A destroyed Unity object compares equal to null, so this checks that the trail was
        // destroyed within the second.
        Assert.True(flying == null);
        var explosions = Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name.StartsWith("Explosion")).ToList();
        Assert.NotEmpty(explosions);
        Host.Run(1f);
        // Each explosion found is destroyed within a further second.
        Assert.All(explosions, e => Assert.True(e == null));
    }

    [Fact]
    public void PopcornColourAndScaleFollowTheBand()
    {
        var results = new[] { Quiet, Loud }.Select(level =>
        {
            Popcorn corn = Scenes.Popcorn(level);
            Host.Run(1f);
            return (corn.GetComponent<MeshRenderer>().material.color, corn.transform.localScale.x);
        }).ToList();

        Assert.True(results[1].color.g > results[0].color.g + 0.3f);
        // Scale x stays near 1 at the Quiet level and reaches about 2 at the Loud level.
        Assert.Equal(1f, results[0].x, 0.1f);
        Assert.Equal(2f, results[1].x, 0.05f);
    }

    [Fact]
    public void PopcornOnTheFloorKeepsItsRestScaleAndPushesItsNeighbourAwayOnALoudBeat()
    {
        var distances = new[] { Quiet, Loud }.Select(level =>
        {
            Popcorn neighbour = Scenes.Popcorn(level);
            // Scenes.Popcorn returns one of the two popcorns; the other is the one on the floor.
            Popcorn grounded = Object.FindObjectsOfType<Popcorn>().Single(p => p != neighbour);
            Host.Run(1f);

            Assert.Equal(grounded.restScale, grounded.transform.localScale);
            return Vector3.Distance(grounded.transform.position, neighbour.transform.position);
        }).ToList();

        // When quiet the two stay √5 ≈ 2.236 apart; when loud the floor popcorn must be pushed
        // beyond 4.
        Assert.Equal(Mathf.Sqrt(5f), distances[0], 4);
        Assert.True(distances[1] > 4f, $"loud {distances[1]}");
    }

    [Theory]
    [InlineData(typeof(LineMesh), 80)]
    [InlineData(typeof(PipeMesh), 160)]
    [InlineData(typeof(ConcentricTrail), 160)]
    [InlineData(typeof(RingMesh), 80)]
    public void MeshesAreBuiltFromTheBandsFrameByFrame(System.Type type, int vertices)
    {
        var sizes = new[] { Quiet, Loud }.Select(level =>
        {
            AudioSyncer effect = Scenes.Mesh(type, level);
            Host.Run(1.5f);
            Mesh mesh = effect.GetComponent<MeshFilter>().mesh;

            Assert.Equal(vertices, mesh.vertices.Length);
            Assert.Equal(vertices, mesh.uv.Length);
            // Triangle indices must come in whole triangles and point only at existing vertices.
            Assert.Equal(0, mesh.triangles.Length % 3);
            Assert.True(mesh.triangles.Length >= vertices && mesh.triangles.Max() < vertices);
            // PipeMesh is measured by its radius in the XZ plane, the others by their height.
            return mesh.vertices.Max(v => type == typeof(PipeMesh) ? new Vector3(v.x, 0f, v.z).magnitude : v.y);
        }).ToList();

        Assert.True(sizes[1] > sizes[0] * 1.5f, $"quiet {sizes[0]}, loud {sizes[1]}");
    }

    [Fact]
    public void ConcentricTrailTexturesEachRingAllTheWayRound()
    {
        AudioSyncer trail = Scenes.Mesh(typeof(ConcentricTrail), Loud);
        Host.Run(1.5f);

        // Some u coordinate must reach exactly 1, so the texture spans each ring all the way
        // round.
        Assert.Equal(1f, trail.GetComponent<MeshFilter>().mesh.uv.Max(uv => uv.x));
    }

    [Theory]
    [InlineData(typeof(LineMesh))]
    [InlineData(typeof(PipeMesh))]
    [InlineData(typeof(ConcentricTrail))]
    [InlineData(typeof(RingMesh))]
    public void MeshesReleaseTheMeshTheyReplaceWhenEnabledAgain(System.Type type)
    {
        AudioSyncer effect = Scenes.Mesh(type, Quiet);
        Host.Run(Host.FrameTime);
        Mesh first = effect.GetComponent<MeshFilter>().mesh;
        effect.gameObject.SetActive(false);
        // Turning the object off and on makes the effect build a new mesh on the next frame.
        effect.gameObject.SetActive(true);
        Host.Run(Host.FrameTime);

        // The replaced mesh compares equal to null, so it has been destroyed.
        Assert.True(first == null);
    }

    [Fact]
    public void MicrophoneListenerPlaysTheMicrophoneThroughItsAudioSource()
    {
        MicrophoneListener listener = Scenes.Microphone(Loud);
        Host.Run(0.3f);
        var source = listener.GetComponent<AudioSource>();

        Assert.True(source.isPlaying && source.loop);
        Assert.Equal(44100, source.clip.frequency);
        // The Loud tone is expected to show in stereo band 3 and leave band 4 nearly empty.
        Assert.True(AudioPeer.instance.freqBandStereo[3] > 0.5f && AudioPeer.instance.freqBandStereo[4] < 0.1f);
    }
}
