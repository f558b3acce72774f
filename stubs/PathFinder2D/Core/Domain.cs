// Stand-in for the PathFinder2D package's domain types: world positions on the ground plane, the
// cells of a grid map and the floor a map is made from.
using System.Collections.Generic;

namespace PathFinder2D.Core.Domain
{
    /// <summary>
    /// A point on the ground plane; X is world x and Y is world z.
    /// </summary>
    public struct WorldPosition
    {
        public float X;
        public float Y;

        public WorldPosition(float x, float y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }

    /// <summary>
    /// A rectangle on the ground plane, from its lowest to its highest corner.
    /// </summary>
    public struct WorldArea
    {
        public WorldPosition Min;
        public WorldPosition Max;

        public WorldArea(WorldPosition min, WorldPosition max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// One square of the grid; Blocked cells cannot be walked through.
    /// </summary>
    public class Cell
    {
        public int X { get; private set; }
        public int Y { get; private set; }
        public bool Blocked { get; set; }

        public Cell(int x, int y, bool blocked)
        {
            X = x;
            Y = y;
            Blocked = blocked;
        }
    }

    /// <summary>
    /// What a grid map is made from: where it starts, how large it is and what stands on it.
    /// </summary>
    public interface IFloor
    {
        int Id();

        /// <summary>
        /// World corner of cell (0, 0), the lowest x and z of the grid.
        /// </summary>
        WorldPosition Origin { get; }

        /// <summary>
        /// Extent of the grid in world units along x (X) and z (Y).
        /// </summary>
        WorldPosition Size { get; }

        /// <summary>
        /// Footprints of everything that blocks walking.
        /// </summary>
        List<WorldArea> Obstacles();
    }

    /// <summary>
    /// A grid of square cells laid over a floor, cell (0, 0) at Origin.
    /// </summary>
    public class MapDefinition
    {
        protected Cell[,] cells;

        public int FieldWidth { get; private set; }
        public int FieldHeight { get; private set; }
        public float CellSize { get; private set; }
        public WorldPosition Origin { get; private set; }

        public MapDefinition(WorldPosition origin, int width, int height, float cellSize)
        {
            Origin = origin;
            FieldWidth = width;
            FieldHeight = height;
            CellSize = cellSize;
            cells = new Cell[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    cells[x, y] = new Cell(x, y, false);
                }
            }
        }

        public Cell GetCell(int x, int y)
        {
            return cells[x, y];
        }

        public bool Contains(int x, int y)
        {
            return x >= 0 && x < FieldWidth && y >= 0 && y < FieldHeight;
        }

        /// <summary>
        /// The cell a world position falls in; it may lie outside the grid.
        /// </summary>
        public void ToCell(WorldPosition pos, out int x, out int y)
        {
            x = (int)System.Math.Floor((pos.X - Origin.X) / CellSize);
            y = (int)System.Math.Floor((pos.Y - Origin.Y) / CellSize);
        }

        public WorldPosition CellCenter(int x, int y)
        {
            return new WorldPosition(Origin.X + (x + 0.5f) * CellSize, Origin.Y + (y + 0.5f) * CellSize);
        }
    }
}

namespace PathFinder2D.Core.Domain.Finder
{
    /// <summary>
    /// The cells of a path as world positions of their centres, from start to end; empty when
    /// there is no path.
    /// </summary>
    public class PathResult
    {
        public List<PathFinder2D.Core.Domain.WorldPosition> Path { get; private set; }

        public PathResult(List<PathFinder2D.Core.Domain.WorldPosition> path)
        {
            Path = path ?? new List<PathFinder2D.Core.Domain.WorldPosition>();
        }
    }
}
