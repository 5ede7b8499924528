/*
 * Serves both as a mutable 2D vector backed by a Vector2 and as a graph vertex. As a vertex it
 * carries an edge list, a Visited flag, a Z value, saved original coordinates ox/oy and left/right
 * colour bytes. Equality looks only at X and Y, so list searches such as IndexOf and Contains
 * match by coordinates. IsInside first rejects points outside the graph's bounding box, then sums
 * signed crossings between each graph edge and a segment to graph.CalcMin(). The arithmetic
 * operators return new points, but Normalize changes the point it is given.
 */
using System.Numerics;

namespace Img4Dat;

public class Point : IEquatable<Point>
{
    private Vector2 v;

    public Point(float x, float y)
    {
        X = x;
        Y = y;
    }

    public Point(double x, double y) : this((float)x, (float)y)
    {
    }

    /// <summary>
    /// Besides setting X and Y, this overload copies them into ox/oy; the bool's value itself is
    /// never read.
    /// </summary>
    public Point(float x, float y, bool o)
    {
        X = x;
        Y = y;
        ox = x;
        oy = y;
    }

    public float X
    {
        get => v.X;
        set => v.X = value;
    }

    public float Y
    {
        get => v.Y;
        set => v.Y = value;
    }

    public bool Visited { get; set; }
    public float ox;
    public float oy;
    public float Z;

    public byte right = 16; //default for right side is color 16 (same as original MistClicker)
    public byte left = 16;  //default for left side is color 16 (same as original MistClicker)

    private List<Edge> edges = new List<Edge>();

    /// <summary>
    /// Counts entries in the edge list, so the same edge added twice counts twice.
    /// </summary>
    public int Degree => edges.Count;

    public List<Edge> Edges
    {
        get => edges;
        set => edges = value;
    }

    public bool IsConnectedTo(Point other)
    {
        foreach (var edge in this.edges)
        {
            // Point does not overload ==, so this is a reference comparison that matches only the
            // very same instance, not an equal point.
            if (edge.findOtherPoint(this) == other)
                return true;
        }
        return false;
    }

    public override string ToString()
    {
        return LDrawFormat.Line("{0} {1} 0 ", X, Y);
    }

    /// <summary>
    /// Exact float comparison of X and Y only; Z, edges and colours are ignored. The default
    /// comparer used by List&lt;Point&gt;.IndexOf and Contains calls this method.
    /// </summary>
    public bool Equals(Point? other)
    {
        if (other is null) return false;
        if (X.Equals(other.X))
        {
            return Y.Equals(other.Y);
        }

        return false;
    }

    public bool IsInside(Graph graph)
    {
        // Top holds the largest Y and Bottom the smallest (see PointList.Add), so the Y tests are
        // reversed compared with screen coordinates.
        if (X < graph.Bounds.Left)
            return false;
        if (X > graph.Bounds.Right)
            return false;
        if (Y > graph.Bounds.Top)
            return false;
        if (Y < graph.Bounds.Bottom)
            return false;
        int nCentre = 0;
        // Each graph edge is tested with Cut against the segment from this point to
        // graph.CalcMin(). Results 1 and -1 are summed, 0 is ignored, and any other value counts
        // as inside at once.
        Edge b = new Edge(this, graph.CalcMin(), 16, 16, true);
        foreach (Edge e in graph.Edges)
        {
            int iRes = e.Cut(b);
            switch (iRes)
            {
                case 0: break;
                case 1: nCentre++; break;
                case -1: nCentre--; break;
                default: return true;
            }
        }
        // A non-zero sum of signed crossings means the point is inside; equal numbers of +1 and -1
        // crossings cancel to outside.
        if (nCentre != 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Returns the squared distance with no square root, e.g. (0,0) to (3,4) gives 25, while
    /// Distance gives 5.
    /// </summary>
    public float Dist(Point other)
    {
        var x = this.X - other.X;
        var y = this.Y - other.Y;
        return x * x + y * y;
    }

    public static Point operator +(Point a, Point b) =>
        new Point(a.X + b.X, a.Y + b.Y);

    public static Point operator -(Point a, Point b) =>
        new Point(a.X - b.X, a.Y - b.Y);

    public static Point operator *(float b, Point a) =>
        new Point(a.X * b, a.Y * b);

    public static Point operator *(Point a, float b) =>
        new Point(a.X * b, a.Y * b);

    public static Point operator /(Point a, float b) =>
        new Point(a.X / b, a.Y / b);

    public static Point operator *(Point a, double b) =>
        new Point(a.X * b, a.Y * b);

    public static Point operator /(Point a, double b) =>
        new Point(a.X / b, a.Y / b);

    public static Point operator -(Point a)
    {
        Vector2 negated = -a.v;
        return new Point(negated.X, negated.Y);
    }

    public static float Distance(Point a, Point b)
        => (a.v - b.v).Length();

    /// <summary>
    /// Gets a vector that is the 'normalized' representation of this Point.
    /// </summary>
    /// <returns>The provided vector scaled to unit length.</returns>
    public static Point Normalize(Point point)
    {
        // Writes the unit vector back into the argument and returns that same instance; a
        // zero-length point becomes NaN components, because Vector2.Normalize divides by zero
        // length.
        Vector2 normalized = point.v;
        normalized = Vector2.Normalize(normalized);
        point.v = normalized;
        return point;
    }

    public static float Length(Point point)
    {
        return point.v.Length();
    }
    public static float LengthSquared(Point point)
    {
        return point.v.LengthSquared();
    }
    public static float Dot(Point a, Point b)
    {
        return a.X * b.X + a.Y * b.Y;
    }

    public static float DistanceSquared(Point a, Point b)
        => (a - b).v.LengthSquared();
}
