/*
 * Keeps prefabCount randomly chosen prefabs drifting through a box around the spawner. Each slot
 * of spawnedObjects holds one instance. Update moves every instance along scrollDirection, and
 * once one is farther than respawnDistance from the spawner it is destroyed and replaced in the
 * same slot with a new random prefab, position, yaw and scale. Start must fill the array before
 * Update reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollSpawner : MonoBehaviour
{
    public int prefabCount = 4;
    public List<GameObject> prefabs;
    public Vector3 spawnBoxSize = new Vector3(10f, 10f, 10f);
    public float respawnDistance = 15f;
    public Vector3 scrollDirection = new Vector3(0, 0, -1);
    public float scrollSpeed = 1f;

    private Transform[] spawnedObjects;

    void Start()
    {
        spawnedObjects = new Transform[prefabCount];

        for (int i = 0; i < prefabCount; i++)
        {
            SpawnPrefab(i);
        }
    }

    void Update()
    {
        for (int i = 0; i < spawnedObjects.Length; i++)
        {
            if (spawnedObjects[i] == null)
                continue;

            // Translate defaults to local space, so each object drifts relative to its own random
            // yaw.
            spawnedObjects[i].Translate(scrollDirection * scrollSpeed * Time.deltaTime);

            if (Vector3.Distance(spawnedObjects[i].position, transform.position) > respawnDistance)
            {
                SpawnPrefab(i);
            }
        }
    }

    void SpawnPrefab(int index)
    {
        if (spawnedObjects[index] != null)
        {
            Destroy(spawnedObjects[index].gameObject);
        }

        // With the default size of 10 this picks each axis between -5 and 5 around the spawner.
        Vector3 randomOffset = new Vector3(
            Random.Range(-spawnBoxSize.x / 2, spawnBoxSize.x / 2),
            Random.Range(-spawnBoxSize.y / 2, spawnBoxSize.y / 2),
            Random.Range(-spawnBoxSize.z / 2, spawnBoxSize.z / 2)
        );

        // The integer overload excludes the maximum, so any list index can be chosen.
        int randomIndex = Random.Range(0, prefabs.Count);

        var newObj = Instantiate(prefabs[randomIndex], transform.position + randomOffset, Quaternion.identity, transform);

        spawnedObjects[index] = newObj.transform;

        newObj.transform.rotation = Quaternion.Euler(
            0f,
            Random.Range(0f, 360f),
            0f);

        float scaleBounds = Random.Range(0.5f, 1.5f);

        newObj.transform.localScale = Vector3.one * scaleBounds;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, spawnBoxSize);
    }
}
