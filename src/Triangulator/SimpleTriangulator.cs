/*
 * Builds a coloured, constrained Delaunay-style triangulation: template triangles are the starting
 * mesh, and the points and coloured edges of a graph are inserted into it. Triangulate runs fixed
 * phases over shared state (the triangles list, allEdges and allPoints): it snaps graph points
 * onto template vertices, splits graph edges at template vertices and at crossings with hard
 * template edges, then inserts each point. Each insertion splits one or two triangles, flips
 * triangles so graph edges crossing the new point's sides become mesh sides, and flips for the
 * Delaunay condition. Triangles are finally coloured from the Left/Right values of graph edges and
 * flood-filled across non-separating sides. Template must be set before Graph.
 */
using System.Diagnostics;
using System.Reflection;

using log4net;

namespace Img4Dat.Triangulator
{
    /// <summary>
    /// Triangles use a fixed convention throughout: Ei is the side opposite vertex Pi, and Ti is
    /// the neighbour across Ei (null on the outer boundary). Every split or flip below rewrites P,
    /// E and T together and then repoints the outer neighbours, to keep this convention.
    /// </summary>
    public class SimpleTriangulator : ITriangulator
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Works on a clone of the template and appends its triangles to the mesh; the list is not
        /// cleared, so a second assignment appends a second set.
        /// </summary>
        public Template Template {
            set {
                template = value.Clone();
                foreach (var triangle in template.Triangles)
                {
                    triangles.Add(triangle);
                }
            }
        }

        /// <summary>
        /// AllPoints must be set before AllEdges, because the edge setter looks endpoints up in the
        /// copied point list.
        /// </summary>
        public Graph Graph {
            set {
                AllPoints = value.Points;
                AllEdges = value.Edges;
            }
        }

        /// <summary>
        /// Each endpoint is located in allPoints with IndexOf (Point's own Equals), so the rebuilt
        /// edges share point objects with allPoints; an endpoint not in the list gives index -1 and
        /// the indexer throws. Every rebuilt edge is created with true as its last argument, like
        /// every other edge this class puts into allEdges.
        /// </summary>
        public EdgeList AllEdges {
            set {
                allEdges = new();
                foreach (var edge in value)
                {
                    var rp1 = allPoints[allPoints.IndexOf(edge.P1)];
                    var rp2 = allPoints[allPoints.IndexOf(edge.P2)];
                    allEdges.Add(new(rp1, rp2, edge.Left, edge.Right, true));
                }
            }
        }

        /// <summary>
        /// Copies each point, including its left and right colours, so later snapping and cutting
        /// never alter the caller's points.
        /// </summary>
        public List<Point> AllPoints {
            set {
                allPoints = new();
                foreach (var point in value)
                {
                    allPoints.Add(new(point.X, point.Y) { left = point.left, right = point.right });
                }
            }
        }

        /// <summary>
        /// Returns the live triangles list, so its triangles carry the final colours and neighbour
        /// links. The points must lie inside the template mesh, because point location walks from
        /// the first template triangle.
        /// </summary>
        public List<Triangle> Triangulate(int width, int height) {
            step = 0;
            log.InfoFormat($"Start triangulation ({width}, {height})");

            // Order matters: snapping removes graph points that already exist as template
            // vertices, splitting then makes those vertices edge endpoints, and cutting adds
            // crossing points to allPoints before addPoints inserts them all.
            snapGraphPointsToTemplateVertices();
            splitGraphEdgesAtTemplateVertices();
            addTemplatePointsWhereTemplateAndEdgesCut();
            log.Info($"Add points ({allPoints.Count})");
            addPoints(width, height);
            log.Info($"Triangulation done");

            // tryToRecolorTriangles runs first; colorAllTriangles then overwrites every triangle
            // its flood fill reaches and keeps these colours only for the rest.
            tryToRecolorTriangles();
            colorAllTriangles();

            return triangles;
        }

        /// <summary>
        /// Tolerance, in coordinate units, for matching points and for testing whether a point lies
        /// on an edge.
        /// </summary>
        private const float SnapDistance = 0.001F;

        /// <summary>
        /// Both axes must differ by strictly less than SnapDistance: (1, 2) and (1.0005, 2) match,
        /// while (1, 2) and (1.002, 2) do not.
        /// </summary>
        private static bool SameLocation(Point a, Point b) =>
            Math.Abs(a.X - b.X) < SnapDistance && Math.Abs(a.Y - b.Y) < SnapDistance;

        /// <summary>
        /// Each graph point within SnapDistance of a template vertex is replaced by that vertex in
        /// every edge and dropped from allPoints. The point is therefore never inserted a second
        /// time, and the edges end on a vertex the mesh already has. The first matching template
        /// vertex wins.
        /// </summary>
        private void snapGraphPointsToTemplateVertices() {
            // The map is keyed by object identity, so edge endpoints are replaced exactly when
            // they are the same point objects found in allPoints, whatever equality Point defines.
            var replacement = new Dictionary<Point, Point>(ReferenceEqualityComparer.Instance);
            foreach (var p in allPoints)
            {
                var v = template.Points.FirstOrDefault(v => SameLocation(v, p));
                if (v != null)
                {
                    replacement.Add(p, v);
                }
            }
            if (replacement.Count == 0)
            {
                return;
            }
            foreach (var e in allEdges)
            {
                if (replacement.TryGetValue(e.P1, out var np))
                {
                    e.P1 = np;
                }
                if (replacement.TryGetValue(e.P2, out np))
                {
                    e.P2 = np;
                }
            }
            // Runs after the endpoint rewrite, so no remaining edge refers to a removed point.
            allPoints.RemoveAll(p => replacement.ContainsKey(p));
            log.InfoFormat("{0} graph points lie on template vertices", replacement.Count);
        }

        /// <summary>
        /// Repeats passes until none splits anything, because a half produced in one pass may still
        /// contain another template vertex. For an edge (0,0)-(10,0) with vertices at (3,0) and
        /// (7,0), the first pass splits at (3,0); the half (3,0)-(10,0) is split at (7,0) in the
        /// second pass, and the third pass changes nothing and ends the loop.
        /// </summary>
        private void splitGraphEdgesAtTemplateVertices() {
            bool changed = true;
            while (changed)
            {
                changed = false;
                // Iterates over a snapshot because the loop removes and adds edges; new halves are
                // examined in the next pass. Both halves keep the parent's Left and Right colours.
                foreach (var e in allEdges.ToList())
                {
                    var v = template.Points.FirstOrDefault(v => v != e.P1 && v != e.P2 && liesInside(v, e));
                    if (v == null)
                    {
                        continue;
                    }
                    allEdges.Remove(e);
                    allEdges.Add(new(e.P1, v, e.Left, e.Right, true));
                    allEdges.Add(new(v, e.P2, e.Left, e.Right, true));
                    changed = true;
                }
            }
        }

