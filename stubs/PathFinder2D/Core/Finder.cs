// Stand-in for the PathFinder2D package's finders: a wave (breadth-first) search over the cells
// of a grid map.
using System.Collections.Generic;
using PathFinder2D.Core.Domain;
using PathFinder2D.Core.Domain.Finder;

namespace PathFinder2D.Core.Finder
{
    public enum SearchOptions
    {
        /// <summary>
        /// The path with the fewest steps.
        /// </summary>
        Minimum,
    }

    public interface IFinder
    {
        PathResult Find(MapDefinition map, int startX, int startY, int endX, int endY, SearchOptions options);
    }

    /// <summary>
    /// Spreads a wave of step counts from the start cell over the free cells (eight neighbours,
    /// no cutting past a blocked corner) until it reaches the end cell, then walks back down the
    /// counts. The start cell may be blocked (a walker standing against a wall); the end may not.
    /// </summary>
    public class WaveFinder : IFinder
    {
        // Straight steps first, so that ties keep the path straight.
        private static readonly int[] StepX = { 1, -1, 0, 0, 1, 1, -1, -1 };
        private static readonly int[] StepY = { 0, 0, 1, -1, 1, -1, 1, -1 };

        public PathResult Find(MapDefinition map, int startX, int startY, int endX, int endY, SearchOptions options)
        {
            List<WorldPosition> path = new List<WorldPosition>();
            if (!map.Contains(startX, startY) || !map.Contains(endX, endY) || map.GetCell(endX, endY).Blocked)
            {
                return new PathResult(path);
            }

            int[,] wave = new int[map.FieldWidth, map.FieldHeight];
            for (int x = 0; x < map.FieldWidth; x++)
            {
                for (int y = 0; y < map.FieldHeight; y++)
                {
                    wave[x, y] = -1;
                }
            }

            Queue<int> open = new Queue<int>();
            wave[startX, startY] = 0;
            open.Enqueue(startX * map.FieldHeight + startY);
            bool reached = (startX == endX && startY == endY);
            while (!reached && open.Count > 0)
            {
                int code = open.Dequeue();
                int cx = code / map.FieldHeight;
                int cy = code % map.FieldHeight;
                for (int i = 0; i < StepX.Length; i++)
                {
                    int nx = cx + StepX[i];
                    int ny = cy + StepY[i];
                    if (!canStep(map, cx, cy, nx, ny) || wave[nx, ny] >= 0)
                    {
                        continue;
                    }
                    wave[nx, ny] = wave[cx, cy] + 1;
                    if (nx == endX && ny == endY)
                    {
                        reached = true;
                        break;
                    }
                    open.Enqueue(nx * map.FieldHeight + ny);
                }
            }
            if (!reached)
            {
                return new PathResult(path);
            }

            // Walk back from the end to a neighbour one step nearer the start each time.
            int px = endX;
            int py = endY;
            path.Add(map.CellCenter(px, py));
            while (wave[px, py] > 0)
            {
                for (int i = 0; i < StepX.Length; i++)
                {
                    int nx = px + StepX[i];
                    int ny = py + StepY[i];
                    if (map.Contains(nx, ny) && wave[nx, ny] == wave[px, py] - 1 && canStep(map, nx, ny, px, py))
                    {
                        px = nx;
                        py = ny;
                        break;
                    }
                }
                path.Add(map.CellCenter(px, py));
            }
            path.Reverse();
            return new PathResult(path);
        }

        /// <summary>
        /// A step goes into a free cell inside the map; a diagonal step also needs both cells it
        /// passes between to be free.
        /// </summary>
        private static bool canStep(MapDefinition map, int fromX, int fromY, int toX, int toY)
        {
            if (!map.Contains(toX, toY) || map.GetCell(toX, toY).Blocked)
            {
                return false;
            }
            if (fromX != toX && fromY != toY)
            {
                if (map.GetCell(fromX, toY).Blocked || map.GetCell(toX, fromY).Blocked)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
