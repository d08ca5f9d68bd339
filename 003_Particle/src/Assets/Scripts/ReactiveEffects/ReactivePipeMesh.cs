using Assets.Scripts.ReactiveEffects.Base;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a tube from rings laid down every interval seconds. Each vertex's radius follows the
/// spectrum averaged over that interval, and the rings scroll until they pass ±maxHeight.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ReactivePipeMesh : VisualizationEffectBase
{
    public int vertexCount = 20;        // Number of vertices in each ring
    public float minRadius = 2f;        // Radius of the rings
    public float maxRadius = 5f;        // Radius of the rings
    public float maxHeight = 12f;       // Height of the rings
    public float scaleTime = 2f;        // Vanish Time
    public float interval = 1f;         // Sample interval
    public float scrollSpeed = 1f;      // Upward scroll speed

    private Mesh mesh;

    private List<Vector3[]> rings = new List<Vector3[]>();
    private List<Vector2[]> ringUVs = new List<Vector2[]>();

    private List<float> times = new List<float>();

    public bool setBandCount = false;

    public int smoothSize = 2;
    public float smoothStrength = 0.5f;
    public float multi = 0.2f;

    private float intervalTimer;
    public float restScale;
    public float beatScale;

    public float[] storedAmplitude;
    private float storageTicks;

    /// <summary>
    /// base.Start must stay, or LoopbackAudio is never set.
    /// </summary>
    private void Start()
    {
        base.Start();
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    private void LateUpdate()
    {
        intervalTimer += Time.deltaTime;

        // Resize or initialize the stored amplitude array
        if (storedAmplitude.Length < vertexCount)
        {
            // The array only grows. A longer array is kept and its extra entries are ignored.
            storedAmplitude = new float[vertexCount];
        }

        // When interval time is reached, create a ring and reset storedAmplitude
        if (intervalTimer >= interval)
        {
            // The ring is built from the amplitudes gathered since the last ring. The accumulator
            // is then reset so the next ring averages only its own interval.
            intervalTimer = 0f;
            CreateRing();
            System.Array.Clear(storedAmplitude, 0, vertexCount); // Clear the stored amplitudes
            storageTicks = 0;
        }

        // Sample the spectrum data and store the amplitude for this tick
        var spectrumData = LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);

        int clampedStart = Mathf.Clamp(startSampleIndex, 0, spectrumData.Length - 1);
        int clampedEnd = Mathf.Clamp(endSampleIndex, 0, spectrumData.Length - 1);

        if (clampedStart > clampedEnd)
        {
            Debug.LogError("startSampleIndex should not be greater than endSampleIndex");
        }

        // Example: bins 0..31 with vertexCount 20 give a factor of 1.6, so vertex 19 reads bin
        // floor(30.4) = 30.
        float indexIncreaseFactor = (float)(clampedEnd - clampedStart + 1) / vertexCount;


        for (int i = 0; i < vertexCount; i++)
        {
            int dataIndex = clampedStart + Mathf.FloorToInt(i * indexIncreaseFactor);
            dataIndex = Mathf.Clamp(dataIndex, clampedStart, clampedEnd);

            // Summed every frame. CreateRing divides by storageTicks to turn the sum into an
            // average.
            storedAmplitude[i] += LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy)[dataIndex] * AudioControls.instance.globalAmplificationModifier * visualiserAmpMod;
        }
        storageTicks++;

        // Update the rings (move them up)
        UpdateRings();

        // Update the mesh (redraw tubes between rings)
        UpdateMesh();
    }

    void CreateRing(float delay = 0f)
    {
        Vector3[] newRing = new Vector3[vertexCount];
        float angleStep = 360f / vertexCount; // Circle with 360 degrees
        Vector2[] ringUV;
        float deltaRadius;

        for (int i = 0; i < vertexCount; i++)
        {
            // Average out amplitude values
            float averagedAmplitude = storageTicks > 0 ? storedAmplitude[i] / storageTicks : 0f;

            // Lerp clamps to 0..1, so an average above 1 stays at maxRadius.
            float currentRadius = Mathf.Lerp(minRadius, maxRadius, averagedAmplitude);
            float angle = Mathf.Deg2Rad * i * angleStep;
            newRing[i] = new Vector3(Mathf.Cos(angle) * currentRadius, 0, Mathf.Sin(angle) * currentRadius);
        }

        rings.Add(newRing);

        ringUV = new Vector2[vertexCount];
        deltaRadius = maxRadius - minRadius;

        for (int i = 0; i < vertexCount; i++)
        {
            Vector3 pos = newRing[i];
            // Example: minRadius 2 and maxRadius 5 divide by 3, so a ring at radius 5 spans UVs
            // from −5/3 to 5/3.
            ringUV[i] = new Vector2(pos.x, pos.z) / deltaRadius;
        }

        ringUVs.Add(ringUV);
        // rings, ringUVs and times are filled and removed together, so the same index names the
        // same ring in all three.
        times.Add(Time.time - delay);
    }

    /// <summary>
    /// Iterates backwards so that RemoveAt does not skip the ring after the one removed.
    /// </summary>
    void UpdateRings()
    {
        //  Remove rings that have passed maxHeight
        for (int r = rings.Count - 1; r >= 0; r--)
        {
            // Move each ring up
            for (int i = 0; i < vertexCount; i++)
            {
                rings[r][i].y += scrollSpeed * Time.deltaTime;
            }

            // Every vertex of a ring shares one y, so vertex 0 stands for the ring. The negative
            // limit catches rings moved down by a negative scrollSpeed.
            if (rings[r][0].y > maxHeight || rings[r][0].y < -maxHeight)
            {
                rings.RemoveAt(r);
                ringUVs.RemoveAt(r);
                times.RemoveAt(r);
            }
        }
    }

    void UpdateMesh()
    {
        // With fewer than two rings, the previous mesh is left as it was.
        if (rings.Count < 2)
        {
            // Stop updating the mesh if there are less than 2 rings
            return;
        }

        // Create new lists for vertices and triangles
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        // For each pair of rings, create triangles to connect them
        for (int r = 0; r < rings.Count - 1; r++)
        {
            Vector3[] currentRing = rings[r];
            Vector3[] nextRing = rings[r + 1];

            for (int i = 0; i < vertexCount; i++)
            {
                int nextIndex = (i + 1) % vertexCount; // Loop back to the first vertex

                // Add vertices in the order: current ring (i), next ring (i), current ring (i + 1), next ring (i + 1)
                vertices.Add(currentRing[i]);
                vertices.Add(nextRing[i]);
                vertices.Add(currentRing[nextIndex]);
                vertices.Add(nextRing[nextIndex]);

                Vector2[] currentUV = ringUVs[r];
                Vector2[] nextUV = ringUVs[r + 1];

                uvs.Add(currentUV[i]);
                uvs.Add(nextUV[i]);
                uvs.Add(currentUV[nextIndex]);
                uvs.Add(nextUV[nextIndex]);

                // Calculate indices for the new vertices
                int startIdx = (r * vertexCount + i) * 4;

                // First triangle (current ring i -> next ring i -> current ring i+1)
                triangles.Add(startIdx);
                triangles.Add(startIdx + 1);
                triangles.Add(startIdx + 2);

                // Second triangle (next ring i -> next ring i+1 -> current ring i+1)
                triangles.Add(startIdx + 1);
                triangles.Add(startIdx + 3);
                triangles.Add(startIdx + 2);
            }
        }

        // Clearing first keeps the new triangles from being checked against the old, shorter
        // vertex array.
        mesh.Clear(); // Clear the old mesh data
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.RecalculateNormals(); // Recalculate normals for proper shading
    }
}
