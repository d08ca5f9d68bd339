/*
 * Drives the LoopbackAudio-based effects, the shared palette colours, the capture camera setting
 * and the menu scripts of the example's scenes on the same Host and Scenes helpers. Spectrum tests
 * build a scene per level, run it for a second or more and compare readings. The colour, camera
 * and menu tests change a field or feed ReceiveInput calls and check the result either at once or
 * after one frame, so they also show what is applied without waiting for a frame.
 */
using System.Linq;
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;
using Xunit;

// The VisualizationEffectBase / LoopbackAudio effects, the colours and the menus in the example's scenes. The scenes'
// tones land in LoopbackAudio's bins 1-2, 7-8 and 32 of 256.
public class ReactiveEffectsTests
{
    private const float Quiet = 0.02f;
    private const float Loud = 0.8f;

    [Fact]
    public void LoopbackAudioGivesTheSpectrumAndEnergyOfEverythingPlaying()
    {
        Host.NewScene(Host.Tones(0.5f, 0f, 700f));
        var second = new GameObject("Second").AddComponent<AudioSource>();
        (second.clip, second.loop) = (Host.Tones(0.2f, 0f, 3000f), true);
        second.Play();
        Host.Run(0.1f);
        LoopbackAudio loopback = LoopbackAudio.instance;
        float[] raw = loopback.GetAllSpectrumData(AudioVisualizationStrategy.Raw);
        float[] scaled = loopback.GetAllSpectrumData(AudioVisualizationStrategy.PostScaled);

        Assert.Equal(256, raw.Length);
        // No bin away from the two tones may exceed 0.05; the bins used are consistent with 256
        // bins of 93.75 Hz each, since 700 / 93.75 ≈ 7.5 and 3000 / 93.75 = 32.
        Assert.All(raw.Select((v, i) => (v, i)).Where(p => p.v > 0.05f), p => Assert.True(p.i is >= 6 and <= 9 or >= 31 and <= 33, $"bin {p.i}"));
        Assert.InRange(System.Array.IndexOf(raw, raw.Max()), 7, 8);
        Assert.InRange(raw[32], 0.19f, 0.21f);
        // PostScaled is expected to be each raw bin doubled and clamped to [0, 1].
        Assert.Equal(raw.Select(v => Mathf.Clamp01(v * 2f)), scaled);
        // PostScaledEnergy is expected to be the mean of the post-scaled bins.
        Assert.Equal(scaled.Average(), loopback.PostScaledEnergy, 5);
        // Once the second source is off, its peak must be gone after one frame.
        second.gameObject.SetActive(false);
        Host.Run(Host.FrameTime);
        Assert.True(loopback.GetAllSpectrumData(AudioVisualizationStrategy.Raw)[32] < 0.01f);
    }

    [Fact]
    public void HokeyPokeyMovesAndRingAroundSpinsWithTheOverallLevel()
    {
        var results = new[] { 0f, Quiet, Loud }.Select(level =>
        {
            VisualizationEffectBase[] dancers = Scenes.Dancers(level);
            Host.Run(1f);
            // dancers[0] is measured by its local x and dancers[1] by how far its forward has
            // turned from +Z.
            return (x: dancers[0].transform.localPosition.x, spin: Vector3.Distance(dancers[1].transform.forward, Vector3.forward));
        }).ToList();

        // In silence the first dancer stays at local x 2.
        Assert.Equal(2f, results[0].x, 3);
        Assert.True(results[1].x < 2.1f && results[2].x > 3f);
        Assert.True(results[2].spin > results[1].spin + 0.3f);

        VisualizationEffectBase[] moved = Scenes.Dancers(0f);
        // Moving the parent must not change the dancer's local x of 2 in silence.
        moved[0].transform.parent.position = new Vector3(10f, 0f, 0f);
        Host.Run(1f);
        Assert.Equal(2f, moved[0].transform.localPosition.x, 3);
    }

    [Fact]
    public void RingAroundTurnsAsFarInASecondAtAnyFrameRate()
    {
        var turns = new[] { 50, 100 }.Select(frames =>
        {
            VisualizationEffectBase[] dancers = Scenes.Dancers(Loud);
            // 50 frames of 1/50 s and 100 frames of 1/100 s both make one second, so equal turns
            // show that rotation scales with frame time.
            PlayerLoop.Run(frames, 1f / frames);
            return Vector3.Distance(dancers[1].transform.forward, Vector3.forward);
        }).ToList();

        Assert.Equal(turns[0], turns[1], 0.05f);
    }

