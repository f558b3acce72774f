// Stand-in for the PathFinder2D package's map initializer: builds the grid of a floor and marks
// the cells its obstacles cover.
using System;
using PathFinder2D.Core.Domain;

namespace PathFinder2D.Core.Initializer
{
    public interface IMapInitializer
    {
        MapDefinition Create(IFloor floor, float cellSize);
    }

    /// <summary>
    /// Lays square cells of cellSize over the floor from its origin; a cell is blocked when an
    /// obstacle footprint overlaps its square (touching an edge is not enough).
    /// </summary>
    public class Map : IMapInitializer
    {
        public MapDefinition Create(IFloor floor, float cellSize)
        {
            if (cellSize <= 0.0f)
            {
                cellSize = 1.0f;
            }
            WorldPosition origin = floor.Origin;
            int width = Math.Max(0, (int)Math.Ceiling(floor.Size.X / cellSize));
            int height = Math.Max(0, (int)Math.Ceiling(floor.Size.Y / cellSize));
            MapDefinition map = new MapDefinition(origin, width, height, cellSize);

            foreach (var area in floor.Obstacles())
            {
                // Cells whose squares the area reaches into.
                int x0 = (int)Math.Floor((area.Min.X - origin.X) / cellSize);
                int x1 = (int)Math.Ceiling((area.Max.X - origin.X) / cellSize) - 1;
                int y0 = (int)Math.Floor((area.Min.Y - origin.Y) / cellSize);
                int y1 = (int)Math.Ceiling((area.Max.Y - origin.Y) / cellSize) - 1;
                x0 = Math.Max(x0, 0);
                y0 = Math.Max(y0, 0);
                x1 = Math.Min(x1, width - 1);
                y1 = Math.Min(y1, height - 1);
                for (int x = x0; x <= x1; x++)
                {
                    for (int y = y0; y <= y1; y++)
                    {
                        map.GetCell(x, y).Blocked = true;
                    }
                }
            }
            return map;
        }
    }
}
