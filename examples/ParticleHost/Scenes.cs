using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ReactiveEffects.Base;
using Sollarex.VxLit;
using UnityEngine;

// The scenes, each built in a fresh player from the script classes with its inspector values, ready to run. The sound
// is a clip of three tones (150, 700 and 3000 Hz) at the given level; they land in AudioPeer's bands 1 (and a little
// in 2), 3 and 5 of 8, and in LoopbackAudio's spectrum bins 1-2, 7-8 and 32 of 256.
public static class Scenes
{
    public static AudioClip Chord(float level, float pulsesPerSecond = 0f)
    {
        return Host.Tones(level, pulsesPerSecond, 150f, 700f, 3000f);
    }

    /// <summary>
    /// A bar prefab that keeps unit scale at rest and on a beat stretches only upwards, to
    /// beatHeight times its height.
    /// </summary>
    public static AudioSyncScale Bar(string name, float beatHeight)
    {
        return Host.Prefab<AudioSyncScale>(name, b =>
        {
            b.restScale = Vector3.one;
            b.beatScale = new Vector3(1f, beatHeight, 1f);
            b.filterBias = 0.3f;
        });
    }

    // AudioSyncScale bars spawned by a CircleSpawner, a GridSpawner (two kinds of bar) and a LineSpawner
    public static Component[] Spawners(float level)
    {
        Host.NewScene(Chord(level));
        AudioSyncScale bar = Bar("Bar", 4f);
        AudioSyncScale tall = Bar("Tall", 8f);
        var circle = Host.Spawn<CircleSpawner>("Circle", s =>
        {
            s.transform.position = new Vector3(0f, 2f, 0f);
            s.prefab = bar.gameObject;
            s.numberOfPrefabs = 8;
            s.radius = 5f;
            s.setBandCount = true;
        });
        var grid = Host.Spawn<GridSpawner>("Grid", s =>
        {
            // Two prefabs for six cells (3 by 2), so the grid holds both kinds of bar.
            s.prefab = new List<GameObject> { bar.gameObject, tall.gameObject };
            s.gridWidth = 3;
            s.gridHeight = 2;
        });
        var line = Host.Spawn<LineSpawner>("Line", s =>
        {
            s.prefab = bar.gameObject;
            s.numberOfPrefabs = 4;
            s.indexOffset = 4;
            // The line runs 12 units across x, at z 8.
            s.pointA = new Vector3(-6f, 0f, 8f);
            s.pointB = new Vector3(6f, 0f, 8f);
        });
        return new Component[] { circle, grid, line };
    }

    public static ScrollSpawner Scroll()
    {
        Host.NewScene(Chord(0f));
        GameObject rock = Host.Prefab<MeshFilter>("Rock").gameObject;
        return Host.Spawn<ScrollSpawner>("Scroll", s =>
        {
            s.prefabs = new List<GameObject> { rock };
            s.scrollSpeed = 4f;
            s.respawnDistance = 8f;
        });
    }

    // Four CloudScales (each picks its size, and so its band, at Start)
    public static CloudScale[] Scale(float level)
    {
        Host.NewScene(Chord(level));
        return Enumerable.Range(0, 4).Select(i => Host.Spawn<CloudScale>("Cloud " + i, c => c.filterBias = 0.3f)).ToArray();
    }

    // ColorAudioSync taking red from band 3 (the 700 Hz tone), green from band 4 (no tone) and blue from band 1 (150 Hz)
    public static ColorAudioSync Colour(float level)
    {
        Host.NewScene(Chord(level));
        return Host.Spawn<ColorAudioSync>("Colour", c =>
        {
            c.bandIndices = new[] { 3f, 4f, 1f };
            c.filterBias = 0.3f;
            c.smoothValue = 5f;
        }, typeof(MeshRenderer));
    }

