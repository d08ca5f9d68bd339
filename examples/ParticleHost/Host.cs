using System;
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

// Unity's part: a scene with its audio, objects built from the script classes with the inspector values given
public static class Host
{
    public const float FrameTime = 0.02f;

    private static GameObject prefabs;

    // Two seconds of stereo sine tones (Hz), each at amplitude / count; with pulsesPerSecond > 0 the sound is on for
    // the first half of each pulse only
    public static AudioClip Tones(float amplitude, float pulsesPerSecond, params float[] hz)
    {
        int rate = AudioSettings.outputSampleRate;
        var data = new float[rate * 2 * 2];
        for (int i = 0; i < rate * 2; i++)
        {
            float t = (float)i / rate;
            float on = pulsesPerSecond > 0f && t * pulsesPerSecond % 1f >= 0.5f ? 0f : 1f;
            float sum = 0f;
            foreach (float f in hz)
            {
                sum += Mathf.Sin(2f * Mathf.PI * f * t);
            }
            data[i * 2] = data[i * 2 + 1] = sum * amplitude / hz.Length * on;
        }
        AudioClip clip = AudioClip.Create("Tones", rate * 2, 2, rate, false);
        clip.SetData(data, 0);
        return clip;
    }

    // A fresh player whose scene plays the clip (looped) through an AudioSource, with AudioPeer (bands bands),
    // LoopbackAudio, AudioControls and UIManager beside it
    public static GameObject NewScene(AudioClip clip, int bands = 8, int seed = 1)
    {
        PlayerLoop.Reset(seed);
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var audio = new GameObject("Audio");
        audio.SetActive(false);
        var source = audio.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = true;
        audio.AddComponent<AudioPeer>().objectCount = bands;
        audio.AddComponent<LoopbackAudio>();
        audio.AddComponent<AudioControls>().globalColors = new[] { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f) };
        audio.AddComponent<UIManager>();
        audio.SetActive(true);
        source.Play();
        return audio;
    }

    // An object with a T (and the other components), its inspector values set by setup before it wakes
    public static T Spawn<T>(string name, Action<T> setup = null, params Type[] others) where T : Component
    {
        return Build(name, false, setup, others);
    }

    // The same, as a prefab: kept under an inactive root, so only its clones run
    public static T Prefab<T>(string name, Action<T> setup = null, params Type[] others) where T : Component
    {
        return Build(name, true, setup, others);
    }

    private static T Build<T>(string name, bool prefab, Action<T> setup, Type[] others) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (Type type in others)
        {
            go.AddComponent(type);
        }
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        if (prefab)
        {
            go.transform.parent = prefabs.transform;
        }
        go.SetActive(true);
        return component;
    }

    public static void Run(float seconds)
    {
        PlayerLoop.Run(Mathf.RoundToInt(seconds / FrameTime), FrameTime);
    }

    public static Gradient Rainbow()
    {
        return new Gradient
        {
            colorKeys = new[] { new GradientColorKey(new Color(1f, 0f, 0f), 0f), new GradientColorKey(new Color(0f, 1f, 0f), 0.5f), new GradientColorKey(new Color(0f, 0f, 1f), 1f) },
        };
    }
}
