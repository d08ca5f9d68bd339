/*
 * Colours and spins the object from three frequency bands, one each for red, green and blue, read
 * from the shared AudioPeer.
 */
using UnityEngine;

public class ColorAudioSync : AudioSyncer
{
    public float[] bandIndices = new float[3];

    public Material targetMaterial;

    public Color restColour = Color.black;

    public float rotationMultiplier = 10f;

    private void OnEnable()
    {
        // Renderer.material makes an instance, so the colour change stays on this object.
        targetMaterial = GetComponent<MeshRenderer>().material;

        // Raises AudioPeer.instance.objectCount to at least the number of band indices.
        AudioPeer.instance.objectCount = Mathf.Max(AudioPeer.instance.objectCount, bandIndices.Length);
    }

    void Update()
    {
        // Fixed size array
        float[] colorValues = new float[3];

        for (int i = 0; i < 3; i++)
        {
            float audioValue = 0f;

            switch(myChannel)
            {
                case Channel.Stereo:
                    // Band indices are floats and get truncated, so 2.9 reads band 2.
                    audioValue = AudioPeer.instance.freqBandStereo[(int)bandIndices[i]];
                    break;
                case Channel.Right:
                    audioValue = AudioPeer.instance.freqBandR[(int)bandIndices[i]];
                    break;
                case Channel.Left:
                    audioValue = AudioPeer.instance.freqBandL[(int)bandIndices[i]];
                    break;
            }

            // The channel moves from restColour toward the raw band value by that value over
            // filterBias, clamped to 0–1; Color indexes 0, 1 and 2 as r, g and b.
            float magnitude = audioValue / filterBias;
            // Lerp between rest colour and the audio colour
            colorValues[i] = Mathf.Lerp(restColour[i], audioValue, magnitude);
        }

        // Apply the colour to the target material
        Color targetColor = new Color(colorValues[0], colorValues[1], colorValues[2]); // Assuming RGB mapping

        targetMaterial.color = Color.Lerp(targetMaterial.color, targetColor, smoothValue * Time.deltaTime);

        // Apply rotation based on the three colour values
        float xRotation = colorValues[0] * rotationMultiplier;
        float yRotation = colorValues[1] * rotationMultiplier;
        float zRotation = colorValues[2] * rotationMultiplier;

        // Each channel also sets a spin rate, in degrees per second, about its own axis.
        transform.Rotate(xRotation * Time.deltaTime, yRotation * Time.deltaTime, zRotation * Time.deltaTime);
    }
}
