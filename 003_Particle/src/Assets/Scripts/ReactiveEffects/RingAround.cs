/*
 * Spins the object about its up axis at a speed that follows the eased overall audio level.
 */
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

public class RingAround : VisualizationEffectBase
{
    [SerializeField] private Vector2 rotateSpeedMinMax = new Vector2(60.0f, 120.0f); // degrees a second
    [SerializeField] private float restScale = 0.5f;

    private float prevValue;
    private float currValue;

    private Vector3 startPosition;
    private Vector3 endPosition;

    private void Start()
    {
        base.Start();
    }

    private void Awake()
    {
        maxSamples = Mathf.CeilToInt(bufferDuration * sampleRate);
    }

    void Update()
    {
        prevValue = currValue;
        // MoveTowards caps the change at damping per second.
        currValue = Mathf.MoveTowards(prevValue, GetAllAudioData(), damping * Time.deltaTime);

        Rotate(Saturate(currValue));
    }

    float Saturate(float x)
    {
        // Soft clip: 1 gives 0.67, which is 100°/s with the defaults, and 2 or more gives full
        // speed because Lerp clamps t.
        return x / (1 + 0.5f * x);
    }

    public void Rotate(float t)
    {
        transform.Rotate(Vector3.up, Mathf.Lerp(rotateSpeedMinMax.x, rotateSpeedMinMax.y, t) * Time.deltaTime);
    }
}
