/*
 * A search node for grid pathfinding with parent and next links, cost fields and a shared static
 * free list. create takes the first pooled node or allocates a new one, and release puts a node
 * back for reuse. create does not reset fields, so a reused node keeps its previous values, and
 * create must run at least once before release because only create builds the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathNode
{
    /// <summary>
    /// Values run clockwise from SOUTH 0 in eighth turns, so the opposite of d is (d + 4) % 8, e.g.
    /// WEST 2 and EAST 6.
    /// </summary>
    public enum PATH_DIR { 
        SOUTH = 0,  // ↓
        WEST  = 2,  // ←
        NORTH = 4,  // ↑
        EAST  = 6,  // →
        ES    = 7,  // ↘
        EN    = 5,  // ↗
        WS    = 1,  // ↙
        WN    = 3,  // ↖
        DIR_MAX = 8,
    }

    public PathNode parent = null;
    public PathNode next = null;

    public List<PathNode> childList = null;         ///< 所有子节点也 PathNode list
    public int childCount = 0;                      ///< 子节点的数量

    public int oppositeDir = 0;                     ///< 记录方向（根据PATH_DIR，左下为0，逆序）
    public int actualCost = 0;

    ///< 代价函数 estimateCost = actualCost + EstimateCost( Dist(NODE, TARGET) );
    public int estimateCost = 0;                    ///< 最佳路径搜索时所用的road（每次更新）
    public int heuristicCost = 0;                   ///< 启发值评估时所用的值road（每个节点选择一次）
    public Vector3 pos = Vector3.zero;

    public static List<PathNode> PoolCached = null;
    
    /// <summary>
    /// create a path node from cache
    /// </summary>
    public static PathNode create() {
        PathNode pn = null;

        if (null == PoolCached)
            PoolCached = new List<PathNode>();

        if (0 < PoolCached.Count) {
            pn = PoolCached[0];
            PoolCached.RemoveAt(0);
        } else {
            pn = new PathNode();
        }
        
        return pn;
    }

    /// <summary>
    /// release path node
    /// </summary>
    public static void release(PathNode pn) {
        if (null != pn) {
            PoolCached.Add(pn);
        }
    }
}
