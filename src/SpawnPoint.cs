/*
 * Registers scene spawn points in a shared static list, finds the nearest one and hands out random
 * positions inside a point's radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour
{
    public float Radius = 3f;
    public int TeamID = GlobalConst.TEAM_FREE2ALL;

    public static List<SpawnPoint> AllWaypos = new List<SpawnPoint>();

    void Awake()
    {
        // Each instance's Awake rebuilds the whole list from every SpawnPoint FindObjectsOfType
        // finds at that moment.
        AllWaypos = new List<SpawnPoint>();
        foreach (SpawnPoint spawnPoint in FindObjectsOfType<SpawnPoint>())
        {
            AllWaypos.Add(spawnPoint);
        }
    }

    public Vector3 GetSpawnPos()
    {
        // Random point in a disc of Radius on the XZ plane, y kept at the point's height; Radius 3
        // allows offsets up to 3 units.
        Vector2 offset = Random.insideUnitCircle * Radius;
        Vector3 spawnPos = transform.position;
        spawnPos.x += offset.x;
        spawnPos.z += offset.y;
        return spawnPos;
    }

    /// <summary>
    /// Returns null when the list is empty or every point is 100000 units or more away.
    /// </summary>
    public static SpawnPoint FindClosestSpawnPoint(Vector3 pos)
    {
        SpawnPoint closestNode = null;
        float distToClosest = 100000f;

        foreach (SpawnPoint node in AllWaypos)
        {
            float dist = Vector3.Distance(node.transform.position, pos);
            if (dist < distToClosest)
            {
                distToClosest = dist;
                closestNode = node;
            }
        }

        return closestNode;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(200 / 255.0f, 50 / 255.0f, 255 / 255.0f);
        Gizmos.DrawWireSphere( transform.position, 0.5f );
        
        Gizmos.color = new Color(0, 255 / 255.0f, 0);
        Gizmos.DrawWireSphere(transform.position, Radius);
    }
}
