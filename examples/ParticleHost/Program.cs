/*
 * Each entry of All maps a scene name to a function that takes the tone level, builds the scene
 * through Scenes, advances the player with Host.Run and returns description lines. Main checks the
 * optional name, then prints a header and each level's lines for every chosen scene. Functions
 * written with yield do nothing until string.Join enumerates them, so building, running and
 * reading happen at print time; the others build and run when called and return a query read
 * straight after. Every scene builder starts with Host.NewScene, so each level and each mesh type
 * begins in a fresh player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

// Runs the Particle scripts' scenes (Scenes.cs): `dotnet run --project examples/ParticleHost [scene]` (no scene: all).
// Each audio scene runs with a quiet and with a loud clip, and prints what the scripts produced.
public static class Program
{
    /// <summary>
    /// Tone amplitudes with 1 as full scale; Tones divides by the three chord tones, so Loud gives
    /// each about 0.27 and Quiet about 0.0067.
    /// </summary>
    private const float Quiet = 0.02f;
    private const float Loud = 0.8f;

    private static readonly Dictionary<string, Func<float, IEnumerable<string>>> All = new Dictionary<string, Func<float, IEnumerable<string>>>
    {
        ["spawners"] = Spawners,
        ["scroll"] = Scroll,
        ["scale"] = Scale,
        ["colour"] = Colour,
        ["blendshape"] = Blendshape,
        ["particle"] = Particle,
        ["firework"] = Firework,
        ["popcorn"] = level => Popcorns(Scenes.Popcorn(level)),
        ["meshes"] = Meshes,
        ["microphone"] = Microphone,
        ["dancers"] = Dancers,
        ["cloud"] = Cloud,
        ["reactivepopcorn"] = level => Popcorns(Scenes.ReactivePopcorn(level)),
        ["reactivefirework"] = ReactiveFirework,
        ["reactivemeshes"] = ReactiveMeshes,
        ["colours"] = Colours,
        ["camera"] = Camera,
        ["uipages"] = UIPages,
        ["settings"] = Settings,
    };

    // Scenes whose output does not depend on the sound
    private static readonly string[] Silent = { "scroll", "colours", "camera", "uipages", "settings" };

    public static int Main(string[] args)
    {
        if (args.Length > 0 && !All.ContainsKey(args[0]))
        {
            Console.Error.WriteLine("Scenes: " + string.Join(", ", All.Keys));
            return 1;
        }
        foreach (var scene in All.Where(s => args.Length == 0 || s.Key == args[0]))
        {
            Console.WriteLine($"== {scene.Key}");
            // Silent scenes ignore the level, so they run once at Loud with no quiet or loud
            // header; the rest run Quiet first, then Loud.
            foreach (float level in Silent.Contains(scene.Key) ? new[] { Loud } : new[] { Quiet, Loud })
            {
                if (!Silent.Contains(scene.Key))
                {
                    Console.WriteLine($"{(level == Quiet ? "quiet" : "loud")} ({level}):");
                }
                // The first line is indented by the prefix and the rest by the separator, two
                // spaces each.
                Console.WriteLine("  " + string.Join("\n  ", scene.Value(level)));
            }
        }
        return 0;
    }

    /// <summary>
    /// Built and run for 1 s when called; the returned query reads each spawned child's band,
    /// position, facing and scale while printing.
    /// </summary>
    private static IEnumerable<string> Spawners(float level)
    {
        Component[] spawners = Scenes.Spawners(level);
        Host.Run(1f);
        return spawners.SelectMany(s => s.transform.Cast<Transform>().Select(child =>
            $"{s.name} band {child.GetComponent<AudioSyncer>().myBand} at {child.position} facing {child.forward} scale {child.localScale}"));
    }

    /// <summary>
    /// The level is unused and the chord silent; the label's 12 is 3 s at scrollSpeed 4, against
    /// the respawn distance of 8 set in Scenes.
    /// </summary>
    private static IEnumerable<string> Scroll(float level)
    {
        ScrollSpawner scroll = Scenes.Scroll();
        Host.Run(3f);
        yield return $"after 3 s (scrolled 12, respawn distance 8): {string.Join(" ", scroll.transform.Cast<Transform>().Select(t => t.position))}";
    }

    private static IEnumerable<string> Scale(float level)
    {
        CloudScale[] clouds = Scenes.Scale(level);
        Host.Run(1f);
        return clouds.Select(c => $"{c.name}: band {c.myBand} rest {c.restScale} beat {c.beatScale} scale {c.transform.localScale}");
    }

    private static IEnumerable<string> Colour(float level)
    {
        ColorAudioSync sync = Scenes.Colour(level);
        Host.Run(1f);
        yield return $"colour {sync.targetMaterial.color}, facing {sync.transform.forward}";
    }

    private static IEnumerable<string> Blendshape(float level)
    {
        SkinnedMeshRenderer skin = Scenes.Blendshape(level);
        Host.Run(1f);
        yield return $"weight {skin.GetBlendShapeWeight(2):F1}, renderer enabled {skin.enabled}";
    }

    /// <summary>
    /// At two pulses a second the sound is on for 0 to 0.25 s and 0.5 to 0.75 s, so stopping at
    /// 0.56 s ends 0.06 s after the second onset, the moment the scale reading labels as just after
    /// a beat.
    /// </summary>
    private static IEnumerable<string> Particle(float level)
    {
        List<AudioParticle> particles = Scenes.Particle(level);
        Host.Run(0.56f);
        return particles.Select(p => $"band {p.myBand}: start colour {p.GetComponent<ParticleSystem>().main.startColor.color}, " +
            $"playing {p.GetComponent<ParticleSystem>().isPlaying}, scale just after a beat {p.transform.localScale.y:F2}");
    }

    /// <summary>
    /// At one pulse a second, 4 s hold four sound-on halves. The counts cover active objects only,
    /// leaving out the prefabs under their inactive root, and StartsWith also matches clone names
    /// such as Explosion(Clone).
    /// </summary>
    private static IEnumerable<string> Firework(float level)
    {
        Scenes.Firework(level);
        Host.Run(4f);
        yield return $"after 4 s: trails flying {UnityEngine.Object.FindObjectsOfType<FireworkTrail>().Length}, " +
            $"explosions burning {UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Count(p => p.name.StartsWith("Explosion"))}";
    }

    // After 1 s, each popcorn's colour, scale and place (the scene returns the one in the air)
    private static IEnumerable<string> Popcorns<T>(T inTheAir) where T : Component
    {
        // inTheAir only fixes T; FindObjectsOfType reports every popcorn of that type, the one on
        // the floor as well.
        Host.Run(1f);
        return UnityEngine.Object.FindObjectsOfType<T>().Select(p =>
            $"{p.name}: colour {p.GetComponent<MeshRenderer>().material.color}, scale {p.transform.localScale}, at {p.transform.position}");
    }

    private static IEnumerable<string> Meshes(float level)
    {
        return MeshScenes(type => Scenes.Mesh(type, level), typeof(LineMesh), typeof(PipeMesh), typeof(ConcentricTrail), typeof(RingMesh));
    }

    // Each mesh effect in a scene of its own, after 1.5 s
    private static IEnumerable<string> MeshScenes(Func<Type, Component> scene, params Type[] types)
    {
        // Lazy: each type's scene is built, run for 1.5 s and described before the next type's
        // scene is built.
        foreach (Type type in types)
        {
            Component effect = scene(type);
            Host.Run(1.5f);
            yield return Describe(effect);
        }
    }

    /// <summary>
    /// Triangles are the index count over 3, height the largest vertex y, reach the largest
    /// distance from the local y axis; a vertex at (3, 1, 4) gives reach 5. DefaultIfEmpty adds a
    /// zero vector to an empty list so Max reports 0 instead of throwing, while the vertex count
    /// still uses the real array.
    /// </summary>
    public static string Describe(Component effect)
    {
        Mesh mesh = effect.GetComponent<MeshFilter>().mesh;
        Vector3[] v = mesh.vertices.DefaultIfEmpty().ToArray();
        return $"{effect.GetType().Name}: vertices {mesh.vertices.Length}, triangles {mesh.triangles.Length / 3}, uv {mesh.uv.Length}, " +
            $"height {v.Max(p => p.y):F2}, reach {v.Max(p => new Vector3(p.x, 0f, p.z).magnitude):F2}";
    }

    private static IEnumerable<string> Microphone(float level)
    {
        // The scene's own clip is silent, so the bands come from the microphone input;
        // AudioPeer.instance is this object's analyser, which woke after the scene's and replaced
        // it.
        MicrophoneListener listener = Scenes.Microphone(level);
        Host.Run(0.5f);
        var source = listener.GetComponent<AudioSource>();
        yield return $"playing {source.isPlaying} clip '{source.clip.name}' ({source.clip.frequency} Hz, loop {source.loop}), " +
            $"recorded up to {UnityEngine.Microphone.GetPosition(null)}";
        yield return "bands " + string.Join(" ", AudioPeer.instance.freqBandStereo.Select(v => v.ToString("F3")));
    }

    private static IEnumerable<string> Dancers(float level)
    {
        VisualizationEffectBase[] dancers = Scenes.Dancers(level);
        Host.Run(1f);
        yield return $"HokeyPokey at {dancers[0].transform.localPosition} (4 from its parent when loudest, 2 when silent)";
        yield return $"RingAround turned to {dancers[1].transform.forward} in 1 s (60 to 120 degrees a second)";
    }

    private static IEnumerable<string> Cloud(float level)
    {
        ReactiveCloudScale cloud = Scenes.Cloud(level);
        Host.Run(1f);
        yield return $"rest {cloud.restScale}, beat {cloud.beatScale}, scale {cloud.transform.localScale}";
    }

    private static IEnumerable<string> ReactiveFirework(float level)
    {
        ReactiveFirework firework = Scenes.ReactiveFirework(level);
        Host.Run(1.2f);
        yield return $"children after 1.2 s: {string.Join(" ", firework.transform.Cast<Transform>().Select(t => t.name))}";
        // Runs while Join is still enumerating, after the child names are read; one frame after
        // deactivating, the child count shows whether trails remain under an inactive firework.
        firework.gameObject.SetActive(false);
        Host.Run(Host.FrameTime);
        yield return $"after disabling the firework {firework.transform.Cast<Transform>().Count()}";
    }

    private static IEnumerable<string> ReactiveMeshes(float level)
    {
        return MeshScenes(type => Scenes.ReactiveMesh(type, level), typeof(ReactiveLineMesh), typeof(ReactivePipeMesh), typeof(ReactiveConcentricTrail), typeof(ReactiveRingMesh));
    }

    /// <summary>
    /// The third line is read straight after setting colourOffset, with no frame run, so it shows
    /// only what the OnUpdateColours handlers, raised inside the setter, change at once.
    /// </summary>
    private static IEnumerable<string> Colours(float level)
    {
        ColourOverride coloured = Scenes.ColourOverride();
        Host.Run(Host.FrameTime);
        yield return "palette " + string.Join(" ", AudioControls.instance.globalColors);
        yield return "materials " + string.Join(" ", coloured.GetComponent<MeshRenderer>().materials.Select(m => m.color));
        AudioControls.instance.colourOffset = 1;
        yield return "colourOffset 1: " + string.Join(" ", coloured.GetComponent<MeshRenderer>().materials.Select(m => m.color));
    }

    /// <summary>
    /// No frames run: the flag is read just after spawning and just after SetActive(false), so it
    /// shows what enabling and disabling the toggle do by themselves.
    /// </summary>
    private static IEnumerable<string> Camera(float level)
    {
        CameraShadowToggle toggle = Scenes.CameraShadowToggle();
        yield return $"enabled: CameraOccluding {toggle.captureCam.CameraOccluding}";
        toggle.gameObject.SetActive(false);
        yield return $"disabled: CameraOccluding {toggle.captureCam.CameraOccluding}";
    }

    private static IEnumerable<string> UIPages(float level)
    {
        UIObjectDisabler[] pages = Scenes.UIPages();
        foreach (int index in new[] { 0, 1 })
        {
            // One frame is run after each index change before activeSelf is read.
            UIManager.instance.currentIndex = index;
            Host.Run(Host.FrameTime);
            yield return $"page {index}: " + string.Join(", ", pages.Select(p => $"{p.objectList[0].name} {(p.objectList[0].activeSelf ? "shown" : "hidden")}"));
        }
    }

    private static IEnumerable<string> Settings(float level)
    {
        SettingOptionVisualiser option = Scenes.Settings();
        // The code is stored before loading, so the option starts from this six-letter code; saved
        // shows whether confirming wrote a code back.
        PlayerPrefs.SetString("SettingCode", "TFTFTF");
        option.LoadFromPlayerPrefs();
        option.selected = true;
        // Steps build on each other; y 1 is labelled down and x 1 right, and only the last presses
        // input 1, which the base SettingOption treats as confirm. Input 2 is never pressed.
        foreach (var (what, x, y, confirm) in new[] { ("loaded and selected", 0f, 0f, false), ("down", 0f, 1f, false), ("right", 1f, 0f, false), ("confirm", 0f, 0f, true) })
        {
            option.ReceiveInput(x, y, confirm, false);
            Host.Run(Host.FrameTime);
            yield return $"{what}: row {option.currentIndex} page {option.scrollPage}, shown {string.Join(" ", option.options.Where(o => o.activeSelf).Select(o => o.name))}, " +
                $"code {option.GetStringCode()}, selected {option.selected}, saved {PlayerPrefs.GetString("SettingCode", "")}";
        }
    }
}
