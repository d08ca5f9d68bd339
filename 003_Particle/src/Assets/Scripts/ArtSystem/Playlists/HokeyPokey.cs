using UnityEngine;
using Assets.Scripts.ReactiveEffects.Base;

public class HokeyPokey : VisualizationEffectBase
{
    [SerializeField] private float restScale = 0.5f; // Scale value when the audio amplitude is low

    private float prevValue;
    private float currValue;
    private Vector3 startPosition;
    private Vector3 targetPosition;

    void Start()
    {
        base.Start();
        // Store the initial position of the object
        startPosition = transform.localPosition;

        // Calculate the target position on the opposite side of the parent's position (the origin of the local space)
        Vector3 direction = (-startPosition).normalized;
        float distance = startPosition.magnitude;
        // With restScale 0.5 the target sits halfway to the parent origin; a start at the origin
        // leaves target equal to start.
        targetPosition = startPosition + direction * distance * restScale;
    }

    void Update()
    {
        // Get audio data
        prevValue = currValue;
        currValue = Mathf.MoveTowards(prevValue, GetAllAudioData(), damping * Time.deltaTime);

        // Move object towards or away from the parent's position
        Move(Saturate(currValue));
    }

    float Saturate(float x)
    {
        // Soft limit: 1 maps to 0.67 and 2 to 1.0; Lerp clamps anything past 2 to the start
        // position.
        return x / (1 + 0.5f * x);
    }

    void Move(float t)
    {
        transform.localPosition = Vector3.Lerp(targetPosition, startPosition, t);
    }
}
