using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a horizontal ring every interval seconds whose radius follows the band average, scrolls
/// all rings along y and skins consecutive rings into a tube.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PipeMesh : AudioSyncer
{
    // Parameters for mesh being generated
    public int vertexCount = 20;

    public float minRadius = 2f;
    public float maxRadius = 5f;
    public float maxHeight = 12f;
    public float scaleTime = 2f;
    public float interval = 1f;
    public float scrollSpeed = 1f;

    // Vertices generated for the rings being generated
    private List<Vector3[]> rings = new List<Vector3[]>();

    // Creation time stored for the rings for after creation animation
    private List<float> times = new List<float>();

    // Generation elements
    private Mesh mesh;

    private float intervalTimer;

    // Generation Smoothing
    public int smoothSize = 2;

    public float smoothStrength = 0.5f;

    // Scale
    public bool setBandCount;

    public float restScale;
    public float beatScale;
    public float[] storedAmplitude;
    private float storageTicks;

    private void OnEnable()
    {
        if (setBandCount)
        {
            // Set object count to what's currently being used for this
            AudioPeer.instance.objectCount = vertexCount;
        }
        storedAmplitude = new float[vertexCount];

        // Releases the mesh from a previous enable before a fresh one replaces it.
        Destroy(mesh);
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    private void LateUpdate()
    {
        // Update interval
        intervalTimer += Time.deltaTime;

        // If the interval time is greater than the set interval time then reset the interval timer, and create a new ring
        if (intervalTimer >= interval)
        {
            intervalTimer = 0f;
            // CreateRing runs before the clear so the new ring uses the average gathered over the
            // interval that just ended.
            CreateRing();
            System.Array.Clear(storedAmplitude, 0, vertexCount);
            storageTicks = 0f;
        }

        // Check's object's channel type to determine which array to read from
        float[] array = new float[0];

        switch (myChannel)
        {
            case Channel.Stereo:
                array = AudioPeer.instance.freqBandStereo;
                break;

            case Channel.Right:
                array = AudioPeer.instance.freqBandR;
                break;

            case Channel.Left:
                array = AudioPeer.instance.freqBandL;
                break;
        }

        // Update stored amplitude after creation of the new ring, taking the average of all the updates given
        for (int i = 0; i < vertexCount; i++)
        {
            storedAmplitude[i] += array[i];
        }
        storageTicks++;

        UpdateRings();
        UpdateMesh();
    }

    // Creates a ring with the freqBand count of vertices, equally spread around the ring
    private void CreateRing(float delay = 0f)
    {
        Vector3[] ring = new Vector3[vertexCount];
        float baseAngle = (360f / vertexCount);

        for (int i = 0; i < vertexCount; i++)
        {
            // If there are more vertices than frequency bands being used end this for loop
            if (i >= AudioPeer.instance.freqBandStereo.Length)
                break;

            // Calculate value to lerp between rest scale and beat scale based on previous averaged audio
            float audioKick = (storageTicks > 0 ? storedAmplitude[i] / storageTicks : 0) / filterBias;
            // Clamped Lerp: silence gives minRadius, an average at or above filterBias gives
            // maxRadius.
            float size = Mathf.Lerp(minRadius, maxRadius, audioKick);
            float ang = Mathf.Deg2Rad * i * baseAngle;

            ring[i] = new Vector3(Mathf.Cos(ang) * size, 0, Mathf.Sin(ang) * size);
        }

        // Add the ring's vectors and creation time to a queue, so they can each be referenced later
        rings.Add(ring);
        times.Add(Time.time - delay);
    }

    // Scrolls rings along the pipe and removes them once they pass the height limit
    private void UpdateRings()
    {
        // Iterates backwards so RemoveAt does not skip the ring that shifts into the removed slot.
        for (int i = rings.Count - 1; i >= 0; i--)
        {
            float age = (Time.time - times[i]) / scaleTime;

            //for loop to update all data to account for offset in scroll
            for (int j = 0; j < vertexCount; j++)
            {
                // A negative scrollSpeed sends rings down, which is why removal checks both
                // +maxHeight and -maxHeight. With maxHeight 12 and speed 1 a ring lives about 12
                // s, so about 12 / interval rings are alive.
                rings[i][j] = new Vector3(rings[i][j].x, rings[i][j].y + (scrollSpeed * Time.deltaTime), rings[i][j].z);
            }

            if (rings[i][0].y > maxHeight || rings[i][0].y < -maxHeight)
            {
                // Remove rings after they've scrolled past the height limit
                rings.RemoveAt(i);
                times.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole mesh every frame; with fewer than two rings it returns early and the mesh
    /// keeps its last geometry.
    /// </summary>
    private void UpdateMesh()
    {
        // If there's less than 2 rings being currently used then the for loop will index out of range and a mesh doesn't have a height, so return
        if (rings.Count < 2)
            return;

        // Lists used for properties on the mesh while it's being updated
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        // For each ring that has been created
        for (int i = 0; i < rings.Count - 1; i++)
        {
            // startR and endR are both iterations of rings
            Vector3[] startR = rings[i];
            Vector3[] endR = rings[i + 1];

            // For each vertex in the specified ring
            for (int j = 0; j < vertexCount; j++)
            {
                int nextVertex = (j + 1) % vertexCount;

                // Add the vertices to the quad(two triangles facing each other to texture onto)
                vertices.Add(startR[j]);
                vertices.Add(endR[j]);
                vertices.Add(startR[nextVertex]);
                vertices.Add(endR[nextVertex]);

                // Put a texture coordinate to the vertices of the quad
                uvs.Add(new Vector2((startR[j]).x, (startR[j]).z) / maxRadius);
                uvs.Add(new Vector2((endR[j]).x, (endR[j]).z) / maxRadius);
                uvs.Add(new Vector2((startR[nextVertex]).x, (startR[nextVertex]).z) / maxRadius);
                uvs.Add(new Vector2((endR[nextVertex]).x, (endR[nextVertex]).z) / maxRadius);

                // Create reference of the vertices added on this iteration
                int baseIndex = (i * vertexCount + j) * 4;

                // Add the triangle's indices to the complete list (String of vertices to proceduraly texture in a line)
                triangles.Add(baseIndex);
                // Winding (0,1,2),(1,3,2) reverses ConcentricTrail's order for the same vertex
                // layout, so faces point the opposite way; unshared vertices give faceted normals.
                triangles.Add(baseIndex + 1);
                triangles.Add(baseIndex + 2);

                triangles.Add(baseIndex + 1);
                triangles.Add(baseIndex + 3);
                triangles.Add(baseIndex + 2);
            }
        }

        // Send the properties updated to the mesh
        mesh.Clear();
        // Clear above runs first so the old triangles never index past a shorter vertex array
        // during assignment.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.RecalculateNormals();
    }
}
