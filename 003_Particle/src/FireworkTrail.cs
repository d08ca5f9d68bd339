/*
 * Moves a rocket upward at a speed that falls with its age and height, and replaces it with a
 * coloured explosion once that speed reaches zero.
 */
using Assets.Scripts.ReactiveEffects.Base;
using UnityEngine;

public class FireworkTrail : VisualizationEffectBase
{
    public float speed = 5f;

    public float timeAlive;

    public Color myColour;

    public ParticleSystem ps;

    public float maxHeight = 14f;

    public ParticleSystem explodePrefab;

    public Gradient colourGradient;
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        ps = GetComponent<ParticleSystem>();

        var psMain = ps.main;

        // The launcher sets myColour straight after Instantiate, before Start runs, so the trail
        // gets that colour.
        psMain.startColor = myColour;
    }

    // Update is called once per frame
    void Update()
    {
        timeAlive += Time.deltaTime;

        // With speed 5, timeAlive 0.1 and y at -8, v is 5 - 0.1*12*0.5 = 4.4. Higher or older
        // rockets slow quickly.
        float v = Mathf.Clamp(speed - timeAlive * 12 * (transform.position.y + 8.5f), -1f, 100f);

        if (v <= 0)
        {
            Detonate();
            return;
        }

        transform.position = transform.position + Vector3.up * v * Time.deltaTime;
    }

    private void Detonate()
    {
        var exploded = Instantiate(explodePrefab, transform.position, Quaternion.identity, transform.parent);

        var psMain = exploded.main;

        psMain.startColor = myColour;

        if (exploded != null)
        {
            Destroy(exploded.gameObject, exploded.main.duration + exploded.main.startLifetime.constantMax);
        }

        Destroy(gameObject);
    }
}
