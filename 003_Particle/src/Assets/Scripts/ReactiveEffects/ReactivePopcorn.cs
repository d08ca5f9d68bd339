/*
 * Drives one physics object from a slice of the loopback spectrum: it sums the bins from
 * startSampleIndex to endSampleIndex each frame and tints its material from that sum. When resting
 * on something, it pushes nearby rigidbodies on a sudden change in the sum. In the air it swells
 * toward beatScale, and once grounded it eases back to restScale.
 */
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

public class ReactivePopcorn : VisualizationEffectBase
{

    public float maxForce = 10f;
    public float maxForceRadius = 0.5f;
    public Vector3 beatScale = Vector3.one * 2.0f;
    public Vector3 restScale = Vector3.one;
    public float multi = 0.2f;
    Rigidbody rb;

    Collider col;

    Material mat;
    public int materialIndex;

    public Gradient colGradient;

    private float previousAudioValue;

    public bool colourShift;

    private void Awake()
    {
        // Renderer.materials returns per-renderer copies, so colour changes stay on this object;
        // materialIndex must be within the renderer's material count.
        mat = GetComponent<MeshRenderer>().materials[materialIndex];
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
    }
    public override void Start()
    {
        base.Start();
        // The gradient key is the first bin over 255, so startSampleIndex 51 gives 0.2.
        Color minCol = colGradient.Evaluate(startSampleIndex / 255.0f);

        float spectrumSample = 0.0f;
        float[] allSpectrumData = LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);

        for (int sample = startSampleIndex; sample <= endSampleIndex && sample < allSpectrumData.Length; sample++)
        {
            spectrumSample += allSpectrumData[sample];
        }

        mat.color = minCol + minCol * spectrumSample;
    }
    public void LateUpdate()
    {
        float[] allSpectrumData = LoopbackAudio.GetAllSpectrumData(AudioVisualizationStrategy);

        float spectrumSample = 0.0f;

        for (int sample = startSampleIndex; sample <= endSampleIndex && sample < allSpectrumData.Length; sample++)
        {
            spectrumSample += allSpectrumData[sample];
        }

        // The divisor is the full requested range, even when the array is shorter and fewer bins
        // were summed.
        float averageSample = spectrumSample / (endSampleIndex - startSampleIndex + 1);
        averageSample *= AudioControls.instance.globalAmplificationModifier * visualiserAmpMod;

        Color minCol = colGradient.Evaluate(startSampleIndex / 255.0f);

        Color maxCol = minCol;

        if (colourShift)
        {
            maxCol = minCol + minCol * spectrumSample;
        }

        // Rescales the RGB to length 1.5 and keeps only its hue, so red (1,0,0) becomes (1.5,0,0).
        Vector3 normalisedVector = Vector3.Normalize(new Vector3(maxCol.r, maxCol.g, maxCol.b)) * 1.5f;

        maxCol = new Color(normalisedVector.x, normalisedVector.y, normalisedVector.z);


        mat.color = Color.Lerp(mat.color, Color.Lerp(minCol, maxCol, averageSample), damping * Time.deltaTime);

        if (GroundCheck())
        {

            float spectrumSampleDelta = Mathf.Abs(spectrumSample - previousAudioValue);

            float minDelta = 0.1f;

            // A push needs the raw sum to move more than 0.1 from last frame, up or down, and the
            // amplified average to exceed multi.
            if (spectrumSampleDelta > minDelta && averageSample > multi)
            {
                // Calculate the grounded position and direction
                Vector3 groundedPosition = transform.position;
                Vector3 groundedDirection = Vector3.up;

                // Calculate the grounded radius based on the bounds of the collider
                float groundedRadius = col.bounds.extents.magnitude * 0.5f;

                // Perform a sphere overlap to detect objects under the grounded position
                Collider[] colliders = Physics.OverlapSphere(groundedPosition - groundedDirection * groundedRadius, Mathf.Lerp(transform.localScale.magnitude, maxForceRadius, averageSample));

                // Iterate through the colliders and check for rigidbodies
                foreach (Collider hit in colliders)
                {
                    Rigidbody otherRb = hit.GetComponent<Rigidbody>();

                    // Apply force to the rigidbody if found
                    if (otherRb != null)
                    {
                        // Lerp clamps its factor, so force is zero unless the average beats
                        // PostScaledEnergy. The radius grows from 0.3 toward maxForceRadius, and
                        // the zero upward modifier pushes straight away from this object's centre.
                        otherRb.AddExplosionForce(Mathf.Lerp(0f, maxForce, averageSample - LoopbackAudio.PostScaledEnergy), transform.position, Mathf.Lerp(0.3f, maxForceRadius, averageSample * AudioControls.instance.globalAmplificationModifier * multi), 0);

                    }
                }
            }

            transform.localScale = Vector3.Lerp(transform.localScale, restScale, damping * Time.deltaTime);
        }
        else
        {
            // In the air the target scale blends rest to beat by the average.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.Lerp(restScale, beatScale, averageSample), damping * Time.deltaTime);
        }

        previousAudioValue = spectrumSample;
    }

    private bool GroundCheck()
    {
        // The ray reaches 3% past localScale.x below the pivot.
        return Physics.Raycast(transform.position, Vector3.down, transform.localScale.x * 1.03f);
    }
}
