/*
 * Orders the NavigationNode children of a route into a chain, kept in AllWaypos, reversed in
 * AllReversed, and as Next and Parent links on each node. RebuildNodeList builds the chain
 * greedily: starting from the route's own transform, it repeatedly takes the nearest node not yet
 * chosen, then appends LastNode if one is set. FindClosestNode and the gizmos read these lists, so
 * they reflect the last rebuild.
 */
using UnityEngine;
using System.Collections.Generic;


public class NavigationRoute : MonoBehaviour
{
    public NavigationNode LastNode;
    public List<NavigationNode> AllReversed = new List<NavigationNode>();
    public Color EdgeColor = Color.magenta;
    public int EdgeID = 1;

    public List<NavigationNode> AllWaypos = new List<NavigationNode>();

    public void RebuildNodeList()
    {
        this.AllWaypos = new List<NavigationNode>();
        var childNodes = GetComponentsInChildren<NavigationNode>();
        
        var lastLoc = transform;
        NavigationNode prevNode = null;
        for (int i = 0; i < childNodes.Length; i++) {
            var newNode = findClosestNode(lastLoc, childNodes);
            if (null != newNode) {
                AllWaypos.Add(newNode);
                if (null != prevNode) {
                    prevNode.Next = newNode;
                }
                prevNode = newNode;
                // Cleared so the newest node ends the chain; the next iteration or LastNode links
                // it onward.
                newNode.Next = null;
                newNode.Parent = this;
                lastLoc = newNode.transform;
            }
        }
        
        if (null != LastNode) {
            prevNode = AllWaypos[AllWaypos.Count - 1];
            prevNode.Next = LastNode;
            AllWaypos.Add(LastNode);
        }


        this.AllReversed = new List<NavigationNode>();
        // AllReversed holds the same nodes back to front, with LastNode first when one is set.
        for (int i = 0; i < AllWaypos.Count; i++) {
            AllReversed.Add(AllWaypos[AllWaypos.Count - 1 - i]);
        }
    }

    protected NavigationNode findClosestNode(Transform currTran, NavigationNode[] allNodes) {
        NavigationNode newNode = null;
        float dist = 100000f;
        foreach (var node in allNodes) {
            // Skipping chosen nodes keeps each node in the chain once; nodes 100000 units or more
            // away are never picked.
            if (AllWaypos.Contains(node))
                continue;

            var tmpDist = Vector3.Distance(node.transform.position, currTran.position);
            if (tmpDist < dist) {
                dist = tmpDist;
                newNode = node;
            }
        }
        return newNode;
    }

    /// <summary>
    /// Returns null when AllWaypos is empty.
    /// </summary>
    public NavigationNode FindClosestNode(Vector3 pos) {
        NavigationNode newNode = null;
        float dist = 100000f;
        foreach (var node in AllWaypos) {
            var tmpDist = Vector3.Distance(node.transform.position, pos);
            if (tmpDist < dist) {
                dist = tmpDist;
                newNode = node;
            }
        }
        return newNode;
    }

    /// <summary>
    /// draw all edges
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        var lastTran = transform;
        Gizmos.color = EdgeColor;
        for (int i = 0; i < AllWaypos.Count; i++) {
            Gizmos.DrawLine(lastTran.position, AllWaypos[i].transform.position);
            lastTran = AllWaypos[i].transform;
        }
    }

    /// <summary>
    /// draw root node
    /// </summary>
    public void OnDrawGizmos()
    {
        float sz = 0.5f;
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, sz);
    }
}
