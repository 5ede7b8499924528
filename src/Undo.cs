using Point = Img4Dat.Point;

#pragma warning disable IDE0090 // Use 'new(...)'
namespace Img4Dat
{
    /// <summary>
    /// AllPoints must be assigned before AllEdges, because edges are rebuilt by looking up their
    /// endpoints in the copied points.
    /// </summary>
    class Undo
    {
        /// <summary>
        /// Maps each point of the graph, by reference, onto its copy, so a selection made of the
        /// graph's points can be carried over to the restored lists.
        /// </summary>
        private readonly Dictionary<Point, Point> copies = new Dictionary<Point, Point>(ReferenceEqualityComparer.Instance);

        public Undo(string description, PointList points, EdgeList edges)
        {
            Description = description;
            AllPoints = points;
            AllEdges = edges;
            for (int i = 0; i < points.Count; i++)
            {
                copies[points[i]] = allPoints[i];
            }
        }

        public string Description { get; }

        /// <summary>
        /// The copy of a point of the graph at the time of the step, or null where it has none.
        /// </summary>
        public Point? FindCopy(Point point) => copies.TryGetValue(point, out Point copy) ? copy : null;

        EdgeList allEdges;
        public EdgeList AllEdges
        {
            get => allEdges;
            set
            {
                allEdges = new EdgeList();
                foreach (Edge edge in value)
                {
                    // IndexOf matches by coordinates through Equals, so duplicate positions
                    // resolve to the first copy.
                    Point p1 = allPoints[AllPoints.IndexOf(edge.P1)];
                    Point p2 = allPoints[AllPoints.IndexOf(edge.P2)];
                    allEdges.Add(new Edge(p1, p2, edge.Left, edge.Right, true));
                }
            }
        }
        PointList allPoints;
        public PointList AllPoints
        {
            get => allPoints;
            set
            {
                allPoints = new PointList();
                foreach (Point point in value)
                {
                    // Copies keep only position and left/right; edges, Z and Visited are not
                    // carried over.
                    allPoints.Add(new Point(point.X, point.Y)
                    {
                        left = point.left,
                        right = point.right
                    });
                }
            }
        }
    }
}
#pragma warning restore IDE0090 // Use 'new(...)'
