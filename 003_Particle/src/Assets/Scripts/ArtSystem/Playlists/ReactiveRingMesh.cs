/*
 * Builds a tube mesh that follows a ring of points in the XZ plane and rebuilds it every frame
 * from the audio spectrum. GenerateCurvePoints places curveSegmentCount points on a circle of
 * curveRadius and sets each point's height from one spectrum sample. GenerateTorusVertexPoints
 * sweeps a circle of torusSegmentCount vertices around each point, and GenerateMesh stitches those
 * circles into quads. Start must size curvePoints and find the MeshFilter before its first
 * GenerateMesh call, since both are used there.
 */
using UnityEngine;

public class ReactiveRingMesh : Assets.Scripts.ReactiveEffects.Base.VisualizationEffectBase
{



    public float curveRadius;
    public float torusRadius;
    public int curveSegmentCount;
    public int torusSegmentCount;
    public Vector3 axisAmp;
    public float restScale;
    public float beatScale;
    private Vector3[] curvePoints = new Vector3[0];
    private int[] curveFrequencyindexes = new int[0];
    private Mesh mesh;
    private MeshFilter mf;
    /// <summary>
    /// Fraction from 0 to 1 by which each point's height is pulled toward the average of its two
    /// neighbours in GenerateTorusVertexPoints.
    /// </summary>
    private float ringSmoothing = 0.1f;
    private float frequencyMultiplier = 5f; // Adjust this scale as needed




    public override void Start()
    {
        base.Start();
       
        mf = GetComponent<MeshFilter>();
       
        // Sizing the arrays here lets the first vertex pass in GenerateMesh index curvePoints
        // before any audio has been read.
        curvePoints = new Vector3[curveSegmentCount];
        curveFrequencyindexes = new int[curveSegmentCount];
        GenerateMesh();
    }

    void Update()
    {

        GenerateMesh();
    }

    void GenerateMesh()
    {
       
        // Destroys the previous frame's mesh before making a new one, so a new mesh is not left
        // behind every frame.
        Destroy(mesh);
        mesh = new Mesh();

        mf.mesh = mesh;

        // Generate torus vertices based on curve points
        Vector3[] torusVertices = GenerateTorusVertexPoints();
        // The torus array holds curveSegmentCount * torusSegmentCount entries. Whenever
        // torusSegmentCount is above 1 this test passes, and the curve points are rebuilt from the
        // current spectrum before the second vertex pass.
        if (torusVertices == null || torusVertices.Length != curveSegmentCount)
        {
            GenerateCurvePoints();
        }
        Vector3[] vertices = GenerateTorusVertexPoints();

        // Assign vertices to mesh
        mesh.vertices = vertices;

        // Create triangle indices for torus faces
        int[] triangles = new int[curveSegmentCount * torusSegmentCount * 6];
        int index = 0;
        // j starts at startSampleIndex, but only j - startSampleIndex is used, so the offset
        // cancels and rows 0 to curveSegmentCount - 1 are visited.
        for (int j = startSampleIndex; j < curveSegmentCount + startSampleIndex; j++)
        {
            for (int i = 0; i < torusSegmentCount; i++)
            {
                int current = (j - startSampleIndex) * torusSegmentCount + i;
                int next = (j - startSampleIndex) * torusSegmentCount + (i + 1) % torusSegmentCount;
                // The modulo wraps the last row of vertices back to the first and closes the tube;
                // with 8 curve segments, row 7 joins row 0.
                int current2 = ((j - startSampleIndex + 1) % curveSegmentCount) * torusSegmentCount + i;
                int next2 = ((j - startSampleIndex + 1) % curveSegmentCount) * torusSegmentCount + (i + 1) % torusSegmentCount;

                // Each quad becomes two triangles that share the current2-next edge. The index
                // layout row * torusSegmentCount + i matches the order in which
                // GenerateTorusVertexPoints writes vertices.
                triangles[index] = current;
                triangles[index + 1] = current2;
                triangles[index + 2] = next;

                triangles[index + 3] = next;
                triangles[index + 4] = current2;
                triangles[index + 5] = next2;

                index += 6;
            }
        }

        // Assign triangles to mesh
        mesh.triangles = triangles;

        // Recalculate mesh normals for proper lighting
        mesh.RecalculateNormals();
    }

