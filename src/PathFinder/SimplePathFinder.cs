/*
 * Traces the borders between regions of equal value in a byte matrix and turns them into a graph.
 * DetectPath copies the matrix into two padded arrays framed with 0x10. detectPolyPath then
 * repeatedly takes the first unvisited cell in row-major order and walks its region's border,
 * keeping the region on the walker's left. It splits the border into paths wherever the value on
 * the right changes or a third border meets, then floods the region to 0x10 in workMatrix so it is
 * not started again. CreateGraph runs the detection, prunes and simplifies the paths, and joins
 * them into shared points and edges.
 */
using System.Collections.Generic;
using System.Linq;

namespace Img4Dat.PathFinder;

public class SimplePathFinder
{
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    // the walking algorithm need at least one padding border around image
	private byte[,] inputMatrix;
    /// <summary>
    /// Same padded copy as inputMatrix, but regions already walked are overwritten with 0x10; the
    /// walk reads only inputMatrix, which stays unchanged.
    /// </summary>
    private byte[,] workMatrix;

	public PolygonPaths DetectPath(ByteMatrix matrix)
	{
        // Each array gains one cell on every side, e.g. a 3x2 matrix becomes 5x4 with the original
        // at [1..3, 1..2].
        workMatrix = new byte[matrix.Width + 2, matrix.Height + 2];
        inputMatrix = new byte[matrix.Width + 2, matrix.Height + 2];

        for (int i = 0; i < matrix.Width + 2; i++)
        {
            workMatrix[i, 0] = 0x10;
            workMatrix[i, matrix.Height + 1] = 0x10;

            inputMatrix[i, 0] = 0x10;
            inputMatrix[i, matrix.Height + 1] = 0x10;
        }

        for (int i = 0; i < matrix.Height + 2; i++)
        {
            workMatrix[0, i] = 0x10;
            workMatrix[matrix.Width + 1, i] = 0x10;

            inputMatrix[0, i] = 0x10;
            inputMatrix[matrix.Width + 1, i] = 0x10;
        }

        for (int y = 0; y < matrix.Height; y++)
        {
            for (int x = 0; x < matrix.Width; x++)
            {
                workMatrix[x + 1, y + 1] = matrix[x, y];
                inputMatrix[x + 1, y + 1] = matrix[x, y];
            }
        }

        return detectPolyPath();
    }

    public PolygonPaths detectPolyPath()
    {
        // The scan position persists across walks; every cell before it is already flooded, so
        // resuming here finds the next region without rescanning.
        int x = 0;
        int y = 0;

        PolygonPaths toReturn = [];

        while (findNextStartPoint(ref x, ref y))
        {
            // Every earlier cell in scan order is already 0x10, so the start cell is the first
            // cell of its region in row-major order and its west neighbour holds a different
            // value; the walk begins heading down with that neighbour on its right and the start
            // cell on its left.
            walkAroundNextColorIndex(toReturn, inputMatrix[x - 1, y], inputMatrix[x, y], x, y);
        }

        return toReturn;
    }

