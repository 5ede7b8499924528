namespace Img4Dat;

public class PolygonPaths : List<PolygonPath>
{
    /// <summary>
    /// Removes redundant paths that share the same normalized geometry.
    /// Prefers the open variant over the closed one when both exist.
    /// Works on segments rather than whole-path keys so cyclic rotations
    /// and duplicated closing vertices are still recognised as duplicates.
    /// </summary>
    public void DeleteRedundantPaths()
    {
        var seen = new Dictionary<string, int>();
        var toRemove = new HashSet<int>();

        for (int i = 0; i < this.Count; i++)
        {
            string key = SegmentKey(this[i]);
            if (!seen.TryGetValue(key, out var keptIndex))
            {
                seen[key] = i;
                continue;
            }

            if (this[keptIndex].IsClosed && !this[i].IsClosed)
            {
                // existing one is the closed variant - replace it by the open one
                toRemove.Add(keptIndex);
                seen[key] = i;
            }
            else
            {
                // new one is either closed or also open - drop it
                toRemove.Add(i);
            }
        }

        // Remove from the back so indices do not shift
        for (int i = this.Count - 1; i >= 0; i--)
        {
            if (toRemove.Contains(i))
                this.RemoveAt(i);
        }
    }

    private static string SegmentKey(PolygonPath path)
    {
        // A closed path has Count segments, including the wrap to the first point; an open path
        // has Count − 1.
        int n = path.IsClosed ? path.Count : path.Count - 1;
        var segments = new List<(float, float, float, float)>(n);
        for (int i = 0; i < n; i++)
        {
            var a = path[i];
            var b = path[(i + 1) % path.Count];
            if (a.X == b.X && a.Y == b.Y)
                continue; // degenerate segment, ignore
            // Each segment is stored lower-X (then lower-Y) end first, so direction does not
            // matter, and sorting removes the dependence on the start vertex. E.g. closed A,B,C
            // and open A,B,C,A give the same key.
            segments.Add(a.X < b.X || (a.X == b.X && a.Y < b.Y)
                ? (a.X, a.Y, b.X, b.Y)
                : (b.X, b.Y, a.X, a.Y));
        }
        segments.Sort();
        return string.Join(";",
            segments.Select(s => $"{s.Item1},{s.Item2},{s.Item3},{s.Item4}"));
    }

    /// <summary>
    /// Overwrites the file. Each segment is written twice as a type 2 line, once with the left
    /// colour and once with the right.
    /// </summary>
    public void ToFile(string name)
    {
        using (StreamWriter sw = new StreamWriter(name))
        {
            int count = 0;
            foreach (var poly in this)
            {
                // Open paths skip the wrap segment back to the first point.
                int max = poly.Count - 1;
                if (poly.IsClosed)
                    max = poly.Count;
                for (int i = 0; i < max; i++)
                {
                    // {5} is the path number used as Z for both ends: path 0 writes 0 and 0.5,
                    // path 1 writes 1 and 1.5.
                    sw.WriteLine(LDrawFormat.Line("2 {0} {1} {2} {5} {3} {4} {5}",
                        poly[i].left,
                        poly[i].X,
                        poly[i].Y,
                        poly[(i + 1) % poly.Count].X,
                        poly[(i + 1) % poly.Count].Y,
                        count));
                    sw.WriteLine(LDrawFormat.Line("2 {0} {1} {2} {5} {3} {4} {5}",
                        poly[i].right,
                        poly[i].X,
                        poly[i].Y,
                        poly[(i + 1) % poly.Count].X,
                        poly[(i + 1) % poly.Count].Y,
                        count + 0.5));
                }
                count++;
            }
            sw.WriteLine();
        }
    }
}

public class PolygonPath : List<Point>
{
    /// <summary>
    /// New paths count as closed until set otherwise.
    /// </summary>
    private bool isClosed = true;

    public bool IsClosed
    {
        get { return isClosed; }
        set { isClosed = value; }
    }
}