    [Fact]
    public void ReactiveCloudScaleFollowsItsSpectrumRange()
    {
        var scales = new[] { Quiet, Loud }.Select(level =>
        {
            ReactiveCloudScale cloud = Scenes.Cloud(level);
            Host.Run(1f);
            return Mathf.InverseLerp(cloud.restScale.y, cloud.beatScale.y, cloud.transform.localScale.y);
        }).ToList();

        // The kick is the fraction from rest to beat scale.
        Assert.InRange(scales[0], 0f, 0.05f);
        Assert.InRange(scales[1], 0.5f, 1f);
    }

    [Fact]
    public void ReactivePopcornColourAndScaleFollowTheSpectrum()
    {
        var results = new[] { Quiet, Loud }.Select(level =>
        {
            ReactivePopcorn corn = Scenes.ReactivePopcorn(level);
            Host.Run(1f);
            return (corn.GetComponent<MeshRenderer>().material.color, corn.transform.localScale.x);
        }).ToList();

        Assert.True(results[1].color.r > results[0].color.r + 0.1f);
        Assert.True(results[0].x < 1.05f && results[1].x > 1.3f);

        ReactivePopcorn oneBin = Scenes.ReactivePopcorn(Quiet);
        // A range of a single bin, with start equal to end, must still give a scale, which at the
        // Quiet level stays near rest.
        oneBin.startSampleIndex = oneBin.endSampleIndex = 7;
        Host.Run(1f);
        Assert.True(oneBin.transform.localScale.x < 1.05f);
    }

    [Fact]
    public void ReactiveFireworkLaunchesOnSpectrumChangesAndClearsItsChildrenOnDisable()
    {
        ReactiveFirework firework = Scenes.ReactiveFirework(Loud);
        int launched = 0;
        for (int frame = 0; frame < 150; frame++)
        {
            // A trail whose timeAlive is still 0 is counted as newly launched, so each launch is
            // counted in one frame only.
            launched += firework.transform.Cast<Transform>().Count(t => t.GetComponent<FireworkTrail>() != null && t.GetComponent<FireworkTrail>().timeAlive == 0f);
            Host.Run(Host.FrameTime);
        }
        Host.Run(0.5f);

        Assert.Equal(3, launched);
        // After the launches the firework still has child objects.
        Assert.NotEmpty(firework.transform.Cast<Transform>());
        firework.gameObject.SetActive(false);
        Host.Run(Host.FrameTime);
        // Deactivating the firework removes all its children within one frame.
        Assert.Empty(firework.transform.Cast<Transform>());
    }

    [Fact]
    public void ReactiveFireworkOnOneBinLaunchesAtTheSpeedThatBinGives()
    {
        ReactiveFirework firework = Scenes.ReactiveFirework(Loud);
        (firework.startSampleIndex, firework.endSampleIndex, firework.threshold) = (7, 7, 0.2f);
        Host.Run(Host.FrameTime);

        FireworkTrail trail = firework.transform.Cast<Transform>().Select(t => t.GetComponent<FireworkTrail>()).Single(t => t != null);
        // The speed falls between 1 and 90% of launchSpeed.
        Assert.InRange(trail.speed, 1f, firework.launchSpeed * 0.9f);
    }

    [Theory]
    [InlineData(typeof(ReactiveLineMesh), 80)]
    [InlineData(typeof(ReactivePipeMesh), 160)]
    [InlineData(typeof(ReactiveConcentricTrail), 160)]
    [InlineData(typeof(ReactiveRingMesh), 48)]
    public void ReactiveMeshesAreBuiltFromTheSpectrumFrameByFrame(System.Type type, int vertices)
    {
        var sizes = new[] { Quiet, Loud }.Select(level =>
        {
            VisualizationEffectBase effect = Scenes.ReactiveMesh(type, level);
            Host.Run(1.5f);
            Mesh mesh = effect.GetComponent<MeshFilter>().mesh;

            Assert.Equal(vertices, mesh.vertices.Length);
            // The ring mesh has no texture coordinates at all.
            Assert.Equal(type == typeof(ReactiveRingMesh) ? 0 : vertices, mesh.uv.Length);
            Assert.True(mesh.triangles.Length >= vertices && mesh.triangles.Length % 3 == 0 && mesh.triangles.Max() < vertices);
            return mesh.vertices.Max(v => type == typeof(ReactivePipeMesh) ? new Vector3(v.x, 0f, v.z).magnitude : v.y);
        }).ToList();

        // Loud must exceed quiet by 0.5 in absolute size, not by a ratio.
        Assert.True(sizes[1] > sizes[0] + 0.5f, $"quiet {sizes[0]}, loud {sizes[1]}");
    }

