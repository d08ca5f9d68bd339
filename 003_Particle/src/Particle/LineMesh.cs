using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a band of heights along lineStart..lineEnd every interval seconds, scrolls every band
/// along scrollDirection, and skins the smoothed bands into a terrain strip.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class LineMesh : AudioSyncer
{
    public enum UVProjection
    {
        Height,
        Slope,
        SlopeAndAltitude,
    }

    // Parameters for mesh being generated
    public int vertexCount = 20;

    public float minRadius = 2f;
    public Vector3 lineStart = new Vector3(-10f, 0, 0);
    public Vector3 lineEnd = new Vector3(10f, 0, 0);
    public Vector3 scrollDirection = new Vector3(0, 0, 1f);
    public float maxDistance = 10f;
    public float maxHeight = 12f;
    public float scaleTime = 2f;
    public float interval = 1f;
    public float scrollSpeed = 1f;
    public UVProjection uvProjectionMode;

    // Vertices generated for the rings being generated
    private List<Vector3[]> bands = new List<Vector3[]>();

    // Creation time stored for the rings for after creation animation
    private List<float> times = new List<float>();

    // Generation elements
    private Mesh mesh;

    private float intervalTimer;

    // Generation Smoothing
    public int smoothSize = 2;

    public float smoothStrength = 0.5f;

    public bool setBandCount;

    // Scale
    public float restScale;

    public float beatScale;
    public float[] storedAmplitude;
    private float storageTicks;
    public bool flipNormals;

    private void OnEnable()
    {
        if (setBandCount)
        {
            // Increase object count to at least what's currently being used for this
            AudioPeer.instance.objectCount = Mathf.Max(AudioPeer.instance.objectCount, vertexCount);
        }

        //record all previous ring data
        storedAmplitude = new float[AudioPeer.instance.objectCount];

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
            CreateBand();
            // The new band is built from the finished average before this clear; only the first
            // vertexCount entries are reset, the ones CreateBand reads.
            System.Array.Clear(storedAmplitude, 0, vertexCount);
            storageTicks = 0f;
        }

        Debug.Log($"Stored amp array length {storedAmplitude.Length} | obj count {AudioPeer.instance.objectCount} | freqBandLength {AudioPeer.instance.freqBandStereo.Length}");
        
        //updates stored amplitude after creation of the new ring, taking the average of all the updates given
        for (int i = 0; i < Mathf.Min(vertexCount, AudioPeer.instance.freqBandStereo.Length); i++)
        {
            // Also bounded by the band array length, so vertices past it accumulate nothing and
            // their bands sit at height 0.
            storedAmplitude[i] += AudioPeer.instance.freqBandStereo[i];
        }
        storageTicks++;
        
        //rechecks all previous height data and then draws a continous millitary landscape
        UpdateBands();
        UpdateMesh();
    }

    // Creates a ring with the freqBand count of vertices, equally spread around the ring
    private void CreateBand(float delay = 0f)
    {
        // vertexCount must be at least 2, since positions divide by vertexCount - 1.
        Vector3[] band = new Vector3[vertexCount];
        float distanceBetweenMeasures = Vector3.Distance(lineStart, lineEnd) / (vertexCount - 1);

        for (int i = 0; i < vertexCount; i++)
        {
            //recalibrate normalized height according to most up to date heights from all previous timestamps
            float audioKick = (storageTicks > 0 ? storedAmplitude[i] / storageTicks : 0) / filterBias;
            // t = i / (vertexCount - 1) puts the first and last vertex exactly on lineStart and
            // lineEnd; with the defaults and 20 vertices they are about 1.05 units apart.
            Vector3 thisVertLocation = Vector3.Lerp(lineStart, lineEnd, (float) i / (vertexCount - 1));
            // Height is maxHeight times the clamped kick, so a band sits at 0 on silence or before
            // any tick.
            band[i] = new Vector3(thisVertLocation.x, Mathf.Lerp(0f, maxHeight, audioKick), thisVertLocation.z);
        }

        // Add the ring's vectors and creation time to a queue, so they can each be referenced later
        bands.Add(band);
        times.Add(Time.time - delay);
    }

    // If distance is too far away, delete this particular ring onward.
    private void UpdateBands()
    {
        // Iterates backwards so RemoveAt does not skip the band that shifts into the removed slot.
        for (int i = bands.Count - 1; i >= 0; i--)
        {
            float age = (Time.time - times[i]) / scaleTime;

            //for loop to update all data to account for offset in scroll
            for (int j = 0; j < vertexCount; j++)
            {
                // Each band moves scrollSpeed units per second; with the defaults a quiet band
                // covers the 10 units of maxDistance in about 10 s.
                bands[i][j] += scrollDirection * scrollSpeed * Time.deltaTime;
            }

            if (Vector3.Distance(bands[i][0], lineStart) > maxDistance)
            {
                // Remove ring after it's exceeded max radius, all rings after it will also be too far away
                bands.RemoveAt(i);
                times.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Smooths into copies so the stored bands keep their raw positions and scrolling stays exact.
    /// </summary>
    private void UpdateMesh()
    {
        // If there's less than 2 bands being currently used then the for loop will index out of range and a mesh doesn't have a height, so return
        if (bands.Count < 2)
            return;

        // Lists used for properties on the mesh while it's being updated
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        // --Generation Smoothing--
        // When no number of vertices exist in said location, make it so there's an average number of vertices in surrounding areas
        Vector3[][] tempBands = new Vector3[bands.Count][];
        for (int i = 0; i < bands.Count; i++)
        {
            tempBands[i] = new Vector3[vertexCount];
        }

        // Cummulative averaging (averaging of scaled versions of ever more complicated lines piecewise splicing them together to create a vertex mesh to manipulate)
        for (int i = 0; i < bands.Count; i++)
        {
            for (int j = 0; j < vertexCount; j++)
            {
                // The centre is counted twice, here and again at x = z = 0; an interior vertex
                // with smoothSize 2 averages 26 samples. Whole vectors are averaged, so x and z
                // move too and edge vertices are pulled toward their neighbours.
                Vector3 sum = bands[i][j];
                int count = 1;

                for (int x = -smoothSize; x <= smoothSize; x++)
                {
                    for (int z = -smoothSize; z <= smoothSize; z++)
                    {
                        int X = j + x;
                        int Z = i + z;

                        if (X >= 0 && X < vertexCount && Z >= 0 && Z < bands.Count)
                        {
                            sum += bands[Z][X];
                            count++;
                        }
                    }
                }

                tempBands[i][j] = sum / count;
            }
        }

        // Backwards smoothing
        for (int i = 0; i < bands.Count; i++)
        {
            Vector3[] band = tempBands[i];

            for (int v = 0; v < vertexCount; v++)
            {
                Vector3 avg = band[v];
                int count = 1;

                for (int k = -smoothSize; k <= smoothSize; k++)
                {
                    int Z = i + k;

                    if (Z >= 0 && Z < bands.Count)
                    {
                        avg += tempBands[Z][v];
                        count++;
                    }
                }
                // tempBands is updated in place, so rows before i already hold blended values when
                // row i reads them. Lerp clamps smoothValue * deltaTime to 0..1.
                tempBands[i][v] = Vector3.Lerp(tempBands[i][v], avg / count, smoothValue * Time.deltaTime);
            }
        }

        // For each band that has been created
        for (int i = 0; i < bands.Count - 1; i++)
        {
            // startR and endR are both iterations of bands
            Vector3[] startR = tempBands[i];
            Vector3[] endR = tempBands[i + 1];

            // For each vertex in the specified band
            for (int j = 0; j < vertexCount; j++)
            {
                // Add the vertices to the quad(two triangles facing each other to texture onto)
                vertices.Add(startR[j]);
                // Two vertices per column per band pair: index 2j is the start band, 2j + 1 the
                // end band.
                vertices.Add(endR[j]);

                //change texture mode based on dropdown
                // Put a texture coordinate to the vertices of the quad
                switch (uvProjectionMode)
                {
                    case UVProjection.Height:
                        //Map texture clamped between .02 and .98, so no blending when others are used
                        uvs.Add(new Vector2(0.5f, Mathf.Clamp((startR[j]).y / maxHeight, 0.02f, 0.98f)));
                        uvs.Add(new Vector2(0.5f, Mathf.Clamp((endR[j]).y / maxHeight, 0.02f, 0.98f)));
                        break;
                    case UVProjection.Slope:
                        float thisSlope = 0;

                        //get theoretical slope of vertex j (from start to end region)
                        if (j > 0 && j < vertexCount - 1)
                        {
                            Vector3 startToEnd = startR[j] - startR[j - 1];
                            Vector3 endToStart = startR[j + 1] - startR[j];

                            Vector3 baseIntercepti = new Vector3(startToEnd.x, 0, startToEnd.z);
                            Vector3 baseIntercepti1 = new Vector3(endToStart.x, 0, endToStart.z);

                            // atan(rise / run) / pi maps a slope to 0..0.5: flat gives 0, 45
                            // degrees 0.25, vertical 0.5, so u stays within 0.02..0.5 after the
                            // clamp below.
                            float ratioStartToEnd = startToEnd.y / baseIntercepti.magnitude;
                            float ratioEndToStart = endToStart.y / baseIntercepti1.magnitude;

                            thisSlope = Mathf.Max(Mathf.Abs(Mathf.Atan(ratioStartToEnd) / Mathf.PI), Mathf.Abs(Mathf.Atan(ratioEndToStart) / Mathf.PI));
                        }

                        //get theoretical slope except for from back to front region
                        if (i > 0 && i < bands.Count - 1)
                        {
                            Vector3[] backBand = bands[i - 1];
                            Vector3[] frontBand = bands[i + 1];

                            //check to make sure not accessing nonexistant values
                            if (j < vertexCount)
                            {
                                //get planes cutting from one end of mesh to another (not including walls of mesh)
                                Vector3 startToEnd = startR[j] - backBand[j];
                                Vector3 endToStart = startR[j] - frontBand[j];

                                //entend that cut by getting its planar intercepts between end and beginning of sample
                                Vector3 startToEndPlanar = new Vector3(startToEnd.x, 0, startToEnd.z);
                                Vector3 endToStartPlanar = new Vector3(endToStart.x, 0, endToStart.z);

                                //calc value associted with colored slope mapping
                                float ratioStartToEnd = startToEnd.y / startToEndPlanar.magnitude;
                                float ratioEndToStart = endToStart.y / endToStartPlanar.magnitude;

                                // Keeps the steepest of the along-band and across-band slopes, so
                                // edge vertices with only one direction use that one.
                                thisSlope = Mathf.Max(thisSlope, Mathf.Abs(Mathf.Atan(ratioStartToEnd) / Mathf.PI), Mathf.Abs(Mathf.Atan(ratioEndToStart) / Mathf.PI));
                            }
                        }

                        thisSlope = Mathf.Clamp01(thisSlope);

                        // Put a texture coordinate to the vertices of the quad
                        uvs.Add(new Vector2(Mathf.Clamp(thisSlope, 0.02f, 0.98f), Mathf.Clamp(((startR[j]).y / maxHeight), 0.02f, 0.98f)));
                        uvs.Add(new Vector2(Mathf.Clamp(thisSlope, 0.02f, 0.98f), Mathf.Clamp(((endR[j]).y / maxHeight), 0.02f, 0.98f)));
                        break;
                }

                // Create reference of the vertices added on this iteration
                if (j < vertexCount - 1)
                {
                    // Columns share vertices, so a quad starts at i * 2 * vertexCount + 2j; with
                    // 20 vertices, band pair 1 column 3 starts at 46. The last column has no right
                    // neighbour and adds no quad.
                    int baseIndex = i * (vertexCount * 2) + (j * 2);

                    // Add the triangle's indices to the complete list (String of vertices to proceduraly texture in a line)
                    if (flipNormals)
                    {
                        // Reversed winding, which RecalculateNormals follows, so the surface faces
                        // the other way.
                        triangles.Add(baseIndex);
                        triangles.Add(baseIndex + 1);
                        triangles.Add(baseIndex + 2);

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

        // Send the properties updated to the mesh
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        // Vertices are shared across columns but duplicated between band pairs, so normals are
        // smooth along a band and split at each band seam.
        mesh.RecalculateNormals();
    }
}
