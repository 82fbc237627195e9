/*
 * Periodically spawns a collectable at a random respawn point and chooses its type by weighted
 * chance. Init flattens all points, sums the weights and starts the timer. Update counts down only
 * during a game and outside the polygon tutorial. DropTypes, DropChance and DropValues are read at
 * the same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldCollectableDrop : MonoBehaviour
{
    public CollectableItem.CollectableType[] DropTypes;
    public float[] DropChance;
    public float[] DropValues;
    public EnemyRespPoint[] RespPoints;

    public float MinRespDelay = 20;
    public float MaxRespDelay = 40;

    List<Vector3> positions;

    bool initialized = false;

    float nextResp;
    float summ;

    public void Init()
    {
        positions = new List<Vector3>();

        for (int i = 0; i < RespPoints.Length; i++)
        {
            for (int j = 0; j < RespPoints[i].Points.Count; j++)
            {
                positions.Add(RespPoints[i].Points[j]);
            }
        }

        nextResp = Random.Range(MinRespDelay, MaxRespDelay);

        summ = 0;
        for (int i = 0; i < DropChance.Length; i++)
        {
            summ += DropChance[i];
        }

        initialized = true;
    }

    void Update()
    {
        if (!GameController.isGame || !initialized || PolygonTutorial.isActive) return;

        nextResp -= Time.deltaTime;

        if(nextResp <=0)
        {
            Generate();
            nextResp = Random.Range(MinRespDelay, MaxRespDelay);
        }
	}

    void Generate()
    {
        // Weighted pick: with DropChance {1, 3} and a value of 2.5, chance 1 is below the value,
        // so index advances to 2 and is then decremented to 1; a value of 0.5 keeps index 0.
        float randomValue = Random.Range(0, summ);

        int index = 1;
        float chance = DropChance[0];

        while(index < DropChance.Length && chance < randomValue)
        {
            chance += DropChance[index];
            index++;
        }

        index--;

        // The collectable spawns 10 units above the chosen point.
        CollectableItemsController.Show(DropTypes[index], positions[Random.Range(0, positions.Count)] + new Vector3(0, 10, 0), DropValues[index]);
    }
}