    [Fact]
    public void ReactiveConcentricTrailInSilenceHasNumbersForTextureCoordinates()
    {
        VisualizationEffectBase trail = Scenes.ReactiveMesh(typeof(ReactiveConcentricTrail), 0f);
        Host.Run(1.5f);

        // A silent spectrum must not yield NaN in any v coordinate.
        Assert.All(trail.GetComponent<MeshFilter>().mesh.uv, uv => Assert.False(float.IsNaN(uv.y)));
    }

    // Quiet tones raise a low, gentle landscape: its slope shading stays low towards the next band as along the line
    [Theory]
    [InlineData(ReactiveLineMesh.UVProjection.Slope)]
    [InlineData(ReactiveLineMesh.UVProjection.SlopeAndAltitude)]
    public void ReactiveLineMeshShadesTheSlopeToItsNeighbouringBands(ReactiveLineMesh.UVProjection mode)
    {
        var line = (ReactiveLineMesh)Scenes.ReactiveMesh(typeof(ReactiveLineMesh), Quiet);
        line.uvProjectionMode = mode;
        Host.Run(1.5f);

        // In both modes every u coordinate must stay between 0.02 and 0.1.
        Assert.All(line.GetComponent<MeshFilter>().mesh.uv, uv => Assert.InRange(uv.x, 0.02f, 0.1f));
    }

    // A silent ring: the same mesh wherever its object stands and however it is turned; each frame's mesh replaces the last
    [Fact]
    public void ReactiveRingMeshIsBuiltAroundItsOwnCentreAndReleasesTheMeshItReplaces()
    {
        VisualizationEffectBase ring = Scenes.ReactiveMesh(typeof(ReactiveRingMesh), 0f);
        Host.Run(Host.FrameTime);
        Mesh first = ring.GetComponent<MeshFilter>().mesh;
        Vector3[] atTheOrigin = first.vertices;
        ring.transform.position = new Vector3(3f, 2f, 0f);
        // Moved to (3, 2, 0) and turned 90° about x.
        ring.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Host.Run(Host.FrameTime);

        Assert.True(first == null);
        // The vertices match those built at the origin, so the mesh is built in the object's local
        // space.
        Assert.Equal(atTheOrigin, ring.GetComponent<MeshFilter>().mesh.vertices);
    }

    [Fact]
    public void ColourOverrideTakesThePaletteColoursAndFollowsTheirChangesUntilDestroyed()
    {
        ColourOverride coloured = Scenes.ColourOverride();
        coloured.myColourOffset = 1;
        Host.Run(Host.FrameTime);
        Color[] palette = AudioControls.instance.globalColors;
        string Colours() => string.Join(" ", coloured.GetComponent<MeshRenderer>().materials.Select(m => m.color));

        // With offset 1 the two materials take palette colours 1 and 2.
        Assert.Equal($"{palette[1]} {palette[2]}", Colours());
        AudioControls.instance.currentVisualizer = 4;
        // No frame runs before this check, so a change of visualiser must recolour at once; with a
        // 3-colour palette, (4 + 1) % 3 = 2 and (4 + 2) % 3 = 0.
        Assert.Equal($"{palette[2]} {palette[0]}", Colours());
        AudioControls.instance.globalColors = new[] { Color.black, Color.white };
        // With two colours, (4 + 1) % 2 = 1 gives white and (4 + 2) % 2 = 0 gives black.
        Assert.Equal($"{Color.white} {Color.black}", Colours());
        Material[] materials = coloured.GetComponent<MeshRenderer>().materials;
        Object.Destroy(coloured.gameObject);
        Host.Run(Host.FrameTime);
        AudioControls.instance.globalColors = new[] { Color.white, Color.black };
        // The materials of the destroyed object keep their colours when the palette changes again.
        Assert.Equal($"{Color.white} {Color.black}", string.Join(" ", materials.Select(m => m.color)));
    }

