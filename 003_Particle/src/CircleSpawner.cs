using UnityEngine;

public class CircleSpawner : MonoBehaviour
{
    public int numberOfPrefabs = 8;      // Number of prefabs to spawn in a circle
    public float radius = 5f;           // Radius of the circle
    private bool used = false;

    public bool setBandCount = false;

    public GameObject prefab;

    public int indexOffset;
    void OnEnable()
    {
        if (setBandCount)
        {
            AudioPeer.instance.objectCount = Mathf.Max(AudioPeer.instance.objectCount, numberOfPrefabs + indexOffset);
        }


        if (!used)
        {
            SpawnPrefabsInCircle();
            used = true;
        }
    }

    void SpawnPrefabsInCircle()
    {
        // Loop to spawn prefabs
        int incrementalBand = 0;
        for (int i = indexOffset; i < (numberOfPrefabs + indexOffset); i++)
        {
            float angle = i * Mathf.PI * 2f / numberOfPrefabs;
            //  Spawn at center point, not at spawner location
            Vector3 spawnPosition = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
            GameObject spawnedObject = Instantiate(prefab, spawnPosition, Quaternion.identity, transform);

            // Keep spawnedObject at the spawner's height and rotate to face center
            spawnedObject.transform.position = new Vector3(spawnedObject.transform.position.x,
                transform.position.y,
                spawnedObject.transform.position.z);
            spawnedObject.transform.LookAt(transform.position);

            AudioSyncer syncer = spawnedObject.GetComponent<AudioSyncer>();
            if (syncer != null)
            {
                syncer.Initialise(i, numberOfPrefabs + indexOffset);
                syncer.myBand = incrementalBand + indexOffset;
            }
            incrementalBand++;
        }
    }
}
