using UnityEngine;

public class LineSpawner : MonoBehaviour
{
    public int numberOfPrefabs = 8;  // Number of prefabs to spawn along the line
    private bool used = false;

    public GameObject prefab;

    public Vector3 pointA;  // Starting point of the line
    public Vector3 pointB;  // Ending point of the line

    public bool setBandCount = false;

    public int indexOffset;
    void OnEnable()
    {
        if (setBandCount)
        {
            // Counts the offset bands too, so the highest band index used is within objectCount.
            AudioPeer.instance.objectCount = Mathf.Max(AudioPeer.instance.objectCount, numberOfPrefabs + indexOffset);
        }


        if (!used)
        {
            SpawnPrefabsInLine();
            used = true;
        }
    }

    void SpawnPrefabsInLine()
    {
        int incrementalBand = 0;
        // Loop to spawn prefabs along the line
        for (int i = indexOffset; i < (numberOfPrefabs + indexOffset); i++)
        {
            // Calculate the interpolation factor along the line (from 0.0 to 1.0)
            float t = (float)incrementalBand / (numberOfPrefabs - 1);

            // Interpolate between pointA and pointB to find the spawn position
            Vector3 spawnPosition = Vector3.Lerp(pointA, pointB, t);

            // Instantiate the prefab at the calculated position
            var syncer = Instantiate(prefab, spawnPosition, Quaternion.identity, transform).GetComponent<AudioSyncer>();

            if (syncer != null)
            {
                // Initialise gets the absolute index and the total including the offset.
                syncer.Initialise(i, numberOfPrefabs + indexOffset);
                // This equals i, the same absolute band passed to Initialise.
                syncer.myBand = incrementalBand + indexOffset;
            }

            incrementalBand++;
        }
    }
}