        /// <summary>
        /// True only when p lies within SnapDistance of the line through e and projects strictly
        /// between its ends, at least SnapDistance from each. For e = (0,0)-(4,0) and p = (2,
        /// 0.0005): len = 4, distToLine = |4*0.0005 - 0*2| / 4 = 0.0005 and projection = 8 / 4 = 2,
        /// so the result is true. Edges shorter than SnapDistance never contain a point.
        /// </summary>
        private static bool liesInside(Point p, Edge e) {
            double dx = e.P2.X - e.P1.X;
            double dy = e.P2.Y - e.P1.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len < SnapDistance)
            {
                return false;
            }
            double px = p.X - e.P1.X;
            double py = p.Y - e.P1.Y;
            double distToLine = Math.Abs(dx * py - dy * px) / len;
            double projection = (dx * px + dy * py) / len;
            return distToLine < SnapDistance && projection > SnapDistance && projection < len - SnapDistance;
        }

        /// <summary>
        /// Gives each triangle that has a colour-separating graph edge as one of its sides the
        /// colour on that triangle's side of the edge, and stores that edge object as the matching
        /// Ei. When two sides qualify, the side checked later decides.
        /// </summary>
        private void colorTrianglesAtGraphEdges() {
            // Keys are exact endpoint coordinates stored in both directions, so a side is found
            // whichever way round the triangle lists it. Edges with Left == Right separate nothing
            // and are left out.
            var edgeFor = new Dictionary<(float, float, float, float), Edge>();
            foreach (var e in allEdges)
            {
                if (e.Left == e.Right)
                {
                    continue;
                }
                edgeFor[(e.P1.X, e.P1.Y, e.P2.X, e.P2.Y)] = e;
                edgeFor[(e.P2.X, e.P2.Y, e.P1.X, e.P1.Y)] = e;
            }
            foreach (Triangle t in triangles)
            {
                // Skips triangles with (near) zero area, where the side test below has no meaning.
                if (Math.Abs((t.P2.X - t.P1.X) * (t.P3.Y - t.P1.Y) - (t.P3.X - t.P1.X) * (t.P2.Y - t.P1.Y)) < 1E-9)
                {
                    continue;
                }
                for (int i = 0; i < 3; i++)
                {
                    // For i = 0, 1, 2 this picks side E1 (P2-P3), E2 (P3-P1) or E3 (P1-P2),
                    // together with the vertex opposite that side.
                    var v1 = i == 0 ? t.P2 : i == 1 ? t.P3 : t.P1;
                    var v2 = i == 0 ? t.P3 : i == 1 ? t.P1 : t.P2;
                    var opposite = i == 0 ? t.P1 : i == 1 ? t.P2 : t.P3;
                    if (!edgeFor.TryGetValue((v1.X, v1.Y, v2.X, v2.Y), out var e))
                    {
                        continue;
                    }
                    // This cross product is positive when the opposite vertex, and so the
                    // triangle, lies to the left of the edge's P1-to-P2 direction, which selects
                    // Left; zero or negative selects Right.
                    double side = (e.P2.X - e.P1.X) * (opposite.Y - e.P1.Y) - (e.P2.Y - e.P1.Y) * (opposite.X - e.P1.X);
                    t.Color = side > 0 ? e.Left : e.Right;
                    if (i == 0 && t.E1 != e)
                    {
                        t.E1 = e;
                    }
                    else if (i == 1 && t.E2 != e)
                    {
                        t.E2 = e;
                    }
                    else if (i == 2 && t.E3 != e)
                    {
                        t.E3 = e;
                    }
                }
            }
        }

        /// <summary>
        /// Colours are first reset to 16, triangles next to separating graph edges are seeded, and
        /// the seed colours are then flood-filled breadth-first across sides that do not lie on a
        /// separating graph edge. Triangles the fill never reaches get their colour from before
        /// this method back.
        /// </summary>
        private void colorAllTriangles() {
            var oldColors = new Dictionary<Triangle, int>(ReferenceEqualityComparer.Instance);
            foreach (var t in triangles)
            {
                oldColors[t] = t.Color;
                t.Color = 16; // invalid color code
            }
            // Color triangles at graph edges
            colorTrianglesAtGraphEdges();

            // The same both-direction coordinate keys as in colorTrianglesAtGraphEdges; a side in
            // this set stops the flood fill.
            var hardPairs = new HashSet<(float, float, float, float)>();
            foreach (var e in allEdges)
            {
                if (e.Left == e.Right)
                {
                    continue;
                }
                hardPairs.Add((e.P1.X, e.P1.Y, e.P2.X, e.P2.Y));
                hardPairs.Add((e.P2.X, e.P2.Y, e.P1.X, e.P1.Y));
            }
            // Only seeded triangles start the fill, and a neighbour is enqueued only while still
            // 16. Each triangle is therefore coloured and enqueued at most once, and the first
            // colour to arrive wins.
            var queue = new Queue<Triangle>(triangles.Where(t => t.Color != 16));
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                foreach (var n in new[] { t.T1, t.T2, t.T3 })
                {
                    if (n == null || n.Color != 16)
                    {
                        continue;
                    }
                    // The shared side is found by matching vertices with ==; a neighbour link that
                    // does not share exactly two vertices is skipped.
                    var common = new[] { t.P1, t.P2, t.P3 }.Where(p => p == n.P1 || p == n.P2 || p == n.P3).ToArray();
                    if (common.Length != 2)
                    {
                        continue;
                    }
                    if (hardPairs.Contains((common[0].X, common[0].Y, common[1].X, common[1].Y)))
                    {
                        continue;
                    }
                    n.Color = t.Color;
                    queue.Enqueue(n);
                }
            }
            // The fill could not reach these triangles, so they keep their earlier colours instead
            // of staying 16.
            foreach (var t in triangles)
            {
                if (t.Color == 16)
                {
                    t.Color = oldColors[t];
                }
            }
        }

        /// <summary>
        /// A triangle with no hard side copies the colour of a triangle that does have one,
        /// searching the three direct neighbours first and then their neighbours, and skipping the
        /// triangle itself. Triangles with a hard side are never changed here, so the colours
        /// copied do not depend on the order of the list.
        /// </summary>
        private void tryToRecolorTriangles() {
            log.Info($"Clean triangulation result");
            foreach (var t in triangles)
            {
                if (t.E1.Hard || t.E2.Hard || t.E3.Hard)
                {
                    continue;
                }
                log.DebugFormat($"Try to recolor weak triangle {t.Id}");
                if (t.T1 != null && (t.T1.E1.Hard || t.T1.E2.Hard || t.T1.E3.Hard)) { t.Color = t.T1.Color; continue; }
                if (t.T2 != null && (t.T2.E1.Hard || t.T2.E2.Hard || t.T2.E3.Hard)) { t.Color = t.T2.Color; continue; }
                if (t.T3 != null && (t.T3.E1.Hard || t.T3.E2.Hard || t.T3.E3.Hard)) { t.Color = t.T3.Color; continue; }
                // Second ring, searched in the order T1's neighbours, then T2's, then T3's; the
                // first hit decides.
                if (t.T1 != null && t.T1.T1 != null && t.T1.T1 != t && (t.T1.T1.E1.Hard || t.T1.T1.E2.Hard || t.T1.T1.E3.Hard)) { t.Color = t.T1.T1.Color; continue; }
                if (t.T1 != null && t.T1.T2 != null && t.T1.T2 != t && (t.T1.T2.E1.Hard || t.T1.T2.E2.Hard || t.T1.T2.E3.Hard)) { t.Color = t.T1.T2.Color; continue; }
                if (t.T1 != null && t.T1.T3 != null && t.T1.T3 != t && (t.T1.T3.E1.Hard || t.T1.T3.E2.Hard || t.T1.T3.E3.Hard)) { t.Color = t.T1.T3.Color; continue; }
                if (t.T2 != null && t.T2.T1 != null && t.T2.T1 != t && (t.T2.T1.E1.Hard || t.T2.T1.E2.Hard || t.T2.T1.E3.Hard)) { t.Color = t.T2.T1.Color; continue; }
                if (t.T2 != null && t.T2.T2 != null && t.T2.T2 != t && (t.T2.T2.E1.Hard || t.T2.T2.E2.Hard || t.T2.T2.E3.Hard)) { t.Color = t.T2.T2.Color; continue; }
                if (t.T2 != null && t.T2.T3 != null && t.T2.T3 != t && (t.T2.T3.E1.Hard || t.T2.T3.E2.Hard || t.T2.T3.E3.Hard)) { t.Color = t.T2.T3.Color; continue; }
                if (t.T3 != null && t.T3.T1 != null && t.T3.T1 != t && (t.T3.T1.E1.Hard || t.T3.T1.E2.Hard || t.T3.T1.E3.Hard)) { t.Color = t.T3.T1.Color; continue; }
                if (t.T3 != null && t.T3.T2 != null && t.T3.T2 != t && (t.T3.T2.E1.Hard || t.T3.T2.E2.Hard || t.T3.T2.E3.Hard)) { t.Color = t.T3.T2.Color; continue; }
                if (t.T3 != null && t.T3.T3 != null && t.T3.T3 != t && (t.T3.T3.E1.Hard || t.T3.T3.E2.Hard || t.T3.T3.E3.Hard)) { t.Color = t.T3.T3.Color; continue; }
                // No triangle with a hard side lies within two steps, so the triangle is marked
                // with the invalid colour.
                t.Color = 16; // invalid color code
            }
            log.Info($"Cleaning triangulation result done");
        }

        /// <summary>
        /// Inserts each point that lies inside the closed rectangle [0,width] x [0,height]; points
        /// outside are logged and skipped. cntComp counts point-in-triangle tests over the whole
        /// run.
        /// </summary>
        private void addPoints(int width, int height) {
            cntComp = 0;
            foreach (var p in allPoints)
            {
                if (p.X < 0 || p.X > width)
                {
                    log.WarnFormat("Point is out of image width: ![0 < {0} < {1}]", p.X, width);
                    continue;
                }
                if (p.Y < 0 || p.Y > height)
                {
                    log.WarnFormat("Point is out of image height: ![0 < {0} < {1}]", p.Y, height);
                    continue;
                }
                // Exact comparison: only points exactly on one of the four image corners are
                // skipped.
                if ((p.X == 0f && (p.Y == 0f || p.Y == height)) || (p.X == width && (p.Y == 0f || p.Y == height)))
                {
                    log.DebugFormat($"Point is corner point --> ignore");
                    continue;
                }
                addPoint(p);
            }
            log.Info("Comparisons: " + cntComp);
        }

        /// <summary>
        /// For every hard template edge, each graph edge that properly crosses it is split at the
        /// crossing point, and that point is queued for insertion with the crossed edge's colours.
        /// The hard template edge is then rebuilt in allEdges as a chain of sub-edges between
        /// consecutive points along it.
        /// </summary>
        private void addTemplatePointsWhereTemplateAndEdgesCut() {
            foreach (var e in template.Edges)
            {
                if (!e.Hard)
                {
                    continue; // ignore edges outside of the template surface
                }
                // The list holds the template edge's endpoints plus all crossing points, so
                // consecutive entries bound one sub-edge.
                var intersections = new List<Point> { e.P1 };
                // Snapshot, so halves produced while processing this template edge are not tested
                // against it again; later template edges do see them.
                foreach (var pe in allEdges.ToList())
                {
                    var cutResult = pe.Cut(e);
                    if (cutResult == 0)
                    {
                        continue;
                    }
                    // Cut returns ±1 for a proper crossing; only this case splits the graph edge,
                    // and both halves keep its colours. The codes 132, 142, 314 and 324 count as
                    // touching and are skipped; any other non-zero result is only logged.
                    if (Math.Abs(cutResult) == 1)
                    {
                        log.Info("Cut");
                        var xp = pe.CalcCutPoint(e);
                        allEdges.Remove(pe);
                        allEdges.Add(new(pe.P1, xp, pe.Left, pe.Right, true));
                        allEdges.Add(new(xp, pe.P2, pe.Left, pe.Right, true));
                        intersections.Add(xp);
                        allPoints.Add(xp);
                        xp.left = pe.Left;
                        xp.right = pe.Right;
                    }
                    else if (cutResult == 132 || cutResult == 142 || cutResult == 314 || cutResult == 324)
                    {
                        log.Info($"Touch");
                        continue;
                    }
                    else
                    {
                        log.Warn($"Match");
                    }
                }
                intersections.Add(e.P2);
                // With no crossings only the two endpoints are present and no sub-edges are added.
                if (intersections.Count > 2)
                {
                    // For points on one straight segment, sorting by X puts them in order along
                    // it; on a vertical segment the X values tie and Y decides.
                    intersections = intersections.OrderBy(x => x.X).ThenBy(x => x.Y).ToList();
                    for (int i = 0; i < intersections.Count - 1; i++)
                    {
                        byte c = 16; // invalid color code
                        // The sub-edge gets a colour shared by its two endpoints, checked in this
                        // order. For a(left 1, right 2) and b(left 2, right 3): left/left is 1 vs
                        // 2, left/right is 1 vs 3, and right/left is 2 vs 2, so c = 2. With no
                        // shared colour it stays 16.
                        if (intersections[i].left == intersections[i + 1].left)
                        {
                            c = intersections[i].left;
                        }
                        else if (intersections[i].left == intersections[i + 1].right)
                        {
                            c = intersections[i].left;
                        }
                        else if (intersections[i].right == intersections[i + 1].left)
                        {
                            c = intersections[i].right;
                        }
                        else if (intersections[i].right == intersections[i + 1].right)
                        {
                            c = intersections[i].right;
                        }
                        // Left and Right are equal, so the colouring passes do not treat this
                        // sub-edge as separating; it still constrains the mesh as an edge in
                        // allEdges.
                        allEdges.Add(new Edge(intersections[i], intersections[i + 1], c, c, true));

                    }
                }
            }
        }

        /// <summary>
        /// Locates p by walking from the first triangle: each test either finds p (on a side or
        /// inside) or steps to the neighbour across the side indicated. The walk is limited to as
        /// many steps as there are triangles.
        /// </summary>
        private void addPoint(Point p) {
            log.DebugFormat($"Add point ({p.X}, {p.Y})");
            step++;

            Triangle? t = triangles[0];
            for (int i = 0; i < triangles.Count; i++)
            {
                if (t == null)
                {
                    break;
                }
                cntComp++;
                // pit > 0 means p lies on side pit; 0 means strictly inside; -1, -2 and -3 step
                // across E1, E2 or E3. Any other negative value leaves t unchanged, so the same
                // triangle is tested again until the limit runs out.
                int pit = t.PointInTriangle(p);
                if (pit > 0)
                {
                    addPointOnEdge(p, t, pit);
                    return;
                }
                else if (pit == 0)
                {
                    addPointInTriangle(p, t);
                    return;
                }
                else if (pit == -1)
                {
                    t = t.T1;
                }
                else if (pit == -2)
                {
                    t = t.T2;
                }
                else if (pit == -3)
                {
                    t = t.T3;
                }
            }
            // Reached when the walk leaves the mesh through a null neighbour or uses up its steps;
            // the point is then not inserted.
            log.ErrorFormat("Point {0} is out of template!", p);
        }

        /// <summary>
        /// Splits t = (P1, P2, P3) into nt1 = (p, P2, P3), nt2 = (P1, p, P3) and t = (P1, P2, p),
        /// each keeping one old outer side and its neighbour. It then colours the triangles from
        /// graph edges through p, clears graph edges from p that cross an outer side, and checks
        /// the remaining outer sides for the Delaunay condition.
        /// </summary>
        private void addPointInTriangle(Point p, Triangle t) {
            Triangle nt1 = null;
            Triangle nt2 = null;
            log.DebugFormat($"Point is in triangle {t.Id}");

            // The outer neighbours across E1 and E2 are captured before t's links are overwritten;
            // they are needed later to repoint their links from t to nt1 and nt2.
            var e = t.T1;
            var n = t.T2;
            // Side p-P3 (E2) is shared with nt2 and side p-P2 (E3) with t; findHardEdge returns
            // the graph edge object when one joins those points.
            nt1 = new() { P1 = p, P2 = t.P2, P3 = t.P3, E1 = t.E1, E2 = findHardEdge(t.P3, p), E3 = findHardEdge(p, t.P2), T1 = e, T2 = null, T3 = t, Color = t.Color };
            triangles.Add(nt1);
            log.DebugFormat($"Create new triangle {nt1.Id}");
            nt2 = new() { P1 = t.P1, P2 = p, P3 = t.P3, E1 = nt1.E2, E2 = t.E2, E3 = findHardEdge(t.P1, p), T1 = nt1, T2 = n, T3 = t, Color = t.Color };
            triangles.Add(nt2);
            log.DebugFormat($"Create new triangle {nt2.Id}");
            nt1.T2 = nt2;

            // t keeps P1, P2, its side E3 and neighbour T3; its new sides P2-p and p-P1 are the
            // same objects as nt1.E3 and nt2.E3.
            t.P3 = p;
            t.T1 = nt1;
            t.T2 = nt2;
            t.E1 = nt1.E3;
            t.E2 = nt2.E3;
            log.DebugFormat($"Change existing triangle {t.Id}");

            exchangeNeighbourIn(e, t, nt1);
            exchangeNeighbourIn(n, t, nt2);

            // An outer side that is already hard is never flipped, so it is excluded from clearing
            // and Delaunay checks up front.
            bool nt1E1HardDone = nt1.E1.Hard;
            bool nt2E2HardDone = nt2.E2.Hard;
            bool tE3HardDone = t.E3.Hard;

            // find colors of fragments of hard edges
            foreach (var pe in p.Edges)
            {
                // Only graph edges that became one of the three inner sides colour anything. The
                // edge's direction relative to the triangles' vertex order decides which triangle
                // gets Left and which gets Right.
                if (pe == nt1.E2)
                {
                    if (pe.P1 == nt1.P1) { nt2.Color = pe.Right; nt1.Color = pe.Left; continue; }
                    nt2.Color = pe.Left;
                    nt1.Color = pe.Right;
                }
                else if (pe == nt2.E3)
                {
                    if (pe.P1 == nt2.P2) { t.Color = pe.Right; nt2.Color = pe.Left; continue; }
                    t.Color = pe.Left;
                    nt2.Color = pe.Right;
                }
                else if (pe == t.E1)
                {
                    if (pe.P1 == t.P3) { nt1.Color = pe.Right; t.Color = pe.Left; continue; }
                    nt1.Color = pe.Left;
                    t.Color = pe.Right;
                }
            }

            // do the swaps, that are marked as necessary for pressing hardedges
            foreach (var pe in p.Edges)
            {
                // A graph edge from p that properly crosses an outer side is not yet in the mesh;
                // clearLine flips triangles along it, and that outer side then gets no Delaunay
                // check. Each outer side is cleared at most once.
                var other = pe.findOtherPoint(p);
                if (!nt1E1HardDone && Math.Abs(pe.Cut(nt1.E1)) == 1)
                {
                    clearLine(other, pe, nt1, nt1.T1, nt1.E1, "  ");
                    nt1E1HardDone = true;
                }
                else if (!nt2E2HardDone && Math.Abs(pe.Cut(nt2.E2)) == 1)
                {
                    clearLine(other, pe, nt2, nt2.T2, nt2.E2, "  ");
                    nt2E2HardDone = true;
                }
                else if (!tE3HardDone && Math.Abs(pe.Cut(t.E3)) == 1)
                {
                    clearLine(other, pe, t, t.T3, t.E3, "  ");
                    tE3HardDone = true;
                }
            }

            // do the swaps, that are necessary for delaunay triangulation
            if (!nt1E1HardDone)
            {
                // Each check is against the neighbour across the side opposite p, so swap and
                // checkDelaunay treat p as the vertex facing the shared side.
                checkDelaunay(nt1, nt1.T1);
            }
            if (!nt2E2HardDone)
            {
                checkDelaunay(nt2, nt2.T2);
            }
            if (!tE3HardDone)
            {
                checkDelaunay(t, t.T3);
            }
        }

        /// <summary>
        /// Flips triangles along hardEdgeFromPoint, from p towards other, until it becomes a mesh
        /// side. t1 and t2 are the pair separated by the side the edge currently crosses; either
        /// being null ends the walk. pre only grows the log indent with each level of recursion.
        /// </summary>
        private void clearLine(Point other, Edge hardEdgeFromPoint, Triangle? t1, Triangle? t2, Edge? cuttingEdge, string pre) {
            if (t1 == null) return;
            if (t2 == null) return;

            Point? rp = null;
            // rp is t1's vertex opposite t2, and np is t2's vertex opposite t1; the flip would
            // replace their shared side with the diagonal rp-np.
            if (t1.T1 == t2) { rp = t1.P1; }
            else if (t1.T2 == t2) { rp = t1.P2; }
            else if (t1.T3 == t2) { rp = t1.P3; }

            Point? np = null;
            Triangle? n1 = null;
            Triangle? n2 = null;
            Edge? ne2 = null;
            Edge? ne3 = null;
            if (t2.T1 == t1) { np = t2.P1; n1 = t2.T2; n2 = t2.T3; ne2 = t2.E2; ne3 = t2.E3; }
            else if (t2.T2 == t1) { np = t2.P2; n1 = t2.T3; n2 = t2.T1; ne2 = t2.E3; ne3 = t2.E1; }
            else if (t2.T3 == t1) { np = t2.P3; n1 = t2.T1; n2 = t2.T2; ne2 = t2.E1; ne3 = t2.E2; }

            bool needSwap = false;
            // A flip is tried only when the hard edge does not properly cross the new diagonal
            // rp-np; swap still refuses when the pair does not form a convex quadrilateral.
            var diagonal = findHardEdge(rp, np);
            var cut = hardEdgeFromPoint.Cut(diagonal);
            if (Math.Abs(cut) != 1)
            {
                needSwap = swap(t1, t2, pre);
            }
            // After a flip the hard edge may cross a side of either new triangle; the walk
            // continues across the first such side found.
            if (needSwap)
            {
                if (Math.Abs(hardEdgeFromPoint.Cut(t1.E2)) == 1)
                {
                    clearLine(other, hardEdgeFromPoint, t1, t1.T2, t1.E2, pre + "  ");
                    return;
                }
                else if (Math.Abs(hardEdgeFromPoint.Cut(t2.E3)) == 1)
                {
                    clearLine(other, hardEdgeFromPoint, t2, t2.T3, t2.E3, pre + "  ");
                    return;
                }

                log.Debug($"EndOfLine {hardEdgeFromPoint}");
                // When no further crossing is found, the walk is tried once more from the side
                // still facing np, with np as the target.
                if (other == rp)
                {
                    if (Math.Abs(hardEdgeFromPoint.Cut(t1.E3)) == 1)
                    {
                        clearLine(np, hardEdgeFromPoint, t1, t1.T3, t1.E3, pre = pre + "b ");
                    }
                    else if (Math.Abs(hardEdgeFromPoint.Cut(t2.E2)) == 1)
                    {
                        clearLine(np, hardEdgeFromPoint, t2, t2.T2, t2.E2, pre = pre + "b ");
                    }
                }
                if (other == np)
                {
                    if (Math.Abs(hardEdgeFromPoint.Cut(t1.E3)) == 1)
                    {
                        clearLine(np, hardEdgeFromPoint, t1, t1.T3, t1.E3, pre = pre + "b ");
                        return;
                    }
                    else if (Math.Abs(hardEdgeFromPoint.Cut(t2.E2)) == 1)
                    {
                        clearLine(np, hardEdgeFromPoint, t2, t2.T2, t2.E2, pre = pre + "b ");
                        return;
                    }
                }
            }
            else
            {
                // Without a flip the walk moves on past t2, across whichever of t2's other two
                // sides the hard edge crosses.
                if (Math.Abs(hardEdgeFromPoint.Cut(ne2)) == 1)
                {
                    clearLine(other, hardEdgeFromPoint, t2, n1, ne2, pre + "n ");
                    return;
                }
                else if (Math.Abs(hardEdgeFromPoint.Cut(ne3)) == 1)
                {
                    clearLine(other, hardEdgeFromPoint, t2, n2, ne3, pre + "n ");
                    return;
                }

                log.Debug($"EndOfLine {hardEdgeFromPoint}.");
            }
        }

        /// <summary>
        /// Splits t on side pit, and the neighbour across that side when there is one, into four
        /// triangles (two at the outer boundary). It then colours them from graph edges through p,
        /// clears crossing graph edges and runs Delaunay checks on the outer sides, as
        /// addPointInTriangle does.
        /// </summary>
        private void addPointOnEdge(Point p, Triangle t, int pit) {
            log.DebugFormat($"Point is on edge {pit} of triangle {t.Id}");
            Triangle nt1 = null;
            Triangle? nt2 = null;

            // swiching points and edges clockwise, so that on right side is edge nt1.E2
            Point tn1 = null;
            Point tn2 = null;
            Point tn3 = null;
            Edge te1n = null;
            Edge te2 = null;
            Edge te3 = null;
            Triangle tnn1 = null;
            Triangle tnn2 = null;
            Triangle tnn3 = null;
            // The names are rotated so that tn1 is the vertex opposite the split side and tn2, tn3
            // are its endpoints. For pit = 2, tn1 = P2, tn2 = P3 and tn3 = P1, with te1n = E2 as
            // the split side.
            if (pit == 1)
            {
                tn1 = t.P1; tn2 = t.P2; tn3 = t.P3; te1n = t.E1; te2 = t.E2; te3 = t.E3; tnn1 = t.T1; tnn2 = t.T2; tnn3 = t.T3;
            }
            else if (pit == 2)
            {
                tn1 = t.P2; tn2 = t.P3; tn3 = t.P1; te1n = t.E2; te2 = t.E3; te3 = t.E1; tnn1 = t.T2; tnn2 = t.T3; tnn3 = t.T1;
            }
            else if (pit == 3)
            {
                tn1 = t.P3; tn2 = t.P1; tn3 = t.P2; te1n = t.E3; te2 = t.E1; te3 = t.E2; tnn1 = t.T3; tnn2 = t.T1; tnn3 = t.T2;
            }

            // nt1 = (tn1, p, tn3) keeps the outer side tn3-tn1 and its neighbour tnn2; T1, across
            // p-tn3, stays null until nt2 exists.
            nt1 = new() { P1 = tn1, P2 = p, P3 = tn3, E1 = findHardEdge(tn3, p), E2 = te2, E3 = findHardEdge(p, tn1), T1 = null, T2 = tnn2, T3 = t, Color = t.Color };
            triangles.Add(nt1);
            log.DebugFormat($"Create new triangle {nt1.Id}");

            // t becomes (tn1, tn2, p): it keeps side tn1-tn2 and neighbour tnn3, faces tnn1 across
            // p-tn2 and shares side tn1-p with nt1.
            t.P1 = tn1;
            t.P2 = tn2;
            t.P3 = p;
            t.E1 = findHardEdge(p, tn2);
            t.E2 = nt1.E3;
            t.E3 = te3;
            t.T1 = tnn1;
            t.T2 = nt1;
            t.T3 = tnn3;
            log.DebugFormat($"Change existing triangle {t.Id}");
            // A hard inner side tn1-p colours both halves by its direction; otherwise each half
            // takes its colour from its own piece of the split side when that piece is a graph
            // edge.
            if (nt1.E3.Hard)
            {
                if (nt1.E3.P1 == nt1.P1)
                {
                    nt1.Color = nt1.E3.Right;
                    t.Color = nt1.E3.Left;
                }
                else
                {
                    nt1.Color = nt1.E3.Left;
                    t.Color = nt1.E3.Right;
                }
            }
            else
            {
                if (nt1.E1.Hard)
                {
                    nt1.Color = nt1.E1.P1 == nt1.P3 ? nt1.E1.Left : nt1.E1.Right;
                }
                if (t.E1.Hard)
                {
                    t.Color = t.E1.P1 == t.P3 ? t.E1.Left : t.E1.Right;
                }
            }

            exchangeNeighbourIn(tnn2, t, nt1);
            // tnn1 is the triangle on the far side of the split edge; when it is null the edge was
            // on the boundary and only two triangles result.
            if (tnn1 != null)
            {
                Point tp1 = null;
                Point tp2 = null;
                Point tpx = null;
                Edge tte2 = null;
                Edge tte3 = null;
                Triangle tnnn2 = null;
                Triangle tnnn3 = null;
                // Finds tnn1's vertex that is not an endpoint of the split side by comparing with
                // te1n's endpoint objects, and rotates so that tpx is that vertex and tp1, tp2
                // follow it in order.
                if (tnn1.P1 != te1n.P1 && tnn1.P1 != te1n.P2)
                {
                    tp1 = tnn1.P2; tp2 = tnn1.P3; tpx = tnn1.P1;
                    tte2 = tnn1.E2; tte3 = tnn1.E3;
                    tnnn2 = tnn1.T2; tnnn3 = tnn1.T3;
                }
                else if (tnn1.P2 != te1n.P1 && tnn1.P2 != te1n.P2)
                {
                    tp1 = tnn1.P3; tp2 = tnn1.P1; tpx = tnn1.P2;
                    tte2 = tnn1.E3; tte3 = tnn1.E1;
                    tnnn2 = tnn1.T3; tnnn3 = tnn1.T1;
                }
                else if (tnn1.P3 != te1n.P1 && tnn1.P3 != te1n.P2)
                {
                    tp1 = tnn1.P1; tp2 = tnn1.P2; tpx = tnn1.P3;
                    tte2 = tnn1.E1; tte3 = tnn1.E2;
                    tnnn2 = tnn1.T1; tnnn3 = tnn1.T2;
                }

                // nt2 = (tp1, p, tpx) shares side tp1-p with nt1 (tp1 is the same point as tn3),
                // keeps outer side tpx-tp1 and faces tnn1 across tpx-p.
                nt2 = new() { P1 = tp1, P2 = p, P3 = tpx, E1 = findHardEdge(tpx, p), E2 = tte3, E3 = nt1.E1, T1 = tnn1, T2 = tnnn3, T3 = nt1, Color = tnn1.Color };
                triangles.Add(nt2);
                log.DebugFormat($"Create new triangle {nt2.Id}");

                // tnn1 becomes (p, tp2, tpx), shares side p-tp2 with t and keeps outer side
                // tp2-tpx with its neighbour.
                tnn1.P1 = p;
                tnn1.P2 = tp2;
                tnn1.P3 = tpx;
                tnn1.E1 = tte2;
                tnn1.E2 = nt2.E1;
                tnn1.E3 = t.E1;
                tnn1.T1 = tnnn2;
                tnn1.T2 = nt2;
                tnn1.T3 = t;
                log.DebugFormat($"Change existing triangle {tnn1.Id}");

                nt1.T1 = nt2;
                if (nt2.E1.Hard)
                {
                    if (nt2.E1.P1 == nt2.P3)
                    {
                        tnn1.Color = nt2.E1.Right;
                        nt2.Color = nt2.E1.Left;
                    }
                    else
                    {
                        tnn1.Color = nt2.E1.Left;
                        nt2.Color = nt2.E1.Right;
                    }
                }
                else
                {
                    if (nt2.E3.Hard)
                    {
                        nt2.Color = nt2.E3.P1 == nt2.P1 ? nt2.E3.Right : nt2.E3.Left;
                    }
                    if (tnn1.E3.Hard)
                    {
                        tnn1.Color = tnn1.E3.P1 == tnn1.P1 ? tnn1.E3.Right : tnn1.E3.Left;
                    }
                }

                exchangeNeighbourIn(tnnn3, tnn1, nt2);
            }

            // Read before any swap changes the triangles. An outer side that is hard or cleared
            // below gets no Delaunay check.
            bool tE3HardDone = t.E3.Hard;
            bool nt1E2HardDone = nt1.E2.Hard;
            // Without a far triangle there is no tnn1 or nt2 side to check, so these count as
            // done.
            bool tnn1E1HardDone = tnn1 == null || tnn1.E1.Hard;
            bool nt2E2HardDone = nt2 == null || nt2.E2.Hard;

            // The four inner sides through p are already in the mesh; only edges from p that cross
            // an outer side still need clearing.
            foreach (var pe in p.Edges)
            {
                if (pe == nt1.E1) continue;
                if (pe == nt1.E3) continue;
                if (pe == t.E1) continue;
                if (nt2 != null && pe == nt2.E1) continue;
                var other = pe.findOtherPoint(p);

                if (!t.E3.Hard && Math.Abs(pe.Cut(t.E3)) == 1)
                {
                    clearLine(other, pe, t, t.T3, t.E3, "  ");
                    tE3HardDone = true;
                }
                else if (!nt1.E2.Hard && Math.Abs(pe.Cut(nt1.E2)) == 1)
                {
                    clearLine(other, pe, nt1, nt1.T2, nt1.E2, "  ");
                    nt1E2HardDone = true;
                }
                else if (tnn1 != null && !tnn1.E1.Hard && Math.Abs(pe.Cut(tnn1.E1)) == 1)
                {
                    clearLine(other, pe, tnn1, tnn1.T1, tnn1.E1, "  ");
                    tnn1E1HardDone = true;
                }
                else if (nt2 != null && !nt2.E2.Hard && Math.Abs(pe.Cut(nt2.E2)) == 1)
                {
                    clearLine(other, pe, nt2, nt2.T2, nt2.E2, "  ");
                    nt2E2HardDone = true;
                }
            }

            // do the swaps, that are necessary for delaunay triangulation
            if (!tE3HardDone)
            {
                // The four outer sides are each opposite p, so each check compares p's triangle
                // with the one beyond it.
                checkDelaunay(t, t.T3);
            }
            if (!nt1E2HardDone)
            {
                checkDelaunay(nt1, nt1.T2);
            }
            if (!tnn1E1HardDone)
            {
                checkDelaunay(tnn1, tnn1.T1);
            }
            if (!nt2E2HardDone)
            {
                checkDelaunay(nt2, nt2.T2);
            }
        }

        /// <summary>
        /// Flips the side shared by t1 and t2 into the diagonal between their opposite vertices,
        /// only when the old side properly crosses that diagonal, that is when the quadrilateral is
        /// convex. Returns whether the flip happened; null or non-adjacent triangles return false.
        /// </summary>
        private bool swap(Triangle? t1, Triangle? t2, string pre) {
            if (t1 == null)
            {
                return false;
            }
            if (t2 == null)
            {
                return false;
            }
            try
            {
            log.DebugFormat($"{pre}Try to Swap triangles {t1.Id} and {t2.Id}");
            Point rp = null;
            Point rn = null;
            Point ln = null;
            Point lp = null;
            Triangle rr = null, rn2 = null, ln1 = null, ln2 = null;
            Edge re2 = null, re3 = null, le3 = null, le1 = null, ne = null;
            // rp is t1's vertex opposite t2, and rn, ln follow it; rr and ln1 are t1's outer
            // neighbours, re2 and re3 its outer sides. The t2 block takes lp, opposite t1, with
            // outer neighbours rn2, ln2 and sides le3, le1.
            if (t1.T1 == t2)
            {
                rp = t1.P1; rn = t1.P2; ln = t1.P3; rr = t1.T3; ln1 = t1.T2; re2 = t1.E3; re3 = t1.E2; ne = t1.E1;
            }
            else if (t1.T2 == t2)
            {
                rp = t1.P2; rn = t1.P3; ln = t1.P1; rr = t1.T1; ln1 = t1.T3; re2 = t1.E1; re3 = t1.E3; ne = t1.E2;
            }
            else if (t1.T3 == t2)
            {
                rp = t1.P3; rn = t1.P1; ln = t1.P2; rr = t1.T2; ln1 = t1.T1; re2 = t1.E2; re3 = t1.E1; ne = t1.E3;
            }
            if (t2.T1 == t1)
            {
                lp = t2.P1; rn2 = t2.T2; ln2 = t2.T3; le3 = t2.E2; le1 = t2.E3;
            }
            else if (t2.T2 == t1)
            {
                lp = t2.P2; rn2 = t2.T3; ln2 = t2.T1; le3 = t2.E3; le1 = t2.E1;
            }
            else if (t2.T3 == t1)
            {
                lp = t2.P3; rn2 = t2.T1; ln2 = t2.T2; le3 = t2.E1; le1 = t2.E2;
            }

            // lp stays null when t2 has no link back to t1.
            if (lp == null)
            {
                log.Error(pre + "No Neigbour for t2 " + t2);
                return false;
            }

            var diagonal = findHardEdge(rp, lp);
            if (Math.Abs(ne.Cut(diagonal)) == 1)
            {
                log.Info(pre + "Swap can be done ");
                ne = diagonal;
                // t1 becomes (ln, rp, lp) and t2 becomes (rn, lp, rp), sharing the diagonal as E1;
                // each keeps two of the four outer sides with their neighbours.
                t1.P1 = ln;
                t1.P2 = rp;
                t1.P3 = lp;
                t1.E1 = ne;
                t1.E2 = le1;
                t1.E3 = re3;
                t1.T1 = t2;
                t1.T2 = ln2;
                t1.T3 = ln1;

                t2.P1 = rn;
                t2.P2 = lp;
                t2.P3 = rp;
                t2.E1 = ne;
                t2.E2 = re2;
                t2.E3 = le3;
                t2.T1 = t1;
                t2.T2 = rr;
                t2.T3 = rn2;

                RecolorTrianglesAfterSwap(t1, t2);

                // rr now borders t2 and ln2 now borders t1, so their back-links are rewritten.
                exchangeNeighbourIn(rr, t1, t2);
                exchangeNeighbourIn(ln2, t2, t1);
                return true;
            }
            else
            {
                log.Info(pre + "Swap can NOT be done ");
                return false;
            }
            } catch (NotImplementedException) { log.ErrorFormat("Swap {0} and {1}", t1, t2); throw; }
        }

        /// <summary>
        /// Recolours a freshly flipped pair. A hard diagonal colours both triangles by its
        /// direction and ends the method. Otherwise each triangle takes colours from its hard outer
        /// sides, and for each triangle the side checked later overrides the earlier one.
        /// </summary>
        private void RecolorTrianglesAfterSwap(Triangle t1, Triangle t2) {
            var e1 = t1.E1;
            var e2 = t1.E2;
            var e3 = t1.E3;
            var e5 = t2.E2;
            var e6 = t2.E3;
            if (e1.Hard)
            {
                if (e1.P1 == t1.P2)
                {
                    t1.Color = e1.Right;
                    t2.Color = e1.Left;
                }
                else
                {
                    t1.Color = e1.Left;
                    t2.Color = e1.Right;
                }
                return;
            }
            if (e5.Hard)
            {
                if (e5.P1 == t2.P3) { t2.Color = e5.Right; } else { t2.Color = e5.Left; }
            }
            if (e6.Hard)
            {
                if (e6.P1 == t2.P1) { t2.Color = e6.Right; } else { t2.Color = e6.Left; }
            }
            if (e2.Hard)
            {
                if (e2.P1 == t1.P3) { t1.Color = e2.Right; } else { t1.Color = e2.Left; }
            }
            if (e3.Hard)
            {
                if (e3.P1 == t1.P1)
                {
                    t1.Color = e3.Right;
                }
                else
                {
                    t1.Color = e3.Left;
                }
            }
        }

        [Conditional("DEBUG")]
        private void writeDebug(string name, Edge pEdge, Triangle t1, Triangle t2, Triangle n1, Triangle n2, Triangle n3, Triangle n4, Edge e, Edge tmp) {
        }

        /// <summary>
        /// Rewrites the first of n's three links that points to t2 so it points to t1; a null n, or
        /// an n with no link to t2, is left unchanged.
        /// </summary>
        private void exchangeNeighbourIn(Triangle n, Triangle t2, Triangle t1) {
            try
            {
                if (n != null)
                {
                    if (n.T1 == t2)
                    {
                        n.T1 = t1;
                    }
                    else if (n.T2 == t2)
                    {
                        n.T2 = t1;
                    }
                    else if (n.T3 == t2)
                    {
                        n.T3 = t1;
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exchange neigbour in {0}; set {1} to {2}", n, t2, t1);
                throw;
            }
        }

        /// <summary>
        /// Flips t with its neighbour n when n's vertex opposite t lies strictly inside t's
        /// circumcircle, then checks the two sides of the new pair that do not touch t's vertex
        /// facing n, spreading the flips outwards.
        /// </summary>
        private void checkDelaunay(Triangle t, Triangle? n) {
            try
            {
                if (n == null)
                {
                    return;
                }
                // A and B are the midpoints of P1P2 and P2P3; P and Q lie on the perpendiculars
                // through them, each offset by its side's direction turned a quarter turn.
                Point A = new((t.P2.X + t.P1.X) / 2, (t.P2.Y + t.P1.Y) / 2);
                Point B = new((t.P3.X + t.P2.X) / 2, (t.P3.Y + t.P2.Y) / 2);
                Point P = new(A.X + (t.P2.Y - t.P1.Y), A.Y + -(t.P2.X - t.P1.X));
                Point Q = new(B.X + (t.P3.Y - t.P2.Y), B.Y + -(t.P3.X - t.P2.X));
                Vector3D a = new(A);
                Vector3D p = new(P);
                Vector3D b = new(B);
                Vector3D q = new(Q);
                Vector3D ap = Vector3D.KreuzProdukt(a, p);
                Vector3D bq = Vector3D.KreuzProdukt(b, q);
                Vector3D pun = Vector3D.KreuzProdukt(ap, bq);
                // Dividing by Z gives (px, py), taken as the intersection of the two perpendicular
                // bisectors, which is t's circumcentre.
                double px = pun.X / pun.Z;
                double py = pun.Y / pun.Z;
                Point or = null;
                if (n.T1 == t)
                {
                    or = n.P1;
                }
                else if (n.T2 == t)
                {
                    or = n.P2;
                }
                else if (n.T3 == t)
                {
                    or = n.P3;
                }
                // The squared distance to t.P1 is the squared radius; the flip is triggered when
                // n's opposite vertex is strictly nearer. For a circumcentre at (0,0) with t.P1 =
                // (1,0) and opposite vertex (0.5,0), 1 > 0.25, so a swap is tried.
                if (((t.P1.X - px) * (t.P1.X - px) + (t.P1.Y - py) * (t.P1.Y - py)) > ((or.X - px) * (or.X - px) + (or.Y - py) * (or.Y - py)))
                {
                    log.DebugFormat($"Try to swap triangles {t.Id} and {n.Id} due to Delaunay");
                    if (swap(t, n, "  "))
                    {
                        // After a flip, t.T2 and n.T3 are the triangles across the two outer sides
                        // that used to belong to n; hard sides are never checked.
                        if (!t.E2.Hard && t.T2 != null)
                        {
                            checkDelaunay(t, t.T2);
                        }
                        if (!n.E3.Hard && n.T3 != null)
                        {
                            checkDelaunay(n, n.T3);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Check delaunay {0} with {1}", t, n);
                throw;
            }
        }

        /// <summary>
        /// Returns the graph edge from allEdges that joins p1 and p2 when there is one; otherwise
        /// it returns a new edge flagged false with colour 16 on both sides. The new edge is not
        /// stored, so two lookups of the same non-graph pair give different objects, and identity
        /// checks against graph edges fail for it.
        /// </summary>
        private Edge? findHardEdge(Point p1, Point p2) {
            try
            {
                var result = 0;
                Edge? e = null;
                result = allEdges.findEdge(p1, p2, out e);
                if (result == 0)
                {
                    e = new(p1, p2, 16, 16, false);
                }
                return e;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Find hard edge between {0} and {1}", p1, p2);
                throw;
            }
        }

        [Conditional("DEBUG")]
        private void writePaths(string name, bool graphEdges = false) {
        }

        private static void writeDebugHeader(StreamWriter sw, string name) {
            sw.WriteLine("0 Pattern " + Path.GetFileNameWithoutExtension(name));
            sw.WriteLine("0 Name: " + Path.GetFileName(name));
            sw.WriteLine("0 Author: Img4Dat [Img4Dat]");
            sw.WriteLine("0 !LDRAW_ORG Unofficial_Pattern");
            sw.WriteLine("0 BFC CERTIFY CCW");
            sw.WriteLine("");
        }

        /// <summary>
        /// The mesh being built; swap, the split methods and exchangeNeighbourIn keep every
        /// triangle's neighbour links symmetric.
        /// </summary>
        private List<Triangle> triangles = new();
        /// <summary>
        /// Graph edges plus the split and sub-edges added in the preparation phases; findHardEdge
        /// searches it.
        /// </summary>
        private EdgeList allEdges;
        /// <summary>
        /// Points still to be inserted: graph points not snapped to template vertices, plus
        /// crossing points added by addTemplatePointsWhereTemplateAndEdgesCut.
        /// </summary>
        private List<Point> allPoints;

        int step = 0;
        Template template;
        /// <summary>
        /// Total point-in-triangle tests for one addPoints run, reset at its start and logged at
        /// its end.
        /// </summary>
        int cntComp = 0;
    }
}
