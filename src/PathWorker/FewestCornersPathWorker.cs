/*
 * Reduces each polygon path to as few corners as possible while every dropped corner stays within
 * MaxError of the segment replacing it. findFewestCorners searches over point indices like a
 * shortest path: candidates are points where direction turns or reverses, a segment is allowed
 * when all candidates strictly inside fit, and ties in segment count go to the smaller sum of
 * squared distances. Open paths are searched once. Closed paths are unrolled from a few evenly
 * spread corners, the best result is kept, and one with fewer than three corners becomes a
 * triangle.
 */
using System.Collections.Generic;
using System.Linq;

namespace Img4Dat.PathWorker;

public class FewestCornersPathWorker : IPathWorker
{
    /// <summary>
    /// MaxError is the largest allowed perpendicular distance of a dropped corner; MaxSpan caps how
    /// many candidates one segment may skip; StartCandidates caps the rotations tried for a closed
    /// path.
    /// </summary>
    public double MaxError { get; set; } = 1.0;
    public int MaxSpan { get; set; } = 300;
    public int StartCandidates { get; set; } = 4;

    public PolygonPaths DoWork(PolygonPaths paths)
    {
        PolygonPaths toReturn = [];

        for (int i = 0; i < paths.Count; i++)
        {
            PolygonPath path = paths[i];

            // Paths with fewer than three points pass through as the same object.
            if (path.Count < 3)
            {
                toReturn.Add(path);
                continue;
            }

            if (path.IsClosed )
            {
                toReturn.Add(simplifyClosed(path));
            }
            else
            {
                toReturn.Add(simplifyOpen(path));
            }
        }

        return toReturn;
    }

    private PolygonPath simplifyOpen(PolygonPath path)
    {
        Result result = findFewestCorners(path);

        PolygonPath toReturn = new() { IsClosed = false };
        foreach (int index in result.Indices)
        {
            toReturn.Add(path[index]);
        }

        return toReturn;
    }

    private PolygonPath simplifyClosed(PolygonPath path)
    {
        int n = path.Count;

        Result best = null;
        int bestStart = 0;

        foreach (int start in startCandidates(path))
        {
            // The unrolled list repeats the start point at its end, so n points give n + 1 entries
            // and the search runs all the way round.
            List<Point> unwrapped = new(n + 1);
            for (int i = 0; i <= n; i++)
            {
                unwrapped.Add(path[(start + i) % n]);
            }

            Result r = findFewestCorners(unwrapped);

            // better result -> replace
            if (best == null || r.IsBetterThan(best))
            {
                best = r;
                bestStart = start;
            }
        }

        // map indices of best to original path and delete last element
        List<int> corners = [];
        // The last index is the repeated start point and is dropped; the rest rotate back, e.g. n
        // = 10 and bestStart = 7 map index 5 to 2.
        for (int i = 0; i < best.Indices.Count - 1; i++)
        {
            corners.Add((bestStart + best.Indices[i]) % n);
        }

        // too short path,we are adding three corner points
        if (corners.Count < 3)
        {
            corners = threeCorners(path, bestStart);
        }

        PolygonPath toReturn = new() { IsClosed = true };
        foreach (int index in corners)
        {
            toReturn.Add(path[index]);
        }

        return toReturn;
    }

    /*
     * Corner candidates for closed path, we pick only four
     */
    private List<int> startCandidates(PolygonPath path)
    {
        int n = path.Count;

        List<int> allCorners = [];

        for (int i = 0; i < n ; i++)
        {
            if (isCorner(path[(i - 1 + n) % n], path[i], path[(i + 1) % n]))
            {
                allCorners.Add(i);
            }
        }

        if (allCorners.Count == 0)
        {
            return [0];
        }

        List<int> toReturn = [];
        int K = System.Math.Min(StartCandidates, allCorners.Count);
        for (int k = 0; k < K; k++)
        {
            // Picks are spread evenly, e.g. 10 corners with K = 4 choose allCorners[0], [2], [5],
            // [7].
            toReturn.Add(allCorners[k * allCorners.Count / K]);
        }

        return toReturn;
    }

    /// <summary>
    /// b is the point farthest from start, the first on ties; c is the point other than both with
    /// the largest absolute cross product, i.e. farthest from line start-b; the three are returned
    /// in path order counted from start.
    /// </summary>
    private List<int> threeCorners(PolygonPath path, int start)
    {
        int n = path.Count;

        int b = start;
        for (int i = 0; i < n; i++)
        {
            if (distance(path[start], path[i]) > distance(path[start], path[b]))
            {
                b = i;
            }
        }

        int c = -1;
        double width = -1;
        for (int i = 0; i < n; i++)
        {
            if (i != start && i != b)
            {
                double w = System.Math.Abs(cross(path[start], path[b], path[i]));
                if (w > width)
                {
                    width = w;
                    c = i;
                }
            }
        }

        return new List<int> { start, b, c }.OrderBy(i => (i - start + n) % n).ToList();
    }

