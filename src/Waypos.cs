/*
 * Keeps a static registry of scene waypoints, answers nearest and random lookups on it, and
 * colours each waypoint's gizmo by its group number.
 */
using UnityEngine;
using System.Collections.Generic;

public class Waypos : MonoBehaviour
{
    public static List<Waypos> AllWaypos = new List<Waypos>();

    public int CurrGroups = 0;

    void Awake()
    {
        RebuildWaypointList();
    }

    public void RebuildWaypointList()
    {
        // Replaces the list with every Waypos FindObjectsOfType finds; each instance's Awake calls
        // this, so the list is rebuilt once per waypoint.
        AllWaypos = new List<Waypos>();
        foreach (Waypos waypos in FindObjectsOfType<Waypos>())
        {
            AllWaypos.Add(waypos);
        }
    }

    /// <summary>
    /// Linear scan by 3D distance; null when the list is empty or nothing lies nearer than 100000.
    /// </summary>
    public static Waypos FindClosestWaypos(Vector3 pos)
    {
        Waypos closestNode = null;
        float distToClosest = 100000f;

        foreach (Waypos node in AllWaypos)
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

    /// <summary>
    /// With fewer than two entries it returns the only one or currWP unchanged; otherwise it keeps
    /// drawing random indexes until it lands on an entry other than currWP.
    /// </summary>
    public static Waypos FindRandomWaypos(Waypos currWP)
    {		
		int wpCount = AllWaypos.Count;
		if (wpCount < 2) {
			return wpCount == 1 ? AllWaypos [0] : currWP;
		}
		while (true) {
			int wpIndex = Random.Range (0, wpCount);
			if (currWP != AllWaypos [wpIndex]) {
				currWP = AllWaypos [wpIndex];
				break;
			}
		}
		return currWP;
    }

    public void OnDrawGizmos()
    {
        float radius = 0.5f;
        // Groups 0 to 6 each get their own colour; group 7 is gray at the smaller 0.3 radius, and
        // any other value is gray at 0.5.
        switch (CurrGroups)
        {
            case 0:
                Gizmos.color = Color.white;
                break;
            case 1:
                Gizmos.color = Color.green;
                break;
            case 2:
                Gizmos.color = Color.red;
                break;
            case 3:
                Gizmos.color = Color.blue;
                break;
            case 4:
                Gizmos.color = Color.magenta;
                break;
            case 5:
                Gizmos.color = Color.yellow;
                break;                
            case 6:
                Gizmos.color = Color.cyan;
                break;
            case 7:
                Gizmos.color = Color.gray;
                radius = 0.3f;
                break;
            default:
                Gizmos.color = Color.gray;
                break;
        }

        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