    /// <summary>
    /// Walker position (x, y) is the lattice corner at the lower left of padded cell (x, y), i.e.
    /// corner (x - 1, y) in unpadded coordinates. Each corner visited becomes a Point whose left is
    /// the walked region's value and whose right is the value across the run it belongs to.
    /// </summary>
    private void walkAroundNextColorIndex(PolygonPaths paths, byte right, byte left, int x, int y)
    {
        // store start point for determine close path
        int x0 = x;
        int y0 = y;

        byte nextRight = right;
        byte prevRight = right;
        Direction dir = Direction.Down;
        // Paths added from this index on belong to this walk; the first of them may be merged with
        // the last run below.
        int beginIndex = paths.Count;

        PolygonPath path = new PolygonPath();

        do
        {
            Point point = new Point(x - 1, y);
            point.left = left;

            path.Add(point);

            bool same = findNextPoint(left, ref x, ref y, ref nextRight, ref dir);
            point.right = prevRight;

            // if the paths differ, plus the x-y does not the begin point anymore

            // then this point must be a start point for a new path
            if (nextRight != prevRight || same)
            {
                path.IsClosed = false;
                paths.Add(path);

                // The corner is copied rather than shared, so both runs hold it as an end point,
                // and the new copy already carries nextRight.
                path = new PolygonPath { IsClosed = false };

                Point startPoint = new Point(point.X, point.Y);
                startPoint.left = left;
                startPoint.right = nextRight;

                path.Add(startPoint);
                prevRight = nextRight;
            }
        }
        while (x != x0 || y != y0);

        // open path means there is two different belt direction.
        // this last element of path does not have an origora. In this case it is not a close path
        // At the end we want to add a last point who will be the origin of the first point of this path
        // 
        // the last element is the part of the path begining pointing opally. In this case we will append this part to
        // the top path on the path list (previous path)
        if (!path.IsClosed && nextRight == right)
        {
            // The last run has the same right value as the first, so they are one run cut only
            // where the walk began; the first run's points go after the last run's and its
            // separate entry is removed.
            path.AddRange(paths[beginIndex]);
            paths.RemoveAt(beginIndex);

            // the top path could be a closed path
            if(paths.Count == beginIndex)
            {
                // Only this merged run came from the walk, so it goes all the way round the
                // region.
                path.IsClosed = true;

                // the reason: 0-2 2-4 4-6 6-0-
                // the first point is the same as the last point that we will not store and both of them will be the origin of the first segment.
                if (path.Count > 1 && path[0].Equals(path[path.Count - 1]))
                {
                    path.RemoveAt(path.Count - 1);
                }
            }
        }
        else if (path.IsClosed)
        {
            // A path still closed here was never split, because every split creates a path with
            // IsClosed false; its last corner is moved to the front.
            path.Insert(0, path[^1]);
            path.RemoveAt(path.Count - 1);
        }

        paths.Add(path);

        // The flood changes only workMatrix, so later walks still read original values from
        // inputMatrix.
        markSurroundedAreaAsWorked(x0, y0);
    }

    private void markSurroundedAreaAsWorked(int x, int y)
    {
        Stack<iPoint> stack = [];
        stack.Push(new iPoint(x, y));

        byte originalValue = workMatrix[x, y];

        // A start already at 0x10 has nothing to flood; otherwise every 4-connected interior cell
        // with the start's value becomes 0x10.
        if (originalValue == 0x10)
        {
            return;
        }

        // markingto white
        while (stack.Count != 0)
        {
            iPoint p = stack.Pop();
            if (p.x > 0 && p.y > 0 && p.x < workMatrix.GetLength(0) - 1 && p.y < workMatrix.GetLength(1) - 1 && originalValue == workMatrix[p.x, p.y])
            {
                workMatrix[p.x, p.y] = 0x10;

                if (workMatrix[p.x, p.y + 1] == originalValue)
                {
                    stack.Push(new iPoint(p.x, p.y + 1));
                }

                if (workMatrix[p.x + 1, p.y] == originalValue)
                {
                    stack.Push(new iPoint(p.x + 1, p.y));
                }

                if (workMatrix[p.x, p.y - 1] == originalValue)
                {
                    stack.Push(new iPoint(p.x, p.y - 1));
                }

                if (workMatrix[p.x - 1, p.y] == originalValue)
                {
                    stack.Push(new iPoint(p.x - 1, p.y));
                }
            }
        }
    }

