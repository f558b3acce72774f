/*
 * Finds grid paths on the XZ plane over cells that NavigationManager reports as passable, with
 * truncated x and z as cell coordinates. FindAStarPath seeds one start node, then _astarSearch
 * repeatedly moves the cheapest open node to the closed list and expands its neighbours through
 * _appendChild, _allocChild and _allocNode. It stops when the goal is popped, the open list
 * empties or the step limit runs out. _astarFinished walks parent links back from the chosen node,
 * keeps only turning points, returns the pooled nodes and yields the points start-first.
 * FindAStraightLine is a separate greedy walk built on the static direction helpers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinder
{
    /// <summary>
    /// Node the path is read back from: the goal node when the search reaches it, otherwise the
    /// reached node with the smallest heuristicCost, or null on failure.
    /// </summary>
    PathNode _bestNode;
    /// <summary>
    /// Singly linked through next; new nodes are inserted in ascending estimateCost order, and its
    /// head is the node _getBest expands next.
    /// </summary>
    PathNode _openNodeList;
    /// <summary>
    /// Expanded nodes, pushed on the front by _getBest, so the most recently expanded one comes
    /// first.
    /// </summary>
    PathNode _closeNodeList;

    /// <summary>
    /// Set true when a search starts, then false when it fails or stops short of _posEnd.
    /// </summary>
    bool _hasRightPath;

    /// <summary>
    /// Search endpoints: _calcEstimate reads _posStart for its extra term, and _allocNode measures
    /// every heuristic against _posEnd.
    /// </summary>
    Vector3 _posStart = Vector3.zero;
    Vector3 _posEnd = Vector3.zero;

    public PathFinder()
    {
    }

    /// <summary>
    /// Clearing the node fields first drops state from an earlier call; returns null when the open
    /// list runs dry, while a step-limit stop still returns a partial path toward the closest
    /// reached node.
    /// </summary>
    public List<Vector3> FindAStarPath(Vector3 ps, Vector3 pe, int limitStep = 10000)
    {
        _bestNode = null;
        _openNodeList = null;
        _closeNodeList = null;

        _posStart = ps;
        _posEnd = pe;
        PathNode.PATH_DIR dir = calcDirection(ps, pe);
        // The start node has no parent, so its actualCost is 0 and it alone seeds the open list.
        _openNodeList = _allocNode(ps.Clone(), (int)dir, null);
        _hasRightPath = true;

        if (_astarSearch(limitStep)) {
            return _astarFinished();
        }
        return null;
    }

    /// <summary>
    /// Walks up to limitStep cells in one direction fixed from ps toward pe, side-stepping to a
    /// neighbouring direction around blocked cells and keeping that new heading; it does not re-aim
    /// at pe after turning.
    /// </summary>
    public List<Vector3> FindAStraightLine(Vector3 ps, Vector3 pe, int limitStep = 10)
    {
        // Random.Range with int bounds gives 0 or 1, which picks the side tried first on the first
        // blockage only.
        int randAxis = Random.Range(0, 2) % 2;

        bool tryOtherAxis = true;
        List<Vector3> posList = new List<Vector3>();

        Vector3 pos = ps.Clone();
        Vector3 oldPos = ps.Clone();
        int dir = (int)calcDirection(oldPos, pe);
        posList.Add(oldPos.Clone());
        for (int i = 0; i < limitStep; i++) {
            if (oldPos.IsEquals(pe)) {
                break;
            }
            // Vector3 is a struct, so getDirectionPos returns a moved copy that has to be assigned
            // back.
            pos.CopyFrom(oldPos);
            pos = getDirectionPos(pos, dir);
            if (_canPassable((int)pos.x, (int)pos.z)) {
                posList.Add(pos.Clone());
                oldPos.CopyFrom(pos);
            }
            else {
                // Adding MaxDir - 1 rather than subtracting 1 keeps the modulo non-negative: dir 0
                // gives dirL = MaxDir - 1.
                int MaxDir = (int)PathNode.PATH_DIR.DIR_MAX;
                int dirL = (dir + (MaxDir - 1)) % MaxDir;
                int dirR = (dir + 1) % MaxDir;

                int otherDir = dirR;
                if (tryOtherAxis) {
                    otherDir = (randAxis == 0) ? dirR : dirL;
                }

                // Tries the preferred side, then the other; if both are blocked nothing is added
                // and the next iteration retries from the same cell.
                for (int otherTime = 0; otherTime < 2; otherTime++) {
                    pos.CopyFrom(oldPos);
                    pos = getDirectionPos(pos, otherDir);
                    if (_canPassable((int)pos.x, (int)pos.z)) {
                        posList.Add(pos.Clone());
                        oldPos.CopyFrom(pos);
                        dir = otherDir;
                        break;
                    }

                    otherDir = dirL;
                    if (tryOtherAxis) {
                        otherDir = (randAxis == 0) ? dirL : dirR;
                    }
                }//end for
                // After the first blockage, later ones try dirR before dirL.
                tryOtherAxis = false;
            }
        }//end for
        // Reversing makes the list start at the last cell reached and end at ps.
        if (posList.Count > 0) {
            posList.Reverse();
        }
        return posList;
    }

    /// <summary>
    /// Casts truncate, so x 2.7 tests cell 2; the z coordinate is passed as the second grid axis.
    /// </summary>
    protected bool _canPassable(int px, int py)
    {
        return MonoSingleton<NavigationManager>.Instance.isPassable(px, py);
    }

    /// <summary>
    /// Returns -1 when the open list is empty, 1 when the popped node sits on _posEnd, and 0 after
    /// expanding it.
    /// </summary>
    int _astarStep()
    {
        _bestNode = _getBest();
        if (_bestNode == null) {
            return -1;
        }
        if (_bestNode.pos.IsEquals(_posEnd)) {
            return 1;
        }
        _appendChild(_bestNode);
        return 0;
    }

    bool _astarSearch(int limitStep)
    {
        int stepResult = 0;
        for (int i = 0; i < limitStep; i++) {
            stepResult = _astarStep();
            if (stepResult != 0) {
                break;
            }
        }
        // A -1 result means every reachable cell was expanded without meeting the goal, so no path
        // is produced.
        if (stepResult == -1 || _bestNode == null) {
            _bestNode = null;
            _hasRightPath = false;
            return false;
        }
        // Step limit reached: pick the lowest heuristicCost node across the open and closed lists,
        // so the caller still gets a path toward the goal; the trailing null ends the list walk.
        if (!_bestNode.pos.IsEquals(_posEnd)) {
            PathNode[] nodeLists = new PathNode[] { _openNodeList, _closeNodeList, null };
            _hasRightPath = false;
            _bestNode = null;

            int listIndex = 0;
            while (nodeLists[listIndex] != null) {
                for (PathNode node = nodeLists[listIndex]; node != null; node = node.next) {
                    if (_bestNode == null || _bestNode.heuristicCost > node.heuristicCost) {
                        _bestNode = node;
                    }
                }
                ++listIndex;
            }
        }
        return true;
    }

    /// <summary>
    /// Hands every open and closed node back through PathNode.release; _astarFinished calls it only
    /// after the path points have been copied out.
    /// </summary>
    void _astarClear()
    {
        while (_openNodeList != null) {
            PathNode nextNode = _openNodeList.next;
            PathNode.release(_openNodeList); _openNodeList = null;
            _openNodeList = nextNode;
        }
        while (_closeNodeList != null) {
            PathNode nextNode = _closeNodeList.next;
            PathNode.release(_closeNodeList); _closeNodeList = null;
            _closeNodeList = nextNode;
        }
    }

    /// <summary>
    /// Walks parents from _bestNode back to the start, keeping the first node, each node that
    /// leaves the row and column of the last kept corner, and the node just before it. Nodes (5,5),
    /// (4,5), (3,5), (2,4) yield (5,5), (3,5), (2,4), then the list is reversed to start-first.
    /// </summary>
    List<Vector3> _astarFinished()
    {
        PathNode node = _bestNode;
        List<Vector3> posList = new List<Vector3>();

        int index = 0;
        Vector3 oldPos = Vector3.one;
        Vector3 currPos = Vector3.one;
        bool bFirst = false;
        while (node != null) {
            Vector3 pos = node.pos.Clone();
            if (!bFirst) {
                bFirst = true;
                oldPos = pos.Clone();
                currPos = pos.Clone();
                posList.Add(pos);
            }
            else {
                // Compared with the last kept corner, not the previous node, so a run along one
                // row or column collapses to its ends.
                bool isSameAxis = (oldPos.x == pos.x) || (oldPos.z == pos.z);
                if (isSameAxis) {
                    currPos = pos.Clone();
                }
                else {
                    if (!currPos.IsEquals(oldPos)) {
                        posList.Add(currPos);
                    }
                    oldPos = pos.Clone();
                    currPos = pos.Clone();
                    posList.Add(pos);
                }
            }

            node = node.parent;
            ++index;
        }
        _astarClear();

        posList.Reverse();

        return posList;
    }

    /// <summary>
    /// Pops the open head onto the closed list, returning null when nothing is open.
    /// </summary>
    PathNode _getBest()
    {
        PathNode node = _openNodeList;
        if (node != null) {
            _openNodeList = node.next;
            node.next = _closeNodeList;
            _closeNodeList = node;
        }
        return node;
    }

    void _appendChild(PathNode InNode)
    {
        // Same offsets and order as the move table in getDirectionPos, one row per direction
        // index.
        int[,] appendInfo = new int[,] {
            {0, 1},
            {-1, 1},
            {-1, 0},
            {-1, -1},
            {0, -1},
            {1, -1},
            {1, 0},
            {1, 1}
        };

        // The direction handed to each child starts at this node's oppositeDir and advances by one
        // per neighbour, wrapping at DIR_MAX.
        int newDir = InNode.oppositeDir;
        for (int i = 0; i < (int)PathNode.PATH_DIR.DIR_MAX; i++) {
            int px = (int)InNode.pos.x + appendInfo[i, 0];
            int py = (int)InNode.pos.z + appendInfo[i, 1];

            if (_canPassable(px, py)) {
                _allocChild(InNode, px, py, newDir);
            }

            newDir = (1 + newDir) % (int)PathNode.PATH_DIR.DIR_MAX;
        }
    }

    /// <summary>
    /// A cell already in either list is linked as a child again and, if this route is cheaper,
    /// re-parented with new actual and estimate costs; only unseen cells get a fresh node in the
    /// open list.
    /// </summary>
    void _allocChild(PathNode InNode, int newX, int newY, int newDir)
    {
        Vector3 nodePos = new Vector3(newX, 0.0f, newY);
        // Uses the same step formula as _allocNode, so the two costs are comparable.
        int childCost = InNode.actualCost + _calcEstimate(InNode.pos, nodePos);

        PathNode existNode;
        if ((existNode = _checkList(_openNodeList, nodePos)) != null) {
            InNode.childList.Add(existNode);
            InNode.childCount++;
            if (childCost < existNode.actualCost) {
                existNode.parent = InNode;
                existNode.actualCost = childCost;
                existNode.estimateCost = existNode.actualCost + existNode.heuristicCost;
            }
        }
        else if ((existNode = _checkList(_closeNodeList, nodePos)) != null) {
            InNode.childList.Add(existNode);
            InNode.childCount++;
            if (childCost < existNode.actualCost) {
                existNode.parent = InNode;
                existNode.actualCost = childCost;
                existNode.estimateCost = existNode.actualCost + existNode.heuristicCost;
            }
        }
        else {
            PathNode newNode = _allocNode(nodePos, newDir, InNode);
            _addToOpenList(newNode);
        }
    }

    PathNode _checkList(PathNode InNode, Vector3 pos)
    {
        while (InNode != null) {
            if (InNode.pos.IsEquals(pos)) {
                return InNode;
            }
            InNode = InNode.next;
        }
        return null;
    }

    /// <summary>
    /// Inserts before the first node whose estimateCost is greater or equal, so equal costs go in
    /// front: inserting 7 into 5, 7, 9 gives 5, new 7, 7, 9; if none qualifies it is appended after
    /// the tail.
    /// </summary>
    void _addToOpenList(PathNode InNode)
    {
        if (_openNodeList == null) {
            _openNodeList = InNode;
            _openNodeList.next = null;
            return;
        }

        PathNode prevNode = null, currNode = _openNodeList;
        while (currNode != null) {
            if (InNode.estimateCost > currNode.estimateCost) {
                prevNode = currNode;
                currNode = currNode.next;
            }
            else {
                if (prevNode != null) {
                    prevNode.next = InNode;
                    InNode.next = currNode;
                }
                else {
                    InNode.next = _openNodeList;
                    _openNodeList = InNode;
                }
                return;
            }
        }
        prevNode.next = InNode;
    }

    /// <summary>
    /// Sets every field it uses on the node from PathNode.create; oppositeDir adds half of DIR_MAX,
    /// so with DIR_MAX 8 index 1 becomes 5.
    /// </summary>
    PathNode _allocNode(Vector3 pos, int dir, PathNode parent)
    {
        PathNode node = PathNode.create();
        node.parent = parent;
        node.next = null;
        node.childList = new List<PathNode>();
        node.childCount = 0;
        node.pos = pos;
        node.oppositeDir = (dir + ((int)PathNode.PATH_DIR.DIR_MAX / 2)) % (int)PathNode.PATH_DIR.DIR_MAX;
        node.actualCost = 0;
        if (parent != null) {
            node.actualCost = parent.actualCost + _calcEstimate(parent.pos, pos);
            parent.childList.Add(node);
            parent.childCount++;
        }
        node.heuristicCost = _calcEstimate(pos, _posEnd);
        node.estimateCost = node.actualCost + node.heuristicCost;

        return node;
    }

    /// <summary>
    /// Squares the smaller axis gap, adds the larger gap, then adds the |dx|+|dz| gap from
    /// _posStart to posEnd, so a straight step scores 1 and a diagonal 2 before that extra term.
    /// From (2,3) to (5,4) with start (0,0): 1*1 + 3 + 4 + 5 = 13.
    /// </summary>
    int _calcEstimate(Vector3 posStart, Vector3 posEnd)
    {
        Vector3 disp = posStart - posEnd;
        float dx = disp.x;
        float dz = disp.z;
        disp = _posStart - posEnd;
        float ddx = Mathf.Abs(disp.x);
        float ddz = Mathf.Abs(disp.z);
        // A start cell that is not passable costs 0.
        int cost = _canPassable((int)posStart.x, (int)posStart.z) ? 1 : 0;

        if (cost == 0) {
            return 0;
        }
        dx = Mathf.Abs(dx);
        dz = Mathf.Abs(dz);
        if (dx > dz) {
            return (int)(dz * dz + dx + ddz + ddx);
        }
        return (int)(dx * dx + dz + ddx + ddz);
    }

    /// <summary>
    /// The argument is a copy, so the caller's vector is untouched; dist scales the step, so dir 2
    /// with dist 3 moves x by -3.
    /// </summary>
    public static Vector3 getDirectionPos(Vector3 pos, int dir, int dist = 1)
    {
        int[,] move = new int[,] {
			{ 0, 1 },
			{ -1, 1 },
			{ -1, 0 },
			{ -1, -1 },
			{ 0, -1 },
			{ 1, -1 },
			{ 1, 0 },
			{ 1, 1 }
		};
        pos.x += move[dir, 0] * dist;
        pos.z += move[dir, 1] * dist;
        return pos;
    }

    /// <summary>
    /// Snaps the XZ vector from posStart to posEnd to a direction using the integer slope |dz/dx|
    /// times 1000: 1207 or more is along z, 207 to 1206 diagonal, below 207 along x. dx 3, dz 2
    /// gives 666, so ES; dx 5, dz 1 gives 200, so EAST.
    /// </summary>
    public static PathNode.PATH_DIR calcDirection(Vector3 posStart, Vector3 posEnd)
    {
        float dx = posEnd.x - posStart.x;
        float dz = posEnd.z - posStart.z;

        // Axis-aligned cases come first, which keeps dx nonzero in the division; identical points
        // return SOUTH.
        if (dx == 0) {
            // SOUTH steps +z (the move table's row 0), as in the slope test below.
            return (0 <= dz) ? PathNode.PATH_DIR.SOUTH : PathNode.PATH_DIR.NORTH;
        }
        if (dz == 0) {
            return (0 <= dx) ? PathNode.PATH_DIR.EAST : PathNode.PATH_DIR.WEST;
        }

        long slope = (int)Mathf.Abs(dz * 1000 / dx);
        if (slope >= 1207L)
        {
            return (dz >= 0) ? PathNode.PATH_DIR.SOUTH : PathNode.PATH_DIR.NORTH;
        }
        else if (slope >= 207L)
        {
            if (dx > 0)
            {
                return (dz > 0) ? PathNode.PATH_DIR.ES : PathNode.PATH_DIR.EN;
            }
            else
            {
                return (dz > 0) ? PathNode.PATH_DIR.WS : PathNode.PATH_DIR.WN;
            }
        }
        return (dx > 0) ? PathNode.PATH_DIR.EAST : PathNode.PATH_DIR.WEST;
    }
}