    // AudioSyncBlendshape on band 1 drives blend shape 2 of the skin, which hides below a weight of 10
    public static SkinnedMeshRenderer Blendshape(float level)
    {
        Host.NewScene(Chord(level));
        var skin = Host.Spawn<SkinnedMeshRenderer>("Skin");
        Host.Spawn<AudioSyncBlendshape>("Blend", b =>
        {
            b.skinnedMeshRenderer = skin;
            b.blendShapeIndex = 2;
            b.myBand = 1;
            b.filterBias = 0.3f;
            b.visibilityThreshold = 10f;
        });
        return skin;
    }

    // Three AudioParticles along a line, on bands 0, 3 and 2 (start colours from the gradient), the sound pulsing twice
    // a second
    public static List<AudioParticle> Particle(float level)
    {
        Host.NewScene(Chord(level, 2f));
        var burst = Host.Prefab<AudioParticle>("Burst", p =>
        {
            p.colourGradient = Host.Rainbow();
            p.filterBias = 0.1f;
            // MainModule is a struct, but its setters write through to the particle system, so
            // changing this local copy is enough.
            var main = p.GetComponent<ParticleSystem>().main;
            main.playOnAwake = false;
        }, typeof(ParticleSystem));
        var line = Host.Spawn<LineSpawner>("Line", s =>
        {
            s.prefab = burst.gameObject;
            s.numberOfPrefabs = 3;
            s.pointA = new Vector3(-4f, 0f, 0f);
            s.pointB = new Vector3(4f, 0f, 0f);
        });
        var particles = line.transform.Cast<Transform>().Select(t => t.GetComponent<AudioParticle>()).ToList();
        // Set on the spawned clone, not on the prefab, so only the second child changes band; the
        // other two keep what they were spawned with.
        particles[1].myBand = 3;
        return particles;
    }

    // The firework trail prefab, exploding into a half-second particle system
    public static FireworkTrail Trail()
    {
        // Built into the current scene, which this does not reset, so callers start their scene
        // first.
        var explosion = Host.Prefab<ParticleSystem>("Explosion", p =>
        {
            var main = p.main;
            main.duration = 0.5f;
            main.startLifetime = 0.5f;
        });
        return Host.Prefab<FireworkTrail>("Trail", t => t.explodePrefab = explosion, typeof(ParticleSystem));
    }

    // A FireworkLauncher low in the display on band 3 (the sound pulsing once a second)
    public static FireworkLauncher Firework(float level)
    {
        Host.NewScene(Chord(level, 1f));
        FireworkTrail trail = Trail();
        return Host.Spawn<FireworkLauncher>("Launcher", l =>
        {
            // The same launch point as ReactiveFirework, 8.4 units below the origin.
            l.transform.position = new Vector3(0f, -8.4f, 0f);
            l.particlePrefab = trail;
            l.explodePrefab = trail.explodePrefab;
            l.colourGradient = Host.Rainbow();
            l.myBand = 3;
            l.threshold = 0.2f;
            l.filterBias = 0.3f;
            l.Initialise(1, 2);
        });
    }

    public static Popcorn Popcorn(float level)
    {
        return Popcorns<Popcorn>(level, p =>
        {
            p.myBand = 3;
            p.filterBias = 0.3f;
            p.maxForceRadius = 3f;
            p.colGradient = Host.Rainbow();
        });
    }

