using UnityEngine;

public class Popcorn : AudioSyncer
{
    // Force variables
    public float maxForce = 10f;

    public float maxForceRadius = 0.5f;

    /// <summary>
    /// Vector3 storing the scale value that the object will scale its self to when the beat is triggered.
    /// </summary>
    public Vector3 beatScale = Vector3.one * 2f;

    /// <summary>
    /// Vector3 storing the scale value that the object will scale its self to when at rest.
    /// </summary>
    public Vector3 restScale = Vector3.one;

    private Rigidbody rb;
    private SphereCollider col;

    public int materialIndex;

    private Material mat;
    public Gradient colGradient;

    private void Awake()
    {
        mat = GetComponent<MeshRenderer>().materials[materialIndex];
        rb = GetComponent<Rigidbody>();
        col = GetComponent<SphereCollider>();
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        audioValue = AudioPeer.instance.freqBandStereo[myBand];

        // Calculate audio value relative to band's size for normalization
        float audioKick = audioValue / filterBias;

        Color color = colGradient.Evaluate((float)myBand / AudioPeer.instance.freqBandStereo.Length);

        Color desatColor = color + color * audioKick;
        Vector3 normalColOut = Vector3.Normalize(new Vector3(desatColor.r, desatColor.g, desatColor.b)) * 1.5f;
        desatColor = new Color(normalColOut.x, normalColOut.y, normalColOut.z);

        mat.color = Color.Lerp(mat.color, Color.Lerp(color, desatColor, audioKick), smoothValue * Time.deltaTime);

        if (GroundCheck())
        {
            if (audioKick > 0)
            {
                Vector3 raisedPos = transform.position - (Vector3.up * col.radius * 0.5f);
                Vector3 scale = transform.localScale;
                Collider[] cols = Physics.OverlapSphere(raisedPos, Mathf.Lerp(scale.magnitude, maxForceRadius, audioKick));
                foreach (Collider hit in cols)
                {
                    Rigidbody colrb = hit.GetComponent<Rigidbody>();
                    if (colrb != null)
                    {
                        colrb.AddExplosionForce(Mathf.Lerp(0, maxForce, audioKick), transform.position, Mathf.Lerp(0.3f, maxForceRadius, audioKick));
                    }
                }
            }
            transform.localScale = Vector3.Lerp(transform.localScale, restScale, smoothValue * Time.deltaTime);
        }
        else
        {
            // Scale the object's current scale towards the audioValue(lerp between restScale and beatScale Vector3s based on calculated value
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.Lerp(restScale, beatScale, audioKick), smoothValue * Time.deltaTime);
        }
    }

    private bool GroundCheck()
    {
        return Physics.Raycast(transform.position, Vector3.down, transform.localScale.x * 1.03f);
    }
}
