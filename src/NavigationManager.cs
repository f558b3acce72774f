/*
 * Holds the scene's pathfinding services: a grid path service built on the floor object's map,
 * Unity's NavMesh, and a separate A* finder, plus the NavigationRoute objects present in the
 * scene. Each query returns world points; the NavMesh and A* queries also store their result in
 * lastPath so OnDrawGizmosSelected can draw it as a red polyline. Awake has to run before any
 * query, because it creates PathService, the finder and AllRoutes.
 */
using UnityEngine;
using System.Collections.Generic;
using PathFinder2D.Core;
using PathFinder2D.Unity.Components;

public class NavigationManager : MonoSingleton<NavigationManager>
{
    public FloorComponent FloorObject;
    public IPathService PathService { get; private set; }
    protected PathFinder pathFinder;

    public List<NavigationRoute> AllRoutes { get; private set; }

    void Awake()
    {
        PathService = new PathService(new PathFinder2D.Core.Finder.WaveFinder(), new PathFinder2D.Core.Initializer.Map());
        FloorObject.InitMap(PathService, 1);
        
        pathFinder = new PathFinder();

        AllRoutes = new List<NavigationRoute>();
        // Only routes that exist when Awake runs are collected, so routes created later are not
        // found by Routes.
        foreach (var route in NavigationRoute.FindObjectsOfType<NavigationRoute>()) {
            AllRoutes.Add(route);
        }
    }

    /// <summary>
    /// Linear search returning the first route whose EdgeID matches, or null if none does.
    /// </summary>
    public NavigationRoute Routes(int edgeId) {
        for (int i = 0; i < AllRoutes.Count; i++) {
            if (AllRoutes[i].EdgeID == edgeId) {
                return AllRoutes[i];
            }
        }
        return null;
    }

    public bool isPassable(int px, int py) {
        // Coordinates are shifted by 27 on both axes into cell indices, so (-27,-27) maps to cell
        // (0,0); anything outside the field counts as not passable.
        px += 27; py += 27;
        if (px < 0 || px >= FloorObject.MapDefinition.FieldWidth) {
            return false;
        } else if (py < 0 || py >= FloorObject.MapDefinition.FieldHeight) {
            return false;
        } else {
            return !FloorObject.MapDefinition.GetCell(px, py).Blocked;
        }
    }

    public List<Vector3> FindBestPathOnFloor(Vector3 ps, Vector3 pe) {
        // The grid works in the XZ plane, so y is dropped here and every returned point gets the
        // start point's height.
        PathFinder2D.Core.Domain.WorldPosition start_pos = new PathFinder2D.Core.Domain.WorldPosition(ps.x, ps.z);
        PathFinder2D.Core.Domain.WorldPosition dest_pos = new PathFinder2D.Core.Domain.WorldPosition(pe.x, pe.z);
        
        PathFinder2D.Core.Domain.Finder.PathResult result = PathService.FindPath(FloorObject.Floor.Id(), start_pos, dest_pos, PathFinder2D.Core.Finder.SearchOptions.Minimum);

        List<Vector3> pathPoints = new List<Vector3>();
        float height = ps.y;
        foreach (var v in result.Path) {
            pathPoints.Add(new Vector3(v.X, height, v.Y));
        }
        return pathPoints;
    }

    public List<Vector3> FindBestPath(Vector3 ps, Vector3 pe) {
        var pathPoints = (List<Vector3>)null;
        UnityEngine.NavMeshPath  navPath = new UnityEngine.NavMeshPath();
        float height = ps.y;
        // On failure the method returns null and lastPath keeps its previous value.
        if (UnityEngine.NavMesh.CalculatePath(ps, pe, UnityEngine.NavMesh.AllAreas, navPath))
        {
            pathPoints = new List<Vector3>();
            foreach (var v in navPath.corners) {
                pathPoints.Add(new Vector3(v.x, height, v.z));
            }
            lastPath = pathPoints;
        }
        return pathPoints;
    }

    protected List<Vector3> lastPath;

    public List<Vector3> FindBestPathAStar(Vector3 ps, Vector3 pe) {
        lastPath = pathFinder.FindAStarPath(ps, pe, 400);
        return lastPath;
    }

    public void OnDrawGizmosSelected()
    {
        if (null != lastPath && 0 < lastPath.Count)
        {
            Vector3 last = lastPath[0];
            Gizmos.color = Color.red;
            foreach (var v in lastPath)
            {
                Gizmos.DrawLine(last, v);
                last = v;
            }
        }

    }
}
