/*
 * Lays random picks from a prefab list out in a grid, once per component lifetime, and gives each
 * copy's AudioSyncer a band from its place in the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridSpawner : MonoBehaviour
{
    public int gridWidth = 5;            // Number of prefabs along X-axis
    public int gridHeight = 5;           // Number of prefabs along Z-axis
    public float spacing = 2f;           // Distance between prefabs
    private bool used = false;
    public bool setBandCount = false;

    public List<GameObject> prefab;

    void OnEnable()
    {
        if (setBandCount)
        {
            AudioPeer.instance.objectCount = Mathf.Max(AudioPeer.instance.objectCount, gridWidth * gridHeight);
        }


        if (!used)
        {
            SpawnPrefabsInGrid();
            used = true;
        }
    }

    void SpawnPrefabsInGrid()
    {
        // Loop to spawn prefabs in a grid
        int incrementalBand = 0;
        // Half the grid's span: 5 wide at spacing 2 gives 4, so cells run from -4 to 4.
        Vector3 offset = new Vector3((gridWidth - 1) * spacing / 2f, 0, (gridHeight - 1) * spacing / 2f);
        for (int z = 0; z < gridHeight; z++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                Vector3 spawnPosition = new Vector3(x * spacing, 0, z * spacing) - offset;
                int index = Random.Range(0, prefab.Count);
                // This overload takes a world position, so the grid is centred on the world
                // origin, not on the spawner.
                var syncer = Instantiate(prefab[index], spawnPosition, Quaternion.identity, transform).GetComponent<AudioSyncer>();

                if (syncer != null)
                {
                    // Bands run row by row, so cell (x, z) gets z times gridWidth plus x.
                    syncer.Initialise(incrementalBand, gridWidth * gridHeight);
                    syncer.myBand = incrementalBand;
                }

                incrementalBand++;
            }
        }
    }
}
