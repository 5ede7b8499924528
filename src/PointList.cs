/*
 * A list of Points that widens a bounding box as points are added through its own Add and
 * AddRange. It can order the points that lie on a chain of graph edges into one path, and can
 * parse a coordinate triple, reusing an existing point with the same X and Y. Add, AddRange,
 * Insert and Remove hide the List methods rather than override them, so bounds are tracked only
 * when called through a PointList reference. Insert and Remove leave Bounds as they are.
 */
using System.Collections;
using System.Globalization;

namespace Img4Dat;

public class PointList : List<Point>
{
    private Bounds bounds = new Bounds();

    public Bounds Bounds
    {
        get
        {
            return bounds;
        }
    }

    public new void Add(Point point)
    {
        // Left and Bottom start at float.MaxValue, so the first point lowers them; Right and Top
        // start at 0 and are raised only by larger values.
        if (bounds.Left > point.X)
            bounds.Left = point.X;
        if (bounds.Right < point.X)
            bounds.Right = point.X;
        if (bounds.Top < point.Y)
            bounds.Top = point.Y;
        if (bounds.Bottom > point.Y)
            bounds.Bottom = point.Y;
        base.Add(point);
    }

    public new void AddRange(IEnumerable<Point> points)
    {
        // A PointList is sent to the overload that merges its ready-made Bounds, rather than
        // visiting each point.
        if (points is PointList list)
            AddRange(list);
        else
            foreach (Point point in points)
                Add(point);
    }

    public void AddRange(PointList points)
    {
        // Merges the two boxes side by side, using the other list's tracked bounds rather than its
        // points.
        if (bounds.Left > points.Bounds.Left)
            bounds.Left = points.Bounds.Left;
        if (bounds.Right < points.Bounds.Right)
            bounds.Right = points.Bounds.Right;
        if (bounds.Top < points.Bounds.Top)
            bounds.Top = points.Bounds.Top;
        if (bounds.Bottom > points.Bounds.Bottom)
            bounds.Bottom = points.Bounds.Bottom;
        base.AddRange(points);
    }

    public new void Insert(int idx, Point point)
    {
        base.Insert(idx, point);
    }

    public new void Remove(Point point)
    {
        base.Remove(point);
    }

    public List<Point> Order()
    {
        var points = new List<Point>();
        // Indexing [0] throws on an empty list; the chain is grown in both directions from the
        // first element.
        Point startPoint = this[0];
        Point? next1 = null;
        Point? next2 = null;
        points.Add(startPoint);

        // With more than two edges, only neighbours that belong to this list are taken. Finding a
        // third such neighbour returns just the start point. With two or fewer edges, the first
        // two neighbours are taken as they are, and goLeft/goRight then check membership.
        if (startPoint.Edges.Count > 2)
        {
            foreach (Edge edge in startPoint.Edges)
            {
                Point? next = edge.findOtherPoint(startPoint);
                if (this.Contains(next))
                {
                    if (next1 == null)
                        next1 = next;
                    else if (next2 == null)
                        next2 = next;
                    else
                        return points;
                }
            }
        }
        else
        {
            next1 = startPoint.Edges.Count > 0 ? startPoint.Edges[0].findOtherPoint(startPoint) : null;
            next2 = startPoint.Edges.Count > 1 ? startPoint.Edges[1].findOtherPoint(startPoint) : null;
        }

        goLeft(startPoint, next1, points);
        goRight(startPoint, next2, points);

        return points;
    }

    private void goRight(Point? actual, Point? next, List<Point> points)
    {
        if (next == null)
            return;
        if (this.Contains(next))
        {
            // A point already collected stops the walk, which ends a closed loop instead of
            // circling it forever.
            if (points.Contains(next))
                return;
            points.Add(next);

            // Follows the first edge to a listed point other than the one it came from. The
            // recursion goes one level deeper per chain point and ends at a dead end or a point
            // outside the list.
            foreach (Edge edge in next.Edges)
            {
                Point? p = edge.findOtherPoint(next);
                if (p != actual && this.Contains(p))
                {
                    goRight(next, p, points);
                    return;
                }
            }
        }
    }

    private void goLeft(Point? actual, Point? next, List<Point> points)
    {
        if (next == null)
            return;
        if (this.Contains(next))
        {
            if (points.Contains(next))
                return;
            // Prepending makes the result read from the left end, through the start, to the right
            // end: for chain A-B-C started at B, A goes in front and C is appended, giving [A, B,
            // C].
            points.Insert(0, next);

            foreach (Edge edge in next.Edges)
            {
                Point? p = edge.findOtherPoint(next);
                if (p != actual && this.Contains(p))
                {
                    goLeft(next, p, points);
                    return;
                }
            }
        }
    }

    /**
     * Suchen des übergebenen Punktes in der Liste,
     * neuen Punkt einfügen wenn nicht vorhanden,
     * Index zurückgeben
     * */
    public Point ParsePointAndGetIndex(string _x, string _y, string _z)
    {
        // Invariant culture makes "1.5" parse the same under any locale; malformed text throws
        // FormatException.
        float x = float.Parse(_x, CultureInfo.InvariantCulture);
        float y = float.Parse(_y, CultureInfo.InvariantCulture);
        float z = float.Parse(_z, CultureInfo.InvariantCulture);

        var neu = new Point(x, y, true) { Z = z };

        // IndexOf matches on X and Y only, so a point with the same X and Y but a different Z
        // returns the stored instance, and the parsed Z is dropped.
        int iIndex = this.IndexOf(neu);

        if (iIndex == -1) // nicht gefunden
            Add(neu);
        else
            neu = this[iIndex];

        return neu;
    }
}

/// <summary>
/// Left and Bottom start at float.MaxValue so the first added point replaces them; Right and Top
/// start at 0.
/// </summary>
public class Bounds
{
    public Bounds()
    {
        Left = float.MaxValue;
        Bottom = float.MaxValue;
    }
    public float Left { get; set; }
    public float Right { get; set; }
    public float Top { get; set; }
    public float Bottom { get; set; }
}