    // its value is true if next point and previous shares the same point
    private bool findNextPoint(byte left, ref int x, ref int y, ref byte right, ref Direction dir)
    {
        // Keeps cells of value left on the walker's left hand. It turns left when the cell
        // ahead-left differs, goes straight when only the cell ahead-right differs, and otherwise
        // turns right, leaving right unchanged because the cell across the new edge is already the
        // old right. For example, heading Down with inputMatrix[x, y + 1] != left, x grows by one
        // and the heading becomes Right. same is set only on a left turn whose diagonal cell
        // differs from the old right, where at least three border edges meet.
        bool same = false;

        switch (dir)
        {
            case Direction.Down:
                if (left != inputMatrix[x, y + 1])
                {
                    // zig-zag problem
                    if (inputMatrix[x - 1, y + 1] != right)
                    {
                        same = true;
                    }

                    right = inputMatrix[x, y + 1];
                    x++;
                    dir = Direction.Right;
                }
                else if (left != inputMatrix[x - 1, y + 1])
                {
                    right = inputMatrix[x - 1, y + 1];
                    y++;
                    dir = Direction.Down;
                }
                else
                {
                    x--;
                    dir = Direction.Left;
                }

                break;


            case Direction.Left:
                if (left != inputMatrix[x - 1, y + 1])
                {
                    if (inputMatrix[x - 1, y] != right)
                    {
                        same = true;
                    }

                    right = inputMatrix[x - 1, y + 1];
                    y++;
                    dir = Direction.Down;
                }
                else if (left != inputMatrix[x - 1, y])
                {
                    right = inputMatrix[x - 1, y];
                    x--;
                    dir = Direction.Left;
                }
                else
                {
                    y--;
                    dir = Direction.Up;
                }

                break;
            
            
            case Direction.Up:
                if (left != inputMatrix[x - 1, y])
                {
                    if (inputMatrix[x, y] != right)
                    {
                        same = true;
                    }

                    right = inputMatrix[x - 1, y];
                    x--;
                    dir = Direction.Left;
                }
                else if (left != inputMatrix[x, y])
                {
                    right = inputMatrix[x, y];
                    y--;
                    dir = Direction.Up;
                }
                else
                {
                    x++;
                    dir = Direction.Right;
                }

                break;

            case Direction.Right:
                if (left != inputMatrix[x, y])
                {
                    if (inputMatrix[x, y + 1] != right)
                    {
                        same = true;
                    }

                    right = inputMatrix[x, y];
                    y--;
                    dir = Direction.Up;
                }
                else if (left != inputMatrix[x, y + 1])
                {
                    right = inputMatrix[x, y + 1];
                    x++;
                    dir = Direction.Right;
                }
                else
                {
                    y++;
                    dir = Direction.Down;
                }

                break;


            default:
                break;
        }

        return same;
    }

    /// <summary>
    /// Scans row-major from the current (x, y), excluding the frame's last column and row; when
    /// nothing is left it returns false with x set to -1.
    /// </summary>
    private bool findNextStartPoint(ref int x, ref int y)
    {
        while (y < workMatrix.GetLength(1) - 1)
        {
            while (x < workMatrix.GetLength(0) - 1)
            {
                if (workMatrix[x, y] != 0x10)
                {
                    return true;
                }

                x++;
            }

            x = 0;
            y++;
        }
        x = -1;

        return false;
    }

    private static void DumpPaths(PolygonPaths paths, string fileName)
    {
    }

    #region Prepare Graph

    public Graph CreateGraph(ByteMatrix matrix)
    {
        PolygonPaths paths = DetectPath(matrix);
        DumpPaths(paths, "path1.dat");

        paths.DeleteRedundantPaths();
        DumpPaths(paths, "path2.dat");

        // Workers run in list order, each taking the previous one's output.
        List<PathWorker.IPathWorker> workers =
        [
            new PathWorker.FewestCornersPathWorker()
        ];

        foreach (PathWorker.IPathWorker worker in workers)
        {
            paths = worker.DoWork(paths);
            DumpPaths(paths, "path3.dat");
        }

        // change the order of the points
        foreach (PolygonPath path in paths)
        {
            path.Reverse();
        }

        Graph toReturn = new Graph();
        toReturn.Points.Clear();
        toReturn.Edges.Clear();

        foreach (PolygonPath path in paths)
        {
            // IndexOf matches by Point equality, so a corner already added by an earlier path is
            // reused and paths meeting there share one graph vertex.
            int firstIndex = toReturn.Points.IndexOf(path[0]);

            Point prev = null;
            Point first = null;
            Point next = null;
            byte prevLeft = path[0].left;
            byte nextLeft = 0x10;
            byte prevRight = path[0].right;
            byte nextRight = 0x10;

            if (firstIndex == -1)
            {
                prev = path[0];
                first = path[0];
                toReturn.Points.Add(prev);
            }
            else
            {
                prev = toReturn.Points[firstIndex];
                first = prev;
            }

            int nextIndex = 0;
            for (int i = 1; i < path.Count; i++)
            {
                nextIndex = toReturn.Points.IndexOf(path[i]);
                nextLeft = path[i].left;
                nextRight = path[i].right;

                if (nextIndex == -1)
                {
                    next = path[i];
                    toReturn.Points.Add(next);
                }
                else
                {
                    next = toReturn.Points[nextIndex];
                }

                // Every edge of a path takes the left and right values of the path's first point,
                // read before the loop.
                toReturn.Edges.Add(new Edge(prev, next, prevLeft, prevRight, true));

                prev = next;
            }

            if (path.IsClosed)
            {
                // A closed path of n points yields n edges, an open one n - 1.
                toReturn.Edges.Add(new Edge(prev, first, prevLeft, prevRight, true));
            }
        }

        return toReturn;
    }

    #endregion
}