    [Fact]
    public void CameraShadowToggleSetsCameraOccludingWhileEnabled()
    {
        CameraShadowToggle toggle = Scenes.CameraShadowToggle();
        Assert.True(toggle.captureCam.CameraOccluding);
        toggle.gameObject.SetActive(false);
        // CameraOccluding is cleared as soon as the object is deactivated, without running a
        // frame.
        Assert.False(toggle.captureCam.CameraOccluding);
    }

    [Fact]
    public void UIObjectDisablerShowsItsObjectsOnlyOnItsPage()
    {
        UIObjectDisabler[] pages = Scenes.UIPages();
        UIManager.instance.currentIndex = 1;
        Host.Run(Host.FrameTime);

        // With page 1 current, only the second disabler's object is active.
        Assert.Equal(new[] { false, true }, pages.Select(p => p.objectList[0].activeSelf));
    }

    [Fact]
    public void SettingOptionVisualiserMovesTogglesConfirmsAndReverts()
    {
        SettingOptionVisualiser option = Scenes.Settings();
        // The saved code is written before LoadFromPlayerPrefs, so the option starts as TFTFTF.
        PlayerPrefs.SetString("SettingCode", "TFTFTF");
        option.LoadFromPlayerPrefs();
        option.selected = true;
        // A vertical input of 1 moves the selection from 0 to 1; a horizontal input then toggles
        // entry 1 from F to T.
        option.ReceiveInput(0f, 1f, false, false);
        option.ReceiveInput(-1f, 0f, false, false);
        Host.Run(Host.FrameTime);

        Assert.Equal("TTTFTF", option.GetStringCode());
        Assert.Equal(new[] { "Option 1" }, option.options.Where(o => o.activeSelf).Select(o => o.name));
        // The third argument confirms: it deselects the option and saves the code to PlayerPrefs.
        option.ReceiveInput(0f, 0f, true, false);
        Assert.False(option.selected);
        Assert.Equal("TTTFTF", PlayerPrefs.GetString("SettingCode", ""));

        option.selected = true;
        for (int i = 0; i < 4; i++)
        {
            option.ReceiveInput(0f, 1f, false, false);
        }
        option.ReceiveInput(1f, 0f, false, false);
        option.ReceiveInput(0f, 0f, false, true);
        // Four more steps take the selection from 1 to 5, that is page 1, place 1, with four
        // places a page.
        Assert.Equal((1, 1), (option.currentIndex, option.scrollPage));
        // The fourth argument backs out, so the toggle of entry 5 is undone and the saved code is
        // left unchanged.
        Assert.Equal("TTTFTF", option.GetStringCode());
        Assert.False(option.selected);
        Assert.Equal("TTTFTF", PlayerPrefs.GetString("SettingCode", ""));
    }

    // Six visualisers fill page 0 and half of page 1; eight fill both pages
    [Fact]
    public void SettingOptionVisualiserScrollsOverItsPagesOnlyAndTogglesOnlyItsVisualisers()
    {
        SettingOptionVisualiser option = Scenes.Settings();
        option.selected = true;
        option.ReceiveInput(0f, -1f, false, false);
        // Moving down from 0 wraps to the last place of the last page, place 3 of page 1, which is
        // empty with six visualisers, so the toggle changes nothing.
        option.ReceiveInput(1f, 0f, false, false);

        Assert.Equal((3, 1, "TTTTTT"), (option.currentIndex, option.scrollPage, option.GetStringCode()));
        option.visualisers.AddRange(new[] { new GameObject("Visualiser 6"), new GameObject("Visualiser 7") });
        option.enabledArray.AddRange(new[] { true, true });
        // With eight visualisers the inputs toggle entry 7, wrap up to entry 0, toggle it, then
        // wrap back down to place 3 of page 1.
        foreach (var (x, y) in new[] { (1f, 0f), (0f, 1f), (1f, 0f), (0f, -1f) })
        {
            option.ReceiveInput(x, y, false, false);
        }
        Assert.Equal((3, 1, "FTTTTTTF"), (option.currentIndex, option.scrollPage, option.GetStringCode()));
    }
}
