/*
 * Draws a scrolling, terrain-like surface from rows of audio heights. Each LateUpdate adds one
 * spectrum sample per vertex to storedAmplitude, and every interval seconds CreateBand turns the
 * per-frame averages into a new band of vertexCount points laid from lineStart to lineEnd.
 * UpdateBands pushes every band along scrollDirection at a speed that follows the overall energy,
 * and drops bands that have travelled past maxDistance. UpdateMesh then smooths all bands,
 * stitches neighbouring bands into strips of quads and assigns UVs according to uvProjectionMode.
 */
using Assets.Scripts.ReactiveEffects.Base;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The required MeshFilter is the component that Start assigns the generated mesh to.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ReactiveLineMesh : VisualizationEffectBase
{
    public int vertexCount = 20;
    public float minRadius = 2f;
    public Vector3 lineStart = new Vector3(-10, 0, 0);
    public Vector3 lineEnd = new Vector3(10, 0, 0);
    public Vector3 scrollDirection = new Vector3(0f, 0f, 1f);
    public float maxDistance = 10f;
    public float maxHeight = 12f;
    public float scaleTime = 2f;
    public bool setBandCount;
    public float interval = 1f;
    public float restScale;
    public float beatScale;
    public float scrollSpeed = 1f;
    /// <summary>
    /// Starts at 3, which is the speed UpdateBands aims for when the overall energy is 0.
    /// </summary>
    private float currentSpeed = 3;
    /// <summary>
    /// Per-second rate of the across-band blend in the second smoothing pass of UpdateMesh.
    /// </summary>
    private float smoothValue = 1f;
    /// <summary>
    /// bands and times are parallel lists that are added to and removed from together.
    /// </summary>
    private List<Vector3[]> bands = new List<Vector3[]>();
    private List<float> times = new List<float>();
    public enum UVProjection { Height, Slope, SlopeAndAltitude }
    public UVProjection uvProjectionMode;

    private Mesh mesh;

    private float intervalTimer;
    public int smoothSize = 2;
    public float smoothStrength = 0.5f;

    /// <summary>
    /// No enable hook allocates this array, so it keeps its serialized size until LateUpdate grows
    /// it to vertexCount.
    /// </summary>
    public float[] storedAmplitude;
    float storageTicks;
    public bool flipNormals;

    void Start()
    {
        base.Start();
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    void LateUpdate()
    {
        intervalTimer += Time.deltaTime;
        if (storedAmplitude.Length < vertexCount)
        {
            Debug.Log(storedAmplitude.Length);
            storedAmplitude = new float[vertexCount];
            Debug.Log(storedAmplitude.Length);
        }
        // The new band is built from the sums collected before this frame, and the sums then
        // restart for the next band.
        if (intervalTimer >= interval)
        {
            intervalTimer = 0f;
            CreateBand();

            System.Array.Clear(storedAmplitude, 0, vertexCount);
            storageTicks = 0;

        }

        // Access all the spectrum data across all bands
        float[] spectrumData = this.LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);
        int startSample = Mathf.Clamp(startSampleIndex, 0, spectrumData.Length - 1);
        int endSample = Mathf.Clamp(endSampleIndex, 0, spectrumData.Length - 1);

        // Ensure that startSample is not greater than endSample
        if (startSample > endSample)
        {
            Debug.LogError("startSampleIndex should not be greater than endSampleIndex");

        }
        // Calculate the number of samples per segment
        float samplesPerSegment = (float)(endSample - startSample + 1) / vertexCount;

        // Each vertex reads an evenly spaced sample: samples 0 to 99 over 20 vertices gives 5 per
        // vertex, so vertex 7 reads sample 35. The value is scaled by the global and
        // per-visualiser amplification before it is added.
        for (int i = 0; i < vertexCount; i++)
        {
            // Calculate the sample index for this iteration
            int currentIndex = startSample + Mathf.FloorToInt(i * samplesPerSegment);
            currentIndex = Mathf.Clamp(currentIndex, startSample, endSample);
            
            storedAmplitude[i] += this.LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy)[currentIndex] * AudioControls.instance.globalAmplificationModifier * visualiserAmpMod;
        }

        storageTicks++;

        UpdateBands();
        UpdateMesh();
    }

    void CreateBand(float delay = 0f)
    {
        Vector3[] band = new Vector3[vertexCount];
        float bandWidth = Vector3.Distance(lineStart, lineEnd) / (vertexCount - 1);
        for (int i = 0; i < vertexCount; i++)
        {
            // The average per frame since the last band; Mathf.Lerp clamps it to 0..1, so heights
            // run from 0 to maxHeight.
            float amplitude =(storageTicks>0)? storedAmplitude[i]/ storageTicks : 0;

            // Points are evenly spaced from lineStart to lineEnd; with 5 vertices the factors are
            // 0, 0.25, 0.5, 0.75 and 1. Only x and z are kept, so the height comes from the audio
            // alone.
            Vector3 point = Vector3.Lerp(lineStart, lineEnd, (float)i / (vertexCount - 1));
            band[i] = new Vector3(point.x, Mathf.Lerp(0, maxHeight, amplitude), point.z);
        }
        bands.Add(band);
        times.Add(Time.time - delay);
    }
    void UpdateBands()
    {
        // The target speed moves from 3 at zero energy toward scrollSpeed as the energy rises.
        // currentSpeed closes damping of the gap each frame, not each second.
        currentSpeed = Mathf.Lerp(currentSpeed, Mathf.Lerp(3, scrollSpeed, this.LoopbackAudio.PostScaledEnergy), damping);

        // Walks backwards so that removals do not skip entries.
        for (int i = bands.Count - 1; i >= 0; i--)
        {
            // Calculate time elapsed since band creation to ensure smooth scrolling
            float t = (Time.time - times[i]) / scaleTime;
            // Every vertex moves by the same step. The band is dropped once its first vertex is
            // more than maxDistance from lineStart, and that distance includes the vertex's
            // height. For example, scrolling along (0, 0, 1) at speed 3 with maxDistance 10, a
            // flat band lasts about 3.3 seconds.
            for (int j = 0; j < vertexCount; j++)
            {
                // Scroll the band slowly over time based on the elapsed time
                bands[i][j] += scrollDirection * currentSpeed * Time.deltaTime;
            }

            // Check if the band has passed a set distance
            if (Vector3.Distance(bands[i][0], lineStart) > maxDistance)
            {
                // Destroy the band when it reaches the maximum distance
                bands.RemoveAt(i);
                times.RemoveAt(i);
            }
        }
    }
    void UpdateMesh()
    {
        // Fewer than two bands give no strip to draw.
        if (bands.Count < 2)
            return;

        // Lists to hold vertex data for mesh generation
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvSlopeData = new List<Vector2>();

        // Smoothen vertices using smoothing
        Vector3[][] smoothedVertices = new Vector3[bands.Count][];
        for (int i = 0; i < bands.Count; i++)
        {
            smoothedVertices[i] = new Vector3[vertexCount];
        }

        // Vertex smoothing
        for (int i = 0; i < bands.Count; i++)
        {
            for (int j = 0; j < vertexCount; j++)
            {
                // Box-averages each vertex over a (2 * smoothSize + 1) square of neighbours in
                // band and vertex index. The centre is counted twice, once here and once when k
                // and l are both 0, so an interior vertex with smoothSize 2 averages 26 samples.
                // Whole positions are averaged, so end vertices are pulled toward the middle of
                // the band and the outer bands toward their neighbours.
                Vector3 smoothedVertex = bands[i][j];
                int smoothCount = 1;

                // Smooth vertex position based on neighboring vertices and bands
                for (int k = -smoothSize; k <= smoothSize; k++)
                {
                    for (int l = -smoothSize; l <= smoothSize; l++)
                    {
                        int neighborJ = j + k;
                        int neighborI = i + l;

                        // Ensure neighbor indices are within bounds
                        if (neighborJ >= 0 && neighborJ < vertexCount && neighborI >= 0 && neighborI < bands.Count)
                        {
                            smoothedVertex += bands[neighborI][neighborJ];
                            smoothCount++;
                        }
                    }
                }

                // Average the smoothed vertex position
                smoothedVertices[i][j] = smoothedVertex / smoothCount;
            }
        }

        // Gradient magnitude smoothing
        for (int i = 0; i < bands.Count; i++)
        {
            Vector3[] vertices1 = smoothedVertices[i];

            for (int j = 0; j < vertexCount; j++)
            {
                // Averages only across bands at the same vertex index, again counting the centre
                // twice. Rows are updated in place, so later bands see earlier ones that are
                // already blended. Each vertex then moves smoothValue * deltaTime of the way
                // toward that average, which is about 1.7% with smoothValue 1 at 60 frames per
                // second.
                Vector3 currentVertex = vertices1[j];
                int smoothCount = 1;

                // Smooth gradient magnitude based on neighboring vertices and bands
                for (int k = -smoothSize; k <= smoothSize; k++)
                {
                    int neighborI = i + k;

                    // Ensure neighbor band index is within bounds
                    if (neighborI >= 0 && neighborI < bands.Count)
                    {
                        Vector3[] vertices2 = smoothedVertices[neighborI];

                        // Smooth vertex
                            currentVertex += vertices2[j];
                            smoothCount++;
 
                    }
                }

                // Average the smoothed gradient magnitude
                smoothedVertices[i][j] = Vector3.Lerp(smoothedVertices[i][j], currentVertex / smoothCount, smoothValue * Time.deltaTime);

            }
        }

        // Generate mesh vertices and triangles with smoothed values
        for (int i = 0; i < bands.Count - 1; i++)
        {
            Vector3[] vertices1 = smoothedVertices[i];
            Vector3[] vertices2 = smoothedVertices[i + 1];

            for (int j = 0; j < vertexCount; j++)
            {
                // Each pair of bands adds two vertices per column, band i first and then band i +
                // 1.
                vertices.Add(vertices1[j]);
                vertices.Add(vertices2[j]);

                // Calculate UV coordinates based on selected mode
                switch (uvProjectionMode)
                {
                    case UVProjection.Height:
                        // Height mode: u stays at 0.5 and v is the height over 0.45 * maxHeight,
                        // clamped to 0.02..0.98. With maxHeight 12, a height of 2.7 gives 0.5.
                        uvSlopeData.Add(new Vector2(0.5f, Mathf.Clamp(vertices1[j].y / (0.45f * maxHeight), .02f, .98f)));
                        uvSlopeData.Add(new Vector2(0.5f, Mathf.Clamp(vertices2[j].y / (0.45f * maxHeight), .02f, .98f)));
                        break;

                    case UVProjection.Slope:
                        float gradientMagnitude = 0f;

                        // Smooth the gradient magnitude based on the slope of 5 connected vertices
                        if (j > 0 && j < vertexCount - 1)
                        {
                            Vector3 direction1 = vertices1[j] - vertices1[j - 1];
                            Vector3 direction2 = vertices1[j + 1] - vertices1[j];

                            Vector3 planeVector1 = new Vector3(direction1.x, 0f, direction1.z);
                            Vector3 planeVector2 = new Vector3(direction2.x, 0f, direction2.z);

                            // Slope along the band is rise over horizontal run, and the absolute
                            // value of atan(slope) / PI lies in 0..0.5. A 45-degree step (rise 1,
                            // run 1) gives 0.25; a vertical step with zero run gives 0.5.
                            float slope1 = direction1.y / planeVector1.magnitude;
                            float slope2 = direction2.y / planeVector2.magnitude;

                            gradientMagnitude = Mathf.Max(Mathf.Abs(Mathf.Atan(slope1) / Mathf.PI), Mathf.Abs(Mathf.Atan(slope2) / Mathf.PI));
                        }

                        // Across-band slopes compare the smoothed vertex with the unsmoothed
                        // neighbouring bands, and the steepest slope found becomes u. End vertices
                        // and end bands skip the side they do not have.
                        if (i > 0 && i < bands.Count - 1)
                        {
                            Vector3[] bandPreviousVertices = bands[i - 1];
                            Vector3[] bandNextVertices = bands[i + 1];

                            if (j < vertexCount)
                            {
                                Vector3 direction1 = vertices1[j] - bandPreviousVertices[j];
                                Vector3 direction2 = vertices1[j] - bandNextVertices[j];

                                Vector3 planeVector1 = new Vector3(direction1.x, 0f, direction1.z);
                                Vector3 planeVector2 = new Vector3(direction2.x, 0f, direction2.z);

                                float slope1 = direction1.y / planeVector1.magnitude;
                                float slope2 = direction2.y / planeVector2.magnitude;

                                gradientMagnitude = Mathf.Max(gradientMagnitude, Mathf.Abs(Mathf.Atan(slope1) / Mathf.PI), Mathf.Abs(Mathf.Atan(slope2) / Mathf.PI));
                            }
                        }

                        // Clamp gradient magnitude between 0 and 1
                        gradientMagnitude = Mathf.Clamp01(gradientMagnitude);
                       


                        // Use gradient magnitude for UV.x coordinates
                        uvSlopeData.Add(new Vector2(Mathf.Clamp(gradientMagnitude, .02f, .98f), Mathf.Clamp(vertices1[j].y / maxHeight, .02f, .98f)));
                        // The band i + 1 vertex reuses the u measured on band i. In this mode v is
                        // the height over the full maxHeight.
                        uvSlopeData.Add(new Vector2(Mathf.Clamp(gradientMagnitude, .02f, .98f), Mathf.Clamp(vertices2[j].y / maxHeight, .02f, .98f)));
                        break;
                    // Uses the same slope-based u as Slope mode, with v scaled by 0.45 * maxHeight
                    // as in Height mode.
                    case UVProjection.SlopeAndAltitude:
                        
                        float gradientMagnitude2 = 0f;

                        if (j > 0 && j < vertexCount - 1)
                        {
                            Vector3 direction1 = vertices1[j] - vertices1[j - 1];
                            Vector3 direction2 = vertices1[j + 1] - vertices1[j];

                            Vector3 planeVector1 = new Vector3(direction1.x, 0f, direction1.z);
                            Vector3 planeVector2 = new Vector3(direction2.x, 0f, direction2.z);

                            float slope1 = direction1.y / planeVector1.magnitude;
                            float slope2 = direction2.y / planeVector2.magnitude;

                            gradientMagnitude2 = Mathf.Max(Mathf.Abs(Mathf.Atan(slope1) / Mathf.PI), Mathf.Abs(Mathf.Atan(slope2) / Mathf.PI));
                        }

                        if (i > 0 && i < bands.Count - 1)
                        {
                            Vector3[] bandPreviousVertices = bands[i - 1];
                            Vector3[] bandNextVertices = bands[i + 1];

                            if (j < vertexCount)
                            {
                                Vector3 direction1 = vertices1[j] - bandPreviousVertices[j];
                                Vector3 direction2 = vertices1[j] - bandNextVertices[j];

                                Vector3 planeVector1 = new Vector3(direction1.x, 0f, direction1.z);
                                Vector3 planeVector2 = new Vector3(direction2.x, 0f, direction2.z);

                                float slope1 = direction1.y / planeVector1.magnitude;
                                float slope2 = direction2.y / planeVector2.magnitude;

                                gradientMagnitude2 = Mathf.Max(gradientMagnitude2, Mathf.Abs(Mathf.Atan(slope1) / Mathf.PI), Mathf.Abs(Mathf.Atan(slope2) / Mathf.PI));
                            }
                        }

                        // Clamp gradient magnitude between 0 and 1
                        gradientMagnitude2 = Mathf.Clamp01(gradientMagnitude2);

                        // Use gradient magnitude for UV.x coordinates
                        uvSlopeData.Add(new Vector2(Mathf.Clamp(gradientMagnitude2, .02f, .98f), Mathf.Clamp(vertices1[j].y / (0.45f * maxHeight), .02f, .98f)));
                        uvSlopeData.Add(new Vector2(Mathf.Clamp(gradientMagnitude2, .02f, .98f), Mathf.Clamp(vertices2[j].y / (0.45f * maxHeight), .02f, .98f)));


                        break;
                }

                // The strip is open at both ends, so the last column starts no quad.
                if (j < vertexCount - 1)
                {
                    // Example: with 20 vertices, pair 1, column 4 gives 40 + 8 = 48. base and base
                    // + 1 are column j of bands i and i + 1, and base + 2 and base + 3 are column
                    // j + 1.
                    int baseIndex = i * vertexCount * 2 + j * 2;
                    // flipNormals reverses the winding of both triangles, which swaps the side
                    // Unity treats as the front and the direction of the recalculated normals.
                    if (flipNormals)
                    {
                        triangles.Add(baseIndex);
                        triangles.Add(baseIndex + 1);
                        triangles.Add(baseIndex + 2);

                        //order switched around
                        triangles.Add(baseIndex + 1);
                        triangles.Add(baseIndex + 3);
                        triangles.Add(baseIndex + 2);
                    }
                    else
                    {
                        triangles.Add(baseIndex);
                        triangles.Add(baseIndex + 2);
                        triangles.Add(baseIndex + 1);

                        triangles.Add(baseIndex + 1);
                        triangles.Add(baseIndex + 2);
                        triangles.Add(baseIndex + 3);
                    }
                }
            }
        }

        // Update mesh data
        mesh.Clear();
        // Clearing the mesh before this lets the vertex count drop without the old triangle list
        // pointing past the new vertex array.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvSlopeData.ToArray();
        mesh.RecalculateNormals();
    }
}
