/*
 * Builds a closed ring of small circular cross-sections whose height follows averaged stereo band
 * amplitudes, rebuilding the whole mesh every frame. OnEnable sets the shared band count and the
 * amplitude buffer size to sides, and gives the MeshFilter a fresh mesh. LateUpdate adds each
 * frame's band values to the buffer, then rebuilds the mesh. Each side becomes a circle of
 * segmentVertices points, and neighbouring circles are stitched into quads that wrap back to the
 * first side.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RingMesh : AudioSyncer
{
    // Parameters for mesh being generated
    public int sides = 20;

    public int segmentVertices = 10;
    public float radius = 5f;
    public float thickness = 1f;

    private float[] storedAmplitude;
    private float storageTicks;

    // Generation elements
    private Mesh mesh;

    public float restScale = 1f;
    public float beatScale = 2f;

    private void OnEnable()
    {
        AudioPeer.instance.objectCount = sides;
        // There is one slot per side. LateUpdate reads freqBandStereo at indices 0 to sides-1, so
        // that array must hold at least sides values.
        storedAmplitude = new float[sides];

        Destroy(mesh);
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    private void LateUpdate()
    {
        // Update stored amplitude, taking the average of all the updates given
        for (int i = 0; i < sides; i++)
        {
            storedAmplitude[i] += AudioPeer.instance.freqBandStereo[i];
        }
        storageTicks++;

        UpdateMesh();
    }

    private void UpdateMesh()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        float angleStep = 360f / sides;
        float pieceStep = 360f / segmentVertices;

        for (int i = 0; i < sides; i++)
        {
            float angle = Mathf.Deg2Rad * i * angleStep;
            Vector3 center = new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);

            // The running sum divided by the tick count is the mean amplitude per frame since
            // accumulation began. Mathf.Lerp clamps its factor, so the height stays between
            // restScale and beatScale.
            float audioKick = (storageTicks > 0 ? storedAmplitude[i] / storageTicks : 0) / filterBias;
            float height = Mathf.Lerp(restScale, beatScale, audioKick);

            for (int j = 0; j < segmentVertices; j++)
            {
                float pieceAngle = Mathf.Deg2Rad * j * pieceStep;
                // These offsets trace a circle of diameter thickness around center in the XZ
                // plane, so every point of a side sits at the same height.
                float offsetX = Mathf.Cos(pieceAngle) * thickness / 2f;
                float offsetY = Mathf.Sin(pieceAngle) * thickness / 2f;

                Vector3 point = new Vector3(center.x + offsetX, height, center.z + offsetY);
                vertices.Add(point);

                // Mapping for UV
                uvs.Add(new Vector2((float)i / (sides - 1), (float)j / (segmentVertices - 1)));
            }
        }

        for (int i = 0; i < sides; i++)
        {
            // The modulo wraps both directions. With sides 20 and segmentVertices 10, i 19 and j 9
            // give tl 199, tr 9, bl 190 and br 0, which closes the last gap.
            int nextI = (i + 1) % sides;
            for (int j = 0; j < segmentVertices; j++)
            {
                int nextJ = (j + 1) % segmentVertices;

                int tl = i * segmentVertices + j;
                int tr = nextI * segmentVertices + j;

                int bl = i * segmentVertices + nextJ;
                int br = nextI * segmentVertices + nextJ;

                triangles.Add(tl);
                triangles.Add(tr);
                triangles.Add(bl);

                triangles.Add(bl);
                triangles.Add(tr);
                triangles.Add(br);
            }
        }

        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.RecalculateNormals();
    }
}