    private Result findFewestCorners(IList<Point> points)
    {
        int n = points.Count;

        // Index 0 starts at zero segments and zero error; prevCornerOfBest records where the best
        // segment ending at each index began.
        int[] bestCornerCount = new int[n];
        double[] bestError = new double[n];
        int[] prevCornerOfBest = new int[n];

        for (int i = 1; i < n; i++)
        {
            bestCornerCount[i] = int.MaxValue;
            prevCornerOfBest[i] = -1;
        }

        // corner candidates
        List<int> corners = [];
        for (int i = 1; i < n - 1; i++)
        {
            if (isCorner(points[i - 1], points[i], points[i + 1]))
            {
                corners.Add(i);
            }
        }

        // we are calculating paths beginning from the start point
        int firstCorner = 0;
        for (int start = 0; start < n - 1; start++)
        {
            // we are looking a corner index that is big as start ...
            while (firstCorner < corners.Count && corners[firstCorner] <= start)
            {
                firstCorner++;
            }

            // ... or cannon be true anything that comes after.
            if (bestCornerCount[start] == int.MaxValue)
            {
                continue;
            }

            // these are the possible values for end point
            int end = firstCorner;
            // end moves to the first candidate at or after b, so end - firstCorner counts the
            // candidates strictly between start and b.
            for (int b = start + 1; b < n; b++)
            {
                while (end < corners.Count && corners[end] < b)
                {
                    end++;
                }

                // we wont consider segment beginning from start to end
                // they have too many common control points.
                if (end - firstCorner > MaxSpan)
                {
                    break;
                }

                if (!fits(points, corners, firstCorner, start, b, out double segError))
                {
                    // Extension from this start stops at the first b that does not fit; longer
                    // segments from the same start are not tried.
                    break;
                }

                int cornerCount = bestCornerCount[start] + 1;
                double total = bestError[start] + segError;
                // Fewer segments win; error only breaks ties.
                if (cornerCount < bestCornerCount[b] || (cornerCount == bestCornerCount[b] && total < bestError[b]))
                {
                    bestCornerCount[b] = cornerCount;
                    bestError[b] = total;
                    prevCornerOfBest[b] = start;
                }
            }
        }


        Result result = new() { Error = bestError[n - 1] };
        // A one-step segment skips no candidate and always fits, so every index is reached and
        // this walk ends at 0. Example with MaxError 1: points (0,0), (1,0), (2,0), (2,1) have one
        // candidate, index 2, at distance 2 / sqrt 5, about 0.89, from the line (0,0)-(2,1), so 0
        // to 3 fits and Indices becomes [0, 3].
        for (int i = n - 1; i > 0; i = prevCornerOfBest[i])
        {
            result.Indices.Add(i);
        }

        result.Indices.Add(0);
        result.Indices.Reverse();

        return result;
    }

    // Does the segment (from a to b) fits to the points
    private bool fits(IList<Point> points, List<int> corners, int firstCorner, int a, int b, out double segError)
    {
        segError = 0;

        Point A = points[a];
        Point B = points[b];

        double length = distance(A, B);

        // Only candidates are measured: between two candidates the path runs straight, so its
        // farthest point from line AB is one of them.
        for (int c = firstCorner; c < corners.Count && corners[c] < b; c++)
        {
            Point P = points[corners[c]];

            // distance to center point (between A and B)
            double d = length > 0
                ? System.Math.Abs(cross(A, B, P)) / length
                : distance(A, P);

            // The absolute cross product divided by length is the perpendicular distance from P to
            // the line through A and B; identical A and B fall back to the distance from A.
            if (d > MaxError)
            {
                return false;
            }

            segError += d * d;
        }

        return true;
    }

    // In the specified direction does the prev - act - next direction changex
    private bool isCorner(Point prev, Point act, Point next)
    {
        // A corner either turns (non-zero cross product) or reverses (negative dot product of the
        // two steps); a point on a straight run is not one.
        return cross(prev, act, next) != 0
            || ((act.X - prev.X) * (next.X - act.X) + (act.Y - prev.Y) * (next.Y - act.Y)) < 0;
    }

    // https://en.wikipedia.org/wiki/Cross_product#Computing_the_cross_product
    private double cross(Point A, Point B, Point C)
    {
        // Twice the signed area of triangle ABC, zero when the three are collinear; products are
        // taken in double.
        return (double)(B.X - A.X) * (C.Y - A.Y) - (double)(B.Y - A.Y) * (C.X - A.X);
    }

    private double distance(Point A, Point B)
    {
        double dx = (double)(A.X - B.X);
        double dy = (double)(A.Y - B.Y);

        return System.Math.Sqrt(dx * dx + dy * dy);
    }

    private class Result
    {
        public List<int> Indices = [];
        public double Error;

        /// <summary>
        /// Fewer indices win; equal counts compare Error.
        /// </summary>
        public bool IsBetterThan(Result other)
        {
            return Indices.Count != other.Indices.Count ? Indices.Count < other.Indices.Count : Error < other.Error;
        }
    }
}
