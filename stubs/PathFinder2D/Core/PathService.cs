// Stand-in for the PathFinder2D package's path service: keeps one grid map per floor and answers
// path queries on it with its finder.
using System.Collections.Generic;
using PathFinder2D.Core.Domain;
using PathFinder2D.Core.Domain.Finder;
using PathFinder2D.Core.Finder;
using PathFinder2D.Core.Initializer;

namespace PathFinder2D.Core
{
    public interface IPathService
    {
        /// <summary>
        /// Builds (or rebuilds) the map of the floor and keeps it under the floor's Id.
        /// </summary>
        MapDefinition InitMap(IFloor floor, float cellSize);

        /// <summary>
        /// The cells from start to end on the floor's map; an empty path when there is none.
        /// </summary>
        PathResult FindPath(int floorId, WorldPosition start, WorldPosition end, SearchOptions options);
    }

    public class PathService : IPathService
    {
        protected IFinder finder;
        protected IMapInitializer initializer;
        protected Dictionary<int, MapDefinition> maps = new Dictionary<int, MapDefinition>();

        public PathService(IFinder finder, IMapInitializer initializer)
        {
            this.finder = finder;
            this.initializer = initializer;
        }

        public MapDefinition InitMap(IFloor floor, float cellSize)
        {
            MapDefinition map = initializer.Create(floor, cellSize);
            maps[floor.Id()] = map;
            return map;
        }

        public PathResult FindPath(int floorId, WorldPosition start, WorldPosition end, SearchOptions options)
        {
            MapDefinition map;
            if (!maps.TryGetValue(floorId, out map))
            {
                return new PathResult(null);
            }
            int sx, sy, ex, ey;
            map.ToCell(start, out sx, out sy);
            map.ToCell(end, out ex, out ey);
            return finder.Find(map, sx, sy, ex, ey, options);
        }
    }
}