    Vector3[] GenerateCurvePoints()
    {
        // Set default array length
        if (curvePoints.Length != curveSegmentCount)
        {
            curvePoints = new Vector3[curveSegmentCount];

        }

        // Calculate angle increment for each vertex
        float angleIncrement = 360f / curveSegmentCount;

        // Array to store audio data
        float[] spectrumData = GetAudioDataArray();

        // Clamping indexes to valid range
        int startSample = Mathf.Clamp(startSampleIndex, 0, spectrumData.Length - 1);
        int endSample = Mathf.Clamp(endSampleIndex, 0, spectrumData.Length - 1);

        // Ensure startSample is not greater than endSample
        if (startSample > endSample)
        {
            Debug.LogError("startSampleIndex should not be greater than endSampleIndex");
            return curvePoints;
        }

        // Calculate the number of samples per segment
        float samplesPerSegment = (float)(endSample - startSample + 1) / curveSegmentCount;

        // Loop through each vertex
        for (int i = 0; i < curveSegmentCount; i++)
        {
            // Calculate the sample index for this iteration
            int currentIndex = startSample + Mathf.FloorToInt(i * samplesPerSegment);
            // Each point reads an evenly spaced sample: samples 0 to 63 over 8 points gives 8 per
            // segment, so point 3 reads sample 24. The clamp keeps the rounded index inside the
            // range.
            currentIndex = Mathf.Clamp(currentIndex, startSample, endSample);

            // Calculate angle in radians
            float angle = Mathf.Deg2Rad * angleIncrement * i;

            // Calculate vertex position
            float y = Mathf.Lerp(restScale, beatScale, spectrumData[currentIndex] * AudioControls.instance.globalAmplificationModifier * visualiserAmpMod) - this.LoopbackAudio.PostScaledEnergy * 1.05f;



            // The height above uses Mathf.Lerp, which clamps its factor to 0..1, so the amplified
            // sample sets it between restScale and beatScale before the overall energy lowers the
            // whole ring. x and z step around the circle by angleIncrement, which is 45 degrees
            // for 8 points.
            float x = Mathf.Cos(angle) * curveRadius;
            float z = Mathf.Sin(angle) * curveRadius;

            // Store vertex position in curvePoints array
            curvePoints[i] = new Vector3(x, y, z);
        }

        return curvePoints; // Return the array containing the vertex positions
    }
    Vector3[] GenerateTorusVertexPoints()
    {
        // Generate torus vertices based on curve points
        Vector3[] torusVertices = new Vector3[curveSegmentCount * torusSegmentCount];

        for (int j = 0; j < curveSegmentCount; j++)
        {
            int pointIndex = j % curveSegmentCount;
            int prevIndex = (pointIndex - 1 + curveSegmentCount) % curveSegmentCount;
            int nextIndex = (pointIndex + 1) % curveSegmentCount;

            Vector3 smoothedPoint = curvePoints[pointIndex];
            // Only the height is smoothed, and the neighbour indices wrap, so point 0 blends with
            // the last point.
            smoothedPoint.y = Mathf.Lerp(curvePoints[pointIndex].y, (curvePoints[prevIndex].y + curvePoints[nextIndex].y) / 2, ringSmoothing);

            // dir points from the smoothed point to the local origin, and axis is perpendicular to
            // both dir and up. Rotating dir about axis therefore traces a circle of torusRadius in
            // the plane through the point and the origin.
            Vector3 dir = (Vector3.zero - smoothedPoint).normalized;
            Vector3 axis = Vector3.Cross(dir, Vector3.up).normalized;
            float segmentAngle = 360f / torusSegmentCount;

            for (int i = 0; i < torusSegmentCount; i++)
            {
                Vector3 circlePoint = Quaternion.AngleAxis(segmentAngle * i, axis) * dir * torusRadius;
                torusVertices[pointIndex * torusSegmentCount + i] = smoothedPoint + circlePoint;
            }
        }

        return torusVertices;
    }

    void OnDrawGizmos()
    {
        for (int i = 0; i < curvePoints.Length; i++)
        {
            // Editor preview: draws spheres at the curve points, with heights scaled by a sine
            // that shifts with time and index.
            float yOffset = Mathf.Sin(i * frequencyMultiplier + Time.time) * curvePoints[i].y;
            Gizmos.DrawSphere(new Vector3(curvePoints[i].x, yOffset, curvePoints[i].z), 0.1f);
        }
    }

}
