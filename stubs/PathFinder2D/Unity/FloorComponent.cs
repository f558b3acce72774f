// Stand-in for the PathFinder2D package's Unity floor component: lays the package's grid over the
// play field (the XZ plane) and blocks the cells where wall colliders stand.
using System.Collections.Generic;
using UnityEngine;
using PathFinder2D.Core;
using PathFinder2D.Core.Domain;

namespace PathFinder2D.Unity.Components
{
    public class FloorComponent : MonoBehaviour, IFloor
    {
        #region Settings
        /// <summary>
        /// World x and z of the grid's lowest corner. -27 matches NavigationManager.isPassable,
        /// which shifts world cells by 27 to get grid indices.
        /// </summary>
        public float OriginX = -27.0f;
        public float OriginZ = -27.0f;

        /// <summary>
        /// Extent of the grid in world units along x and z (54 covers -27 to 27).
        /// </summary>
        public float SizeX = 54.0f;
        public float SizeZ = 54.0f;

        /// <summary>
        /// Layers whose colliders are walls (the scene sets it like CharacterMoveComponent's
        /// MASK_PATH_WALL). When left empty, every solid collider without a rigidbody counts as a
        /// wall, except those on this floor object and its children.
        /// </summary>
        public LayerMask WallLayers;
        #endregion

        #region Properties
        /// <summary>
        /// The grid built by the last InitMap.
        /// </summary>
        public MapDefinition MapDefinition { get; private set; }

        /// <summary>
        /// This floor as the path service knows it.
        /// </summary>
        public IFloor Floor { get { return this; } }

        public WorldPosition Origin { get { return new WorldPosition(OriginX, OriginZ); } }

        public WorldPosition Size { get { return new WorldPosition(SizeX, SizeZ); } }
        #endregion

        [System.NonSerialized]
        protected int floorId;
        protected static int lastFloorId;

        #region Methods
        /// <summary>
        /// Builds the grid with cells of cellSize world units and registers it with the service.
        /// </summary>
        public void InitMap(IPathService service, float cellSize)
        {
            MapDefinition = service.InitMap(this, cellSize);
        }

        public int Id()
        {
            if (0 == floorId)
            {
                floorId = ++lastFloorId;
            }
            return floorId;
        }

        /// <summary>
        /// The ground footprints (x and z of the bounds) of the enabled, non-trigger wall colliders
        /// of the scene.
        /// </summary>
        public List<WorldArea> Obstacles()
        {
            List<WorldArea> areas = new List<WorldArea>();
            Collider[] all = FindObjectsOfType<Collider>();
            foreach (var c in all)
            {
                if (null == c || !c.enabled || c.isTrigger || !isWall(c))
                {
                    continue;
                }
                Bounds b = c.bounds;
                areas.Add(new WorldArea(new WorldPosition(b.min.x, b.min.z), new WorldPosition(b.max.x, b.max.z)));
            }
            return areas;
        }

        protected bool isWall(Collider c)
        {
            if (0 != WallLayers.value)
            {
                return 0 != (WallLayers.value & (1 << c.gameObject.layer));
            }
            for (Transform t = c.transform; null != t; t = t.parent)
            {
                if (t == transform)
                {
                    return false;
                }
            }
            return null == c.GetComponentInParent<Rigidbody>();
        }
        #endregion
    }
}
