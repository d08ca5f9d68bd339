using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

// Runs the Particle scripts' scenes (Scenes.cs): `dotnet run --project examples/ParticleHost [scene]` (no scene: all).
// Each audio scene runs with a quiet and with a loud clip, and prints what the scripts produced.
public static class Program
{
    private const float Quiet = 0.02f;
    private const float Loud = 0.8f;

    private static readonly Dictionary<string, Func<float, IEnumerable<string>>> All = new Dictionary<string, Func<float, IEnumerable<string>>>
    {
        ["bands"] = Bands,
        ["spawners"] = Spawners,
        ["scroll"] = Scroll,
        ["scale"] = Scale,
        ["colour"] = Colour,
        ["blendshape"] = Blendshape,
        ["particle"] = Particle,
        ["firework"] = Firework,
        ["popcorn"] = Popcorn,
        ["meshes"] = Meshes,
        ["microphone"] = Microphone,
        ["dancers"] = Dancers,
        ["cloud"] = Cloud,
        ["reactivepopcorn"] = ReactivePopcorn,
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
            foreach (float level in Silent.Contains(scene.Key) ? new[] { Loud } : new[] { Quiet, Loud })
            {
                if (!Silent.Contains(scene.Key))
                {
                    Console.WriteLine($"{(level == Quiet ? "quiet" : "loud")} ({level}):");
                }
                Console.WriteLine("  " + string.Join("\n  ", scene.Value(level)));
            }
        }
        return 0;
    }

    private static string Values(float[] values)
    {
        return string.Join(" ", values.Select(v => v.ToString("F3")));
    }

    private static IEnumerable<string> Bands(float level)
    {
        Host.NewScene(Scenes.Chord(level));
        Host.Run(0.2f);
        yield return "stereo " + Values(AudioPeer.instance.freqBandStereo);
        yield return "left   " + Values(AudioPeer.instance.freqBandL);
    }

    private static IEnumerable<string> Spawners(float level)
    {
        Component[] spawners = Scenes.Spawners(level);
        Host.Run(1f);
        return spawners.SelectMany(s => s.transform.Cast<Transform>().Select(child =>
            $"{s.name} band {child.GetComponent<AudioSyncer>().myBand} at {child.position} facing {child.forward} scale {child.localScale}"));
    }

    private static IEnumerable<string> Scroll(float level)
    {
        ScrollSpawner scroll = Scenes.Scroll();
        var seen = new HashSet<Transform>();
        for (int frame = 1; frame <= 150; frame++)
        {
            Host.Run(Host.FrameTime);
            seen.UnionWith(scroll.transform.Cast<Transform>());
            if (frame % 50 == 0)
            {
                yield return $"after {frame / 50} s: {string.Join(" ", scroll.transform.Cast<Transform>().Select(t => t.position))}; spawned so far {seen.Count}";
            }
        }
    }

    private static IEnumerable<string> Scale(float level)
    {
        Component[] scales = Scenes.Scale(level);
        Host.Run(1f);
        return scales.Select(s => s is CloudScale c
            ? $"{c.name}: band {c.myBand} rest {c.restScale} beat {c.beatScale} scale {c.transform.localScale}"
            : $"{s.name}: scale {s.transform.localScale}");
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

    private static IEnumerable<string> Particle(float level)
    {
        List<AudioParticle> particles = Scenes.Particle(level);
        var largest = new float[particles.Count];
        for (int frame = 0; frame < 100; frame++)
        {
            Host.Run(Host.FrameTime);
            for (int i = 0; i < particles.Count; i++)
            {
                largest[i] = Mathf.Max(largest[i], particles[i].transform.localScale.y);
            }
        }
        return particles.Select((p, i) => $"band {p.myBand}: start colour {p.GetComponent<ParticleSystem>().main.startColor.color}, " +
            $"playing {p.GetComponent<ParticleSystem>().isPlaying}, largest scale on beats {largest[i]:F2}");
    }

    private static IEnumerable<string> Firework(float level)
    {
        Scenes.Firework(level);
        var trails = new HashSet<FireworkTrail>();
        var explosions = new HashSet<ParticleSystem>();
        float highest = float.NegativeInfinity;
        for (int frame = 0; frame < 200; frame++)
        {
            Host.Run(Host.FrameTime);
            trails.UnionWith(UnityEngine.Object.FindObjectsOfType<FireworkTrail>());
            highest = trails.Where(t => t != null).Select(t => t.transform.position.y).Append(highest).Max();
            explosions.UnionWith(UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name.StartsWith("Explosion")));
        }
        yield return $"trails launched {trails.Count}, highest {highest:F2}, still flying {trails.Count(t => t != null)}";
        yield return $"explosions {explosions.Count} (colour {explosions.FirstOrDefault()?.main.startColor.color}), still burning {explosions.Count(e => e != null)}";
    }

    private static IEnumerable<string> Popcorn(float level)
    {
        Popcorn corn = Scenes.Popcorn(level);
        Host.Run(1f);
        yield return $"colour {corn.GetComponent<MeshRenderer>().material.color}, scale {corn.transform.localScale}";
    }

    private static IEnumerable<string> Meshes(float level)
    {
        foreach (Type type in new[] { typeof(LineMesh), typeof(PipeMesh), typeof(ConcentricTrail), typeof(RingMesh) })
        {
            Component effect = Scenes.Mesh(type, level);
            Host.Run(1.5f);
            yield return Describe(effect);
        }
    }

    public static string Describe(Component effect)
    {
        Mesh mesh = effect.GetComponent<MeshFilter>().mesh;
        Vector3[] v = mesh.vertices.DefaultIfEmpty().ToArray();
        return $"{effect.GetType().Name}: vertices {mesh.vertices.Length}, triangles {mesh.triangles.Length / 3}, uv {mesh.uv.Length}, " +
            $"height {v.Max(p => p.y):F2}, reach {v.Max(p => new Vector3(p.x, 0f, p.z).magnitude):F2}";
    }

    private static IEnumerable<string> Microphone(float level)
    {
        MicrophoneListener listener = Scenes.Microphone(level);
        Host.Run(0.5f);
        var source = listener.GetComponent<AudioSource>();
        yield return $"playing {source.isPlaying} clip '{source.clip.name}' ({source.clip.frequency} Hz, loop {source.loop}), " +
            $"recorded up to {UnityEngine.Microphone.GetPosition(null)}";
        yield return "bands " + Values(AudioPeer.instance.freqBandStereo);
    }

    private static IEnumerable<string> Dancers(float level)
    {
        VisualizationEffectBase[] dancers = Scenes.Dancers(level);
        Host.Run(1f);
        yield return $"HokeyPokey at {dancers[0].transform.localPosition} (4 from its parent when loudest, 2 when silent)";
        yield return $"RingAround turned to {dancers[1].transform.forward} in 1 s (1 to 2 degrees a frame)";
    }

    private static IEnumerable<string> Cloud(float level)
    {
        ReactiveCloudScale cloud = Scenes.Cloud(level);
        Host.Run(1f);
        yield return $"rest {cloud.restScale}, beat {cloud.beatScale}, scale {cloud.transform.localScale}";
    }

    private static IEnumerable<string> ReactivePopcorn(float level)
    {
        ReactivePopcorn corn = Scenes.ReactivePopcorn(level);
        Host.Run(1f);
        yield return $"colour {corn.GetComponent<MeshRenderer>().material.color}, scale {corn.transform.localScale}";
    }

    private static IEnumerable<string> ReactiveFirework(float level)
    {
        ReactiveFirework firework = Scenes.ReactiveFirework(level);
        var trails = new HashSet<FireworkTrail>();
        float highest = float.NegativeInfinity;
        for (int frame = 0; frame < 150; frame++)
        {
            Host.Run(Host.FrameTime);
            trails.UnionWith(UnityEngine.Object.FindObjectsOfType<FireworkTrail>());
            highest = trails.Where(t => t != null).Select(t => t.transform.position.y).Append(highest).Max();
        }
        int children = firework.transform.Cast<Transform>().Count();
        firework.gameObject.SetActive(false);
        Host.Run(Host.FrameTime);
        yield return $"trails launched {trails.Count} (speeds {string.Join(" ", trails.Select(t => t.speed.ToString("F2")))}), highest {highest:F2}";
        yield return $"children {children}; after disabling the firework {firework.transform.Cast<Transform>().Count()}";
    }

    private static IEnumerable<string> ReactiveMeshes(float level)
    {
        foreach (ReactiveLineMesh.UVProjection projection in Enum.GetValues<ReactiveLineMesh.UVProjection>())
        {
            Component line = Scenes.ReactiveMesh(typeof(ReactiveLineMesh), level, projection);
            Host.Run(1.5f);
            Vector2[] uv = line.GetComponent<MeshFilter>().mesh.uv;
            yield return $"{Describe(line)}; {projection} uv u {uv.Min(p => p.x):F2}..{uv.Max(p => p.x):F2} v {uv.Min(p => p.y):F2}..{uv.Max(p => p.y):F2}";
        }
        foreach (Type type in new[] { typeof(ReactivePipeMesh), typeof(ReactiveConcentricTrail), typeof(ReactiveRingMesh) })
        {
            Component effect = Scenes.ReactiveMesh(type, level);
            Host.Run(1.5f);
            yield return Describe(effect);
        }
    }

    private static IEnumerable<string> Colours(float level)
    {
        ColourOverride coloured = Scenes.ColourOverride();
        Host.Run(Host.FrameTime);
        yield return "palette " + string.Join(" ", AudioControls.instance.globalColors);
        yield return "materials " + string.Join(" ", coloured.GetComponent<MeshRenderer>().materials.Select(m => m.color));
        AudioControls.instance.colourOffset = 1;
        yield return "colourOffset 1: " + string.Join(" ", coloured.GetComponent<MeshRenderer>().materials.Select(m => m.color));
    }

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
            UIManager.instance.currentIndex = index;
            Host.Run(Host.FrameTime);
            yield return $"page {index}: " + string.Join(", ", pages.Select(p => $"{p.objectList[0].name} {(p.objectList[0].activeSelf ? "shown" : "hidden")}"));
        }
    }

    private static IEnumerable<string> Settings(float level)
    {
        SettingOptionVisualiser option = Scenes.Settings();
        PlayerPrefs.SetString("SettingCode", "TFTFTF");
        option.LoadFromPlayerPrefs();
        string State() => $"row {option.currentIndex} page {option.scrollPage}, shown {string.Join(" ", option.options.Where(o => o.activeSelf).Select(o => o.name))}, " +
            $"code {option.GetStringCode()}, selected {option.selected}, saved {PlayerPrefs.GetString("SettingCode", "")}";
        option.settingsPage.Select(option);
        Host.Run(Host.FrameTime);
        yield return "loaded and selected: " + State();
        foreach (var (what, x, y, confirm, revert) in new[] { ("down", 0f, 1f, false, false), ("right", 1f, 0f, false, false), ("confirm", 0f, 0f, true, false) })
        {
            option.ReceiveInput(x, y, confirm, revert);
            Host.Run(Host.FrameTime);
            yield return $"{what}: " + State();
        }
        option.settingsPage.Select(option);
        foreach (var (what, x, y, confirm, revert) in new[] { ("up x5", 0f, -1f, false, false), ("left", -1f, 0f, false, false), ("revert", 0f, 0f, false, true) })
        {
            for (int i = 0; i < (what == "up x5" ? 5 : 1); i++)
            {
                option.ReceiveInput(x, y, confirm, revert);
            }
            Host.Run(Host.FrameTime);
            yield return $"{what}: " + State();
        }
    }
}