    // A floor (its top at height 0) with a popcorn resting on it and a neighbouring popcorn in the air beside it, out of
    // reach of the floor; returns the one in the air
    private static T Popcorns<T>(float level, System.Action<T> setup) where T : Component
    {
        Host.NewScene(Chord(level));
        // A 10 by 10 slab, 1 unit thick and centred at -0.5, so its top lies at height 0.
        Host.Spawn<Collider>("Floor", f => (f.transform.position, f.transform.localScale) = (new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 10f)));
        T Corn(string name, Vector3 at) => Host.Spawn<T>(name, p =>
        {
            p.transform.position = at;
            setup(p);
        }, typeof(MeshRenderer), typeof(Rigidbody), typeof(SphereCollider));
        // With Unity's default sphere radius of 0.5, a centre at 0.5 rests the ball on the floor's
        // top.
        Corn("On the floor", new Vector3(0f, 0.5f, 0f));
        // 2 units above the floor's top and 1 unit to the side of the first popcorn.
        return Corn("In the air", new Vector3(1f, 2.5f, 0f));
    }

    // LineMesh, PipeMesh, ConcentricTrail or RingMesh with 8 vertices (or sides) a ring, a ring every 0.2 s
    public static AudioSyncer Mesh(System.Type type, float level)
    {
        Host.NewScene(Chord(level));
        var go = new GameObject(type.Name);
        // Inactive while built, so the component's Awake and OnEnable wait for SetActive(true),
        // after its fields below are set.
        go.SetActive(false);
        // A type that is not an AudioSyncer fails this cast.
        var mesh = (AudioSyncer)go.AddComponent(type);
        mesh.filterBias = 0.3f;
        // Types missing from the switch keep their defaults, apart from filterBias.
        switch (mesh)
        {
            case LineMesh line:
                (line.vertexCount, line.setBandCount, line.interval, line.uvProjectionMode) = (8, true, 0.2f, LineMesh.UVProjection.Slope);
                break;
            case PipeMesh pipe:
                (pipe.vertexCount, pipe.setBandCount, pipe.interval) = (8, true, 0.2f);
                break;
            case ConcentricTrail trail:
                (trail.vertexCount, trail.interval, trail.restScale, trail.beatScale) = (8, 0.2f, 0.5f, 3f);
                break;
            case RingMesh ring:
                ring.sides = 8;
                break;
        }
        go.SetActive(true);
        return mesh;
    }

    // A MicrophoneListener with its AudioSource and an AudioPeer; the stand-in microphone hears the tones
    public static MicrophoneListener Microphone(float level)
    {
        // The scene's own clip is silent, so only the microphone input carries the tones.
        Host.NewScene(Chord(0f));
        // Named in full, since inside this method Microphone alone means the method.
        UnityEngine.Microphone.input = Chord(level);
        return Host.Spawn<MicrophoneListener>("Microphone", null, typeof(AudioSource), typeof(AudioPeer));
    }

    // HokeyPokey 4 units from its parent (it moves towards the parent when quiet) and RingAround, which spins faster
    // when loud; both with three times the gain
    public static VisualizationEffectBase[] Dancers(float level)
    {
        Host.NewScene(Chord(level));
        var parent = new GameObject("Parent");
        var hokey = Host.Spawn<HokeyPokey>("HokeyPokey", h =>
        {
            h.transform.parent = parent.transform;
            h.transform.localPosition = new Vector3(4f, 0f, 0f);
            h.visualiserAmpMod = 3f;
        });
        var ring = Host.Spawn<RingAround>("RingAround", r => r.visualiserAmpMod = 3f);
        return new VisualizationEffectBase[] { hokey, ring };
    }

    // ReactiveCloudScale on bins 6 to 9 (the 700 Hz tone)
    public static ReactiveCloudScale Cloud(float level)
    {
        Host.NewScene(Chord(level));
        return Host.Spawn<ReactiveCloudScale>("Cloud", c =>
        {
            (c.startSampleIndex, c.endSampleIndex, c.visualiserAmpMod) = (6, 9, 2f);
            c.beatScale = new Vector3(1f, 2f, 1f);
        });
    }

    // ReactivePopcorn on bins 6 to 9, its colour shifting with the sound; its push reaches a small part of maxForceRadius
    public static ReactivePopcorn ReactivePopcorn(float level)
    {
        return Popcorns<ReactivePopcorn>(level, p =>
        {
            (p.startSampleIndex, p.endSampleIndex, p.colourShift, p.maxForceRadius) = (6, 9, true, 30f);
            p.colGradient = Host.Rainbow();
        });
    }

    // ReactiveFirework low in the display on bins 6 to 9 (the sound pulsing once a second); its trails are its children
    public static ReactiveFirework ReactiveFirework(float level)
    {
        Host.NewScene(Chord(level, 1f));
        FireworkTrail trail = Trail();
        return Host.Spawn<ReactiveFirework>("Firework", f =>
        {
            f.transform.position = new Vector3(0f, -8.4f, 0f);
            (f.startSampleIndex, f.endSampleIndex, f.AudioSampleIndex) = (6, 9, 7);
            f.particlePrefab = trail;
            f.explodePrefab = trail.explodePrefab;
            f.colourGradient = Host.Rainbow();
        });
    }

    // ReactiveLineMesh, ReactivePipeMesh, ReactiveConcentricTrail or ReactiveRingMesh on bins 0 to 32, 8 vertices a ring,
    // a ring every 0.2 s
    public static VisualizationEffectBase ReactiveMesh(System.Type type, float level)
    {
        Host.NewScene(Chord(level));
        var go = new GameObject(type.Name);
        // Inactive while built, as in Mesh, so the effect wakes only once its fields are set.
        go.SetActive(false);
        go.AddComponent<MeshFilter>();
        // A type that is not a VisualizationEffectBase fails this cast; types missing from the
        // switch keep their defaults.
        var mesh = (VisualizationEffectBase)go.AddComponent(type);
        switch (mesh)
        {
            case ReactiveLineMesh line:
                (line.vertexCount, line.interval) = (8, 0.2f);
                break;
            case ReactivePipeMesh pipe:
                (pipe.vertexCount, pipe.interval) = (8, 0.2f);
                break;
            case ReactiveConcentricTrail trail:
                (trail.vertexCount, trail.interval, trail.beatMagnitude, trail.multi) = (8, 0.2f, 100f, 2f);
                break;
            case ReactiveRingMesh ring:
                (ring.curveRadius, ring.torusRadius, ring.curveSegmentCount, ring.torusSegmentCount) = (4f, 0.5f, 8, 6);
                (ring.restScale, ring.beatScale) = (0f, 3f);
                break;
        }
        go.SetActive(true);
        return mesh;
    }

    // An object with two materials coloured from AudioControls' palette
    public static ColourOverride ColourOverride()
    {
        Host.NewScene(Chord(0f));
        return Host.Spawn<ColourOverride>("Coloured", c =>
        {
            var renderer = c.GetComponent<MeshRenderer>();
            // Two separate copies of the renderer's material, so a colour set on one leaves the
            // other alone.
            renderer.materials = new[] { new Material(renderer.material), new Material(renderer.material) };
        }, typeof(MeshRenderer));
    }

    public static CameraShadowToggle CameraShadowToggle()
    {
        Host.NewScene(Chord(0f));
        var capture = Host.Spawn<VxLitRendererV4>("Capture camera");
        return Host.Spawn<CameraShadowToggle>("Shadows", t => t.captureCam = capture);
    }

    // Two UIObjectDisablers, for UI pages 0 and 1, each with one object
    public static UIObjectDisabler[] UIPages()
    {
        Host.NewScene(Chord(0f));
        return new[] { 0, 1 }.Select(page => Host.Spawn<UIObjectDisabler>("Page " + page, d =>
        {
            d.uiIndexEnable = page;
            d.objectList.Add(new GameObject("Shown on page " + page));
        })).ToArray();
    }

    // A SettingOptionVisualiser on a settings page: four option rows, six visualisers to enable
    public static SettingOptionVisualiser Settings()
    {
        Host.NewScene(Chord(0f));
        var page = Host.Spawn<SettingsPage>("Settings");
        return Host.Spawn<SettingOptionVisualiser>("Visualisers", o =>
        {
            o.settingsPage = page;
            o.options = Enumerable.Range(0, 4).Select(i => new GameObject("Option " + i)).ToList();
            o.visualisers = Enumerable.Range(0, 6).Select(i => new GameObject("Visualiser " + i)).ToList();
            // One flag for each of the six visualisers, all on.
            o.enabledArray = Enumerable.Repeat(true, 6).ToList();
        });
    }
}
