/*
 * Emits a ring of vertexCount points every interval seconds and draws a surface between
 * consecutive rings as they shrink toward the centre. Each LateUpdate adds one spectrum sample per
 * vertex to storedAmplitude. When a ring is emitted, those sums are divided by the number of
 * frames counted to set the ring's heights, and then cleared. UpdateRings moves every ring inward
 * and drops it after scaleTime seconds, and UpdateMesh rebuilds the whole mesh from the rings that
 * remain.
 */
using System.Collections.Generic;
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

public class ReactiveConcentricTrail : VisualizationEffectBase
{
    public int vertexCount = 20;
    public float radius = 5f;
    public float scaleTime = 2f;
    public bool scaleY;
    public float interval = 1f;
    public float restScale;
    public float beatScale;
    public float beatMagnitude = 40;
    /// <summary>
    /// rings, ringUVs and times are parallel lists: entry n of each belongs to the same ring, and
    /// the three are added to and removed from together.
    /// </summary>
    private List<Vector3[]> rings = new List<Vector3[]>();
    private List<Vector2[]> ringUVs = new List<Vector2[]>();
    private List<float> times = new List<float>();

    private Mesh mesh;

    private float intervalTimer;
    public int smoothSize = 2;
    public float smoothStrength = 0.5f;

    public float[] storedAmplitude;
    float storageTicks;
    public float multi = 0.2f;

    void Start()
    {
        base.Start();
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    void OnEnable()
    {
        // Reallocated on every enable, so sums left from an earlier run are discarded.
        storedAmplitude = new float[vertexCount];
    }

    void LateUpdate()
    {
        intervalTimer += Time.deltaTime;
        // beatScale is overwritten every frame from the overall energy, so its inspector value
        // only matters before the first LateUpdate.
        beatScale = this.LoopbackAudio.PostScaledEnergy * beatMagnitude;

        if (storedAmplitude.Length < vertexCount)
        {
            Debug.Log(storedAmplitude.Length);
            storedAmplitude = new float[vertexCount];
            Debug.Log(storedAmplitude.Length);
        }
        // The new ring is built from the sums gathered before this frame; this frame's samples
        // then start the sums for the next ring.
        if (intervalTimer >= interval)
        {
            intervalTimer = 0f;
            CreateRing();

            System.Array.Clear(storedAmplitude, 0, vertexCount);
            storageTicks = 0;

        }
        float[] spectrumData = GetAudioDataArray();
        // Clamp the indexes to valid range within the array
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
        // vertex, so vertex 7 reads sample 35.
        for (int i = 0; i < vertexCount; i++)
        {
            // Calculate the sample index for this iteration
            int currentIndex = startSample + Mathf.FloorToInt(i * samplesPerSegment);
            currentIndex = Mathf.Clamp(currentIndex, startSample, endSample);

            storedAmplitude[i] += this.LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy)[currentIndex] * AudioControls.instance.globalAmplificationModifier * multi;
        }

        storageTicks ++;

        UpdateRings();
        UpdateMesh();
    }

    void CreateRing(float delay = 0f)
    {
        Vector3[] ring = new Vector3[vertexCount];
        float angleStep = 360f / vertexCount;

        for (int i = 0; i < vertexCount; i++)
        {
            // Averages the sums over the frames counted. Mathf.Lerp clamps the average to 0..1, so
            // heights stay between 0 and beatScale.
            float amplitude = storageTicks > 0 ? storedAmplitude[i] / storageTicks : 0;
            float currValue = Mathf.Lerp(0, beatScale, amplitude);
            float angle = Mathf.Deg2Rad * (i * angleStep);
            ring[i] = new Vector3(
                Mathf.Cos(angle) * radius,
                currValue,
                Mathf.Sin(angle) * radius
            );
        }

        rings.Add(ring);

        Vector2[] ringUV = new Vector2[vertexCount];

        for (int i = 0; i < vertexCount; i++)
        {
            // u runs from 0 at the first vertex to 1 at the last, and v is the height as a share
            // of beatScale.
            float normalizedIndex = (float)i / (vertexCount - 1);
            float v = beatScale != 0 ? (ring[i].y / beatScale) : 0f; // Normalize y to [0, 1]
            ringUV[i] = new Vector2(normalizedIndex, v);
        }

        ringUVs.Add(ringUV);
        times.Add(Time.time - delay);
    }
    void UpdateRings()
    {
        // Walks backwards so that RemoveAt does not shift entries that are still to be visited.
        for (int i = rings.Count - 1; i >= 0; i--)
        {
            float t = Time.time - times[i];
            if (t / scaleTime >= 1)
            {
                rings.RemoveAt(i);
                ringUVs.RemoveAt(i); // Remove corresponding UVs
                times.RemoveAt(i);
            }
            else
            {
                for (int j = 0; j < vertexCount; j++)
                {
                    // Moving step * radius each frame covers radius in scaleTime seconds, so a
                    // ring reaches the centre axis just as its age reaches scaleTime and it is
                    // removed.
                    float step = Time.deltaTime / scaleTime;
                    rings[i][j] = Vector3.MoveTowards(rings[i][j], new Vector3(0, rings[i][j].y, 0), step * radius);

                    if (scaleY)
                    {
                        rings[i][j].y = Mathf.MoveTowards(rings[i][j].y, 0, step * (beatScale - restScale));
                        ringUVs[i][j].y = Mathf.MoveTowards(ringUVs[i][j].y, 0, step * (beatScale - restScale));
                    }
                }
            }
        }
    }
    void UpdateMesh()
    {
        // At least two rings are needed to form a surface between them.
        if (rings.Count < 2)
            return;

        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> complexUV = new List<Vector2>(); // Separate list for complexUV

        for (int i = 0; i < rings.Count - 1; i++)
        {
            Vector3[] ring1 = rings[i];
            Vector3[] ring2 = rings[i + 1];

            for (int j = 0; j < vertexCount; j++)
            {
                int nextJ = (j + 1) % vertexCount;

                vertices.Add(ring1[j]);
                vertices.Add(ring2[j]);
                vertices.Add(ring1[nextJ]);
                vertices.Add(ring2[nextJ]);

                Vector2[] uv1 = ringUVs[i];
                Vector2[] uv2 = ringUVs[i + 1];
                complexUV.Add(uv1[j]); // Assign complexUV
                complexUV.Add(uv2[j]); // Assign complexUV
                complexUV.Add(uv1[nextJ]); // Assign complexUV
                complexUV.Add(uv2[nextJ]); // Assign complexUV

                // Every quad gets four vertices of its own, so its first index is four times the
                // quad number: with 20 vertices, ring 1 column 3 starts at (20 + 3) * 4 = 92.
                // nextJ joins the last column back to vertex 0.
                int baseIndex = (i * vertexCount + j) * 4;
                triangles.Add(baseIndex);
                triangles.Add(baseIndex + 2);
                triangles.Add(baseIndex + 1);
                triangles.Add(baseIndex + 1);
                triangles.Add(baseIndex + 2);
                triangles.Add(baseIndex + 3);
            }
        }

        // Clearing first lets the vertex count drop without the old triangle list pointing past
        // the new vertex array.
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = complexUV.ToArray(); // Use complexUV for uv
        mesh.RecalculateNormals();
    }
}
