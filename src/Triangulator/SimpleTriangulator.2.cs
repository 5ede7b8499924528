/*
 * Builds a triangle mesh over an image area from a template and a graph of points and edges. It
 * first splits the graph's copied edges where they cross the template's hard edges, then inserts
 * each point into the template's triangles by splitting the triangle or side it lands on. After
 * each insertion it swaps diagonals so that graph edges at the new point can become mesh sides,
 * and it swaps the other outer sides by a circumcircle test. Triangle colors come from the Left
 * and Right values of hard edges, and a last pass fills in triangles that have no hard side. The
 * triangles list, allEdges and allPoints are shared by all steps, so Template and Graph must be
 * set before Triangulate is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using log4net;

namespace Img4Dat.Triangulator
{
    /// <summary>
    /// In this class a triangle's side Ei is the side opposite its vertex Pi, and Ti is the
    /// neighbour across Ei, or null at the outer border; so E1 joins P2 and P3 and T1 lies beyond
    /// it. Every split, swap and neighbour lookup below rewrites P, E and T together to keep this
    /// layout, and writePaths relies on it when it labels P1–P2 with E3.
    /// </summary>
    public class SimpleTriangulator : ITriangulator
    {
        /// <summary>
        /// One logger for the class, named after the declaring type found by reflection.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Counts addPoint calls in the current run; Triangulate resets it to zero.
        /// </summary>
        int step = 0;

        /// <summary>
        /// Clone of the template set through the Template property; after the setter only its Edges
        /// are read, by the cutting step.
        /// </summary>
        private Template template;

        /// <summary>
        /// Copy of the graph's edges that refers to the copied points in allPoints; the cutting
        /// step replaces crossed edges by halves and adds hard edges along template edges, and
        /// findHardEdge looks sides up here.
        /// </summary>
        private EdgeList allEdges;
        /// <summary>
        /// Copies of the graph points made by the AllPoints setter; cut points from the cutting
        /// step are appended, and addPoints inserts the entries into the mesh in list order.
        /// </summary>
        private List<Point> allPoints;

        /// <summary>
        /// The mesh. It is seeded with the template's triangles, triangles[0] is where every point
        /// location walk starts, the split methods append new triangles, and Triangulate returns
        /// this same list.
        /// </summary>
        private List<Triangle> triangles = new List<Triangle>();
        #region Properties

        public Template Template
        {
            set
            {
                // Stores a clone and adds the clone's triangle objects to the mesh list; the list
                // is not cleared first, so each set appends another batch.
                this.template = value.Clone();
                foreach (Triangle t in this.template.Triangles)
                {
                    this.triangles.Add(t);
                }
            }
        }

        public Graph Graph
        {
            set
            {
                // Points must be copied before edges, because the AllEdges setter maps each edge
                // end onto its copy in allPoints.
                this.AllPoints = value.Points;
                this.AllEdges = value.Edges;
            }
        }

        public EdgeList AllEdges
        {
            set
            {
                // Rebuilds allEdges from the given edges, keeping their Left and Right values and
                // marking every copy hard.
                this.allEdges = new EdgeList();
                Point p1;
                Point p2;
                foreach (Edge e in value)
                {
                    // IndexOf matches the edge's end against the copied points by Point's Equals,
                    // so the new edge refers to the copy in allPoints; an end with no match gives
                    // -1 and the list indexer throws.
                    p1 = this.allPoints[this.allPoints.IndexOf(e.P1)];
                    p2 = this.allPoints[this.allPoints.IndexOf(e.P2)];
                    allEdges.Add(new Edge(p1, p2, e.Left, e.Right, true));
                }
            }
        }

        public List<Point> AllPoints
        {
            set
            {
                // Fresh Point objects are made, and only X, Y, left and right are carried over to
                // them.
                this.allPoints = new List<Point>();
                foreach (Point p in value)
                {
                    this.allPoints.Add(new Point(p.X, p.Y) { left = p.left, right = p.right });
                }
            }
        }
        #endregion


        /// <summary>
        /// Triangulates the points as per Delaunay.
        /// </summary>
        public List<Triangle> Triangulate(int width, int height)
        {
            // Resets the insertion counter only; the mesh and the edge and point lists keep their
            // contents.
            step = 0;

            log.InfoFormat("Start triangulation ({0}, {1})", width, height);

            // Cutting must come first: it adds the cut points to allPoints and the split template
            // edges to allEdges, and the insertion step reads both.
            this.addTemplatePointsWhereTemplateAndEdgesCut();

            log.InfoFormat("Add points ({0})", this.allPoints.Count);

            // Inserts every entry of allPoints, including the cut points just added, so the count
            // logged above already includes them.
            this.addPoints(width, height);

            log.Info("Triangulation done");

            // Coloring runs last because the splits and swaps above keep reassigning colors.
            this.tryToRecolorTriangles();
            // Returns the field itself, so the caller receives the same triangle objects the class
            // worked on.
            return this.triangles;
        }

        /// <summary>
        /// Gives each triangle with no hard side the color of a nearby triangle that has one: first
        /// its neighbours T1, T2, T3, then their neighbours in the order T1.T1 to T3.T3, skipping t
        /// itself, and 16 if none qualifies. Only triangles without a hard side change, and only
        /// triangles with a hard side serve as sources, so the result does not depend on list
        /// order.
        /// </summary>
        private void tryToRecolorTriangles()
        {
            log.Info("Clean triangulation result");

            foreach (Triangle t in this.triangles)
            {
                // Triangles with at least one hard side keep the color set during insertion.
                if (!t.E1.Hard && !t.E2.Hard && !t.E3.Hard)
                {
                    log.DebugFormat("Try to recolor weak triangle {0}", t.Id);
                    // The tests below run in a fixed order and stop at the first hit; each link is
                    // checked for null first because border triangles have null neighbours.
                    if (t.T1 != null && (t.T1.E1.Hard || t.T1.E2.Hard || t.T1.E3.Hard))
                    {
                        t.Color = t.T1.Color;
                    }
                    else if (t.T2 != null && (t.T2.E1.Hard || t.T2.E2.Hard || t.T2.E3.Hard))
                    {
                        t.Color = t.T2.Color;
                    }
                    else if (t.T3 != null && (t.T3.E1.Hard || t.T3.E2.Hard || t.T3.E3.Hard))
                    {
                        t.Color = t.T3.Color;
                    }
                    else if (t.T1 != null && t.T1.T1 != null && t.T1.T1 != t && (t.T1.T1.E1.Hard || t.T1.T1.E2.Hard || t.T1.T1.E3.Hard))
                    {
                        t.Color = t.T1.T1.Color;
                    }
                    else if (t.T1 != null && t.T1.T2 != null && t.T1.T2 != t && (t.T1.T2.E1.Hard || t.T1.T2.E2.Hard || t.T1.T2.E3.Hard))
                    {
                        t.Color = t.T1.T2.Color;
                    }
                    else if (t.T1 != null && t.T1.T3 != null && t.T1.T3 != t && (t.T1.T3.E1.Hard || t.T1.T3.E2.Hard || t.T1.T3.E3.Hard))
                    {
                        t.Color = t.T1.T3.Color;
                    }
                    else if (t.T2 != null && t.T2.T1 != null && t.T2.T1 != t && (t.T2.T1.E1.Hard || t.T2.T1.E2.Hard || t.T2.T1.E3.Hard))
                    {
                        t.Color = t.T2.T1.Color;
                    }
                    else if (t.T2 != null && t.T2.T2 != null && t.T2.T2 != t && (t.T2.T2.E1.Hard || t.T2.T2.E2.Hard || t.T2.T2.E3.Hard))
                    {
                        t.Color = t.T2.T2.Color;
                    }
                    else if (t.T2 != null && t.T2.T3 != null && t.T2.T3 != t && (t.T2.T3.E1.Hard || t.T2.T3.E2.Hard || t.T2.T3.E3.Hard))
                    {
                        t.Color = t.T2.T3.Color;
                    }
                    else if (t.T3 != null && t.T3.T1 != null && t.T3.T1 != t && (t.T3.T1.E1.Hard || t.T3.T1.E2.Hard || t.T3.T1.E3.Hard))
                    {
                        t.Color = t.T3.T1.Color;
                    }
                    else if (t.T3 != null && t.T3.T2 != null && t.T3.T2 != t && (t.T3.T2.E1.Hard || t.T3.T2.E2.Hard || t.T3.T2.E3.Hard))
                    {
                        t.Color = t.T3.T2.Color;
                    }
                    else if (t.T3 != null && t.T3.T3 != null && t.T3.T3 != t && (t.T3.T3.E1.Hard || t.T3.T3.E2.Hard || t.T3.T3.E3.Hard))
                    {
                        t.Color = t.T3.T3.Color;
                    }
                    else
                    {
                        // Fallback when no triangle within two steps has a hard side.
                        t.Color = 16;
                    }
                }
            }

            log.Info("Cleaning triangulation result done");
        }

        /// <summary>
        /// Counts PointInTriangle calls over all insertions of a run; addPoints resets it and logs
        /// the total.
        /// </summary>
        private int cntComp = 0;

        /// <summary>
        /// Inserts each entry of allPoints in list order, skipping points outside the image and its
        /// exact corners.
        /// </summary>
        private void addPoints(int width, int height)
        {
            this.cntComp = 0;
            foreach (Point p in this.allPoints)
            {
                // Bounds are inclusive: a point with X equal to width is kept, one with X of width
                // plus one is skipped.
                if (p.X < 0 || p.X > width)
                {
                    log.WarnFormat("Point is out of image width: ![0 < {0} < {1}]}", p.X, width);
                    continue;
                }

                if (p.Y < 0 || p.Y > height)
                {
                    log.WarnFormat("Point is out of image height: ![0 < {0} < {1}]}", p.Y, height);
                    continue;
                }

                // Only exact corners are skipped; other border points are inserted. With width 100
                // and height 50, (100, 50) is skipped but (100, 20) is kept.
                if ((p.X == 0 && (p.Y == 0 || p.Y == height))
                    || (p.X == width && (p.Y == 0 || p.Y == height)))
                {
                    log.DebugFormat("Point is corner point --> ignore");
                    continue;
                }

                this.addPoint(p);
            }

            log.Info("Comparisons: " + this.cntComp);
        }

        /// <summary>
        /// For each hard template edge, finds the graph edges that cross it, splits those at the
        /// crossing point, and adds the pieces of the template edge between consecutive crossings
        /// to allEdges as hard edges.
        /// </summary>
        private void addTemplatePointsWhereTemplateAndEdgesCut()
        {
            foreach (Edge e in this.template.Edges)
            {
                if (e.Hard)
                {
                    #region foreach Edge

                    // Collects the points along e, starting with its first end; the second end is
                    // added after the scan.
                    List<Point> points = new List<Point>();
                    points.Add(e.P1);

                    // ToList takes a snapshot, so allEdges can be changed inside the loop; halves
                    // added here are not tested again against this e, but later template edges do
                    // see them.
                    foreach (Edge all in this.allEdges.ToList<Edge>())
                    {
                        Edge t = (Edge)all;
                        // Cut codes as used here: 0 means apart, 1 or -1 a crossing, 132, 142, 314
                        // and 324 a touch, and any other value is logged as a match; only a
                        // crossing changes anything.
                        int cut = t.Cut(e);

                        if (cut == 0)
                        {
                            // no cut no touch
                            continue;
                        }

                        if (Math.Abs(cut) == 1)
                        {
                            #region do the cut

                            log.Info("Cut");
                            // The graph edge is replaced by two hard halves meeting at the cut
                            // point, both keeping its Left and Right, so the crossing becomes a
                            // shared vertex.
                            Point cutPoint = t.CalcCutPoint(e);
                            this.allEdges.Remove(t);
                            this.allEdges.Add(new Edge(t.P1, cutPoint, t.Left, t.Right, true));
                            this.allEdges.Add(new Edge(cutPoint, t.P2, t.Left, t.Right, true));

                            // The cut point goes into both lists: points for the template edge
                            // pieces, allPoints so that addPoints inserts it into the mesh.
                            points.Add(cutPoint);
                            this.allPoints.Add(cutPoint);
                            // The cut point takes the crossed edge's colors, which the piece
                            // coloring below compares.
                            cutPoint.left = t.Left;
                            cutPoint.right = t.Right;
                            #endregion
                        }
                        else if (cut == 132)
                        {
                            // Touch cases leave allEdges and both point lists unchanged.
                            log.Info("Touch");
                            if (!this.allPoints.Contains(e.P1))
                            {
                            }
                            continue;
                        }
                        else if (cut == 142)
                        {
                            log.Info("Touch");
                            if (!this.allPoints.Contains(e.P2))
                            {
                            }
                            continue;
                        }
                        else if (cut == 314)
                        {
                            log.Info("Touch");
                            if (!points.Contains(t.P1))
                            {
                            }
                            continue;
                        }
                        else if (cut == 324)
                        {
                            log.Info("Touch");
                            if (!points.Contains(t.P2))
                            {
                            }
                            continue;
                        }
                        else
                        {
                            log.Warn("Match");
                            continue;
                        }
                    }
                    points.Add(e.P2);

                    // Only when at least one crossing was found; with just the two ends nothing is
                    // added for this template edge.
                    if (points.Count() > 2)
                    {
                        // All collected points lie on e, so sorting by X, then by Y for a vertical
                        // e, lists them in order along it. Example: e from (0,0) to (10,0) crossed
                        // at x 4 and x 7 gives (0,0), (4,0), (7,0), (10,0) and three pieces.
                        points = points.OrderBy(x => x.X).ThenBy(x => x.Y).ToList<Point>();
                        for (int i = 0; i < points.Count - 1; i++)
                        {
                            // Each piece gets one color for both sides: the first value its two
                            // ends share, testing left-left, left-right, right-left, right-right,
                            // else 16. Example: ends with left 3, right 7 and left 7, right 5
                            // match at right-left, so c is 7.
                            byte c = 16;
                            if (points[i].left == points[i + 1].left)
                            {
                                c = points[i].left;
                            }
                            else if (points[i].left == points[i + 1].right)
                            {
                                c = points[i].left;
                            }
                            else if (points[i].right == points[i + 1].left)
                            {
                                c = points[i].right;
                            }
                            else if (points[i].right == points[i + 1].right)
                            {
                                c = points[i].right;
                            }
                            {
                                // This block is not part of the else-if chain, so a piece is added
                                // for every consecutive pair, whichever branch set c.
                                this.allEdges.Add(new Edge(points[i], points[i + 1], c, c, true));
                            }
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Locates p by walking from triangles[0] through neighbour links, then splits the triangle
        /// or side it falls in.
        /// </summary>
        private void addPoint(Point p)
        {
            log.DebugFormat("Add point ({0}, {1})", p.X, p.Y);

            this.step++;

            // go like the sun
            Triangle t2 = triangles[0];
            // The walk is capped at one step per triangle in the mesh; a walk that does not arrive
            // ends at the error log below.
            for (int i = 0; i < triangles.Count; i++)
            {
                // A null neighbour means the walk stepped out over the border.
                if (t2 == null)
                {
                    break;
                }
                this.cntComp++;
                // PointInTriangle results as used here: 1 to 3 mean p lies on side E1 to E3, 0
                // inside, and -1 to -3 mean move on to T1 to T3.
                int pit= t2.PointInTriangle(p);
                if (pit > 0)
                {
                    this.addPointOnEdge(p, t2, pit);
                    return;
                }
                if (pit == 0)
                {
                    this.addPointInTriangle(p, t2);
                    return;
                }
                // Any other negative value leaves t2 unchanged, so the same test repeats until the
                // cap.
                if (pit == -1)
                {
                    t2 = t2.T1;
                }
                else if (pit == -2)
                {
                    t2 = t2.T2;
                }
                else if (pit == -3)
                {
                    t2 = t2.T3;
                }
            }

            log.ErrorFormat("Point {0} is out of template!", p);
        }

        /// <summary>
        /// Splits t into three triangles sharing corner p: tnew (p, P2, P3) takes t's side E1 and
        /// neighbour T1, tnew2 (P1, p, P3) takes E2 and T2, and t becomes (P1, P2, p), keeping E3
        /// and T3 so its third neighbour needs no update. The parts are then colored, paths are
        /// cleared for graph edges at p, and the remaining outer sides get Delaunay checks.
        /// </summary>
        private void addPointInTriangle(Point p, Triangle t)
        {
            Triangle tnew = null;
            Triangle tnew2 = null;

            log.DebugFormat("Point is in triangle {0}", t.Id);

            // Saved before t is rewritten, because the new triangles take over these neighbours
            // and the neighbours' back links must be redirected.
            Triangle neigb1 = t.T1;
            Triangle neigb2 = t.T2;

            // New inner sides come from findHardEdge, so a stored graph edge between these points
            // is reused as the same object; otherwise a fresh soft edge is made.
            this.triangles.Add(tnew = new Triangle
            {
                P1 = p,
                P2 = t.P2,
                P3 = t.P3,
                E1 = t.E1,
                E2 = this.findHardEdge(t.P3, p),
                E3 = this.findHardEdge(p, t.P2),
                T1 = neigb1,
                T2 = null,
                T3 = t,
                Color = t.Color
            });
            log.DebugFormat("Create new triangle {0}", tnew.Id);

            this.triangles.Add(tnew2 = new Triangle
            {
                P1 = t.P1,
                P2 = p,
                P3 = t.P3,
                E1 = tnew.E2,
                E2 = t.E2,
                E3 = this.findHardEdge(t.P1, p),
                T1 = tnew,
                T2 = neigb2,
                T3 = t,
                Color = t.Color
            });
            log.DebugFormat("Create new triangle {0}", tnew2.Id);

            // Set afterwards because tnew2 did not exist when tnew was built.
            tnew.T2 = tnew2;

            // t keeps its object and its E3 and T3, so its old third neighbour still links to it
            // correctly.
            t.P3 = p;
            t.T1 = tnew;
            t.T2 = tnew2;
            t.E1 = tnew.E3;
            t.E2 = tnew2.E3;
            log.DebugFormat("Change existing triangle {0}", t.Id);

            // Redirects the old neighbours across E1 and E2 from t to the triangles that now own
            // those sides.
            this.exchangeNeighbourIn(neigb1, t, tnew);
            this.exchangeNeighbourIn(neigb2, t, tnew2);

            // Read before the loops: an outer side that is already hard needs neither clearing nor
            // a Delaunay check.
            bool tnewE1Done = tnew.E1.Hard;
            bool tnew2E2Done = tnew2.E2.Hard;
            bool tE3Done = t.E3.Hard;

            // For each of the three inner sides that matches one of p's edges by reference, the
            // triangles on both sides take its Left and Right, chosen by which end the edge starts
            // at. Example: if tnew.E2 starts at tnew.P1, which is p, tnew takes Left and tnew2
            // takes Right.
            foreach (Edge e in p.Edges)
            {
                if (e == tnew.E2)
                {
                    if (e.P1 == tnew.P1)
                    {
                        tnew2.Color = e.Right;
                        tnew.Color = e.Left;
                    }
                    else
                    {
                        tnew2.Color = e.Left;
                        tnew.Color = e.Right;
                    }
                }
                else if (e == tnew2.E3)
                {
                    if (e.P1 == tnew2.P2)
                    {
                        t.Color = e.Right;
                        tnew2.Color = e.Left;
                    }
                    else
                    {
                        t.Color = e.Left;
                        tnew2.Color = e.Right;
                    }
                }
                else if (e == t.E1)
                {
                    if (e.P1 == t.P3)
                    {
                        tnew.Color = e.Right;
                        t.Color = e.Left;
                    }
                    else
                    {
                        tnew.Color = e.Left;
                        t.Color = e.Right;
                    }
                }
            }


            // An edge at p that crosses a soft outer side is not yet a mesh side; clearLine swaps
            // along it starting from that side. Each outer side is cleared at most once, and a
            // cleared side skips its Delaunay check.
            foreach (Edge e in p.Edges)
            {

                Point other = e.findOtherPoint(p);
                // line touched

                if (!tnewE1Done && Math.Abs(e.Cut(tnew.E1)) == 1)
                {
                    this.clearLine(other, e, tnew, tnew.T1, tnew.E1, "  ");
                    tnewE1Done = true;
                }
                else if (!tnew2E2Done && Math.Abs(e.Cut(tnew2.E2)) == 1)
                {
                    this.clearLine(other, e, tnew2, tnew2.T2, tnew2.E2, "  ");
                    tnew2E2Done = true;
                }
                else if (!tE3Done && Math.Abs(e.Cut(t.E3)) == 1)
                {
                    this.clearLine(other, e, t, t.T3, t.E3, "  ");
                    tE3Done = true;
                }
            }

            // Remaining soft outer sides are checked against the triangle beyond them;
            // checkDelaunay returns at once when there is none.
            if (!tnewE1Done)
                this.checkDelaunay(tnew, tnew.T1);
            if (!tnew2E2Done)
                this.checkDelaunay(tnew2, tnew2.T2);
            if (!tE3Done)
                this.checkDelaunay(t, t.T3);
        }

        // swap or walk or split
        private void clearLine(Point other, Edge hardEdgeFromPoint, Triangle t1, Triangle t2, Edge cuttingEdge, string pre)
        {
            // Swaps diagonals along hardEdgeFromPoint, an edge at the new point whose far end is
            // other, so that it can end up as a side. t1 and t2 share cuttingEdge, which that edge
            // crosses. Each call either swaps the pair and follows the edge past the sides that
            // came from t2, or, when no swap is done, steps into the triangle beyond t2 across
            // whichever other side of t2 the edge crosses. pre only grows the log indent, and a
            // null triangle ends the walk at the border.
            if (t1 == null)
                return;
            if (t2 == null)
                return;
            // sameTPoint is t1's corner opposite t2 and otherTPoint below is t2's corner opposite
            // t1; the copies keep t2's other two sides and neighbours in order, since swap
            // rewrites t2.
            Point sameTPoint = null;
            if (t1.T1 == t2)
            {
                sameTPoint = t1.P1;
            }
            else if (t1.T2 == t2)
            {
                sameTPoint = t1.P2;
            }
            else if (t1.T3 == t2)
            {
                sameTPoint = t1.P3;
            }

            Point otherTPoint = null;
            Triangle copyT2T = null;
            Triangle copyT2T2 = null;
            Edge copyE = null;
            Edge copyE3 = null;
            if (t2.T1 == t1)
            {
                otherTPoint = t2.P1;
                copyT2T = t2.T2;
                copyT2T2 = t2.T3;
                copyE = t2.E2;
                copyE3 = t2.E3;
            }
            else if (t2.T2 == t1)
            {
                otherTPoint = t2.P2;
                copyT2T = t2.T3;
                copyT2T2 = t2.T1;
                copyE = t2.E3;
                copyE3 = t2.E1;
            }
            else if (t2.T3 == t1)
            {
                otherTPoint = t2.P3;
                copyT2T = t2.T1;
                copyT2T2 = t2.T2;
                copyE = t2.E1;
                copyE3 = t2.E2;
            }

            bool swapResult = false;

            // prev. not hard
            Edge candidat = this.findHardEdge(sameTPoint, otherTPoint);
            // If the edge would also cross the new diagonal between the two opposite corners,
            // swapping gains nothing, so this pair is left as it is.
            if (Math.Abs(hardEdgeFromPoint.Cut(candidat)) == 1)
            {

            }
            else
            {
                swapResult = this.swap(t1, t2, pre);
            }

            // After a swap, t1.E2 and t2.E3 hold the two sides that came from the old t2, so the
            // walk goes on through whichever of them the edge crosses.
            if (swapResult)
            {
                // another side t2?
                if (Math.Abs(hardEdgeFromPoint.Cut(t1.E2)) == 1)
                {
                    this.clearLine(other, hardEdgeFromPoint, t1, t1.T2, t1.E2, pre + "  ");
                }
                else if (Math.Abs(hardEdgeFromPoint.Cut(t2.E3)) == 1)
                {
                    this.clearLine(other, hardEdgeFromPoint, t2, t2.T3, t2.E3, pre + "  ");
                }
                else // END of Line
                {
                    // Neither old t2 side is crossed; if the edge ends at one of the two opposite
                    // corners, the sides that came from the old t1, now t1.E3 and t2.E2, are tried
                    // with otherTPoint as the end. The += changes only the local indent.
                    log.Debug("EndOfLine " + hardEdgeFromPoint);

                    // my side?
                    if (other == sameTPoint)
                    {
                        // another side t1?
                        if (Math.Abs(hardEdgeFromPoint.Cut(t1.E3)) == 1)
                        {
                            this.clearLine(otherTPoint, hardEdgeFromPoint, t1, t1.T3, t1.E3, pre += "b ");
                        }
                        else if (Math.Abs(hardEdgeFromPoint.Cut(t2.E2)) == 1)
                        {
                            this.clearLine(otherTPoint, hardEdgeFromPoint, t2, t2.T2, t2.E2, pre += "b ");
                        }
                        else
                        {
                        }
                    }

                    // other side?
                    if (other == otherTPoint)
                    {

                        // another side t1?
                        if (Math.Abs(hardEdgeFromPoint.Cut(t1.E3)) == 1)
                        {
                            this.clearLine(otherTPoint, hardEdgeFromPoint, t1, t1.T3, t1.E3, pre += "b ");
                        }
                        else if (Math.Abs(hardEdgeFromPoint.Cut(t2.E2)) == 1)
                        {
                            this.clearLine(otherTPoint, hardEdgeFromPoint, t2, t2.T2, t2.E2, pre += "b ");
                        }
                        else
                        {
                        }
                    }
                }

            }
            else // no swap done
            {
                // No swap: continue into the triangle beyond t2 across copyE, else across copyE3,
                // with t2 as the new first triangle.
                int cut2 = hardEdgeFromPoint.Cut(copyE);

                if (Math.Abs(cut2) == 1)
                {
                    this.clearLine(other, hardEdgeFromPoint, t2, copyT2T, copyE, pre + "n ");
                }
                else
                {
                    int cut3 = hardEdgeFromPoint.Cut(copyE3);

                    if (Math.Abs(cut3) == 1)
                    {
                        this.clearLine(other, hardEdgeFromPoint, t2, copyT2T2, copyE3, pre + "n ");
                    }
                    else
                    {
                        if (other == sameTPoint)
                        {

                        }
                        if (other == otherTPoint)
                        {
                        }
                        // Neither further side of t2 is crossed, so the walk stops here.
                        log.Debug("EndOfLine " + hardEdgeFromPoint + ".");


                    }
                }
            }
        }

        /// <summary>
        /// Splits at a point p on side pit of t and also splits the neighbour across that side, so
        /// up to four triangles meet at p. With pit 1, p lies on E1 between P2 and P3: tnew becomes
        /// (P1, p, P3) and t becomes (P1, P2, p).
        /// </summary>
        private void addPointOnEdge(Point p, Triangle t, int pit)
        {
            log.DebugFormat("Point is on edge {1} of triangle {0}", t.Id, pit);

            Triangle tnew = null;
            Triangle tnew2 = null;
            Point samePoint = null;
            Point otherPoint = null;
            Point nextPoint = null;
            Edge origEdge = null;
            Edge samePointOtherEdge = null;
            Edge samePointNextEdge = null;
            Triangle neigb = null;
            Triangle neigb2 = null;
            Triangle neigb3 = null;

            // Each branch rotates the names so samePoint is the corner opposite the split side,
            // origEdge is that side, and the other sides and neighbours follow in order; pit 2 and
            // 3 are pit 1 shifted by one and two.
            if (pit == 1)
            {
                samePoint = t.P1;
                otherPoint = t.P2;
                nextPoint = t.P3;
                origEdge = t.E1;
                samePointOtherEdge = t.E2;
                samePointNextEdge = t.E3;
                neigb = t.T1;
                neigb2 = t.T2;
                neigb3 = t.T3;
            }
            else if (pit == 2)
            {
                samePoint = t.P2;
                otherPoint = t.P3;
                nextPoint = t.P1;
                origEdge = t.E2;
                samePointOtherEdge = t.E3;
                samePointNextEdge = t.E1;
                neigb = t.T2;
                neigb2 = t.T3;
                neigb3 = t.T1;
            }
            else if (pit == 3)
            {
                samePoint = t.P3;
                otherPoint = t.P1;
                nextPoint = t.P2;
                origEdge = t.E3;
                samePointOtherEdge = t.E1;
                samePointNextEdge = t.E2;
                neigb = t.T3;
                neigb2 = t.T1;
                neigb3 = t.T2;
            }

            // tnew.T1 stays null until the neighbour is split, and stays null when there is no
            // neighbour, as when p lies on the mesh border.
            this.triangles.Add(tnew = new Triangle
            {
                P1 = samePoint,
                P2 = p,
                P3 = nextPoint,
                E1 = this.findHardEdge(nextPoint, p),
                E2 = samePointOtherEdge,
                E3 = this.findHardEdge(p, samePoint),
                T1 = null,
                T2 = neigb2,
                T3 = t,
                Color = t.Color
            });
            log.DebugFormat("Create new triangle {0}", tnew.Id);

            // t is rewritten in place on the other half of the split side; its E3 and T3 stay as
            // they were.
            t.P1 = samePoint;
            t.P2 = otherPoint;
            t.P3 = p;
            t.E1 = this.findHardEdge(p, otherPoint);
            t.E2 = tnew.E3;
            t.E3 = samePointNextEdge;
            t.T1 = neigb;
            t.T2 = tnew;
            t.T3 = neigb3;
            log.DebugFormat("Change existing triangle {0}", t.Id);

            // If the spoke from p to samePoint is hard, it decides both colors; otherwise each
            // half takes its color from its half of the split side when that is hard, and keeps
            // t's color when not.
            if (tnew.E3.Hard)
            {
                if (tnew.E3.P1 == tnew.P1)
                {
                    tnew.Color = tnew.E3.Right;
                    t.Color = tnew.E3.Left;
                }
                else
                {
                    tnew.Color = tnew.E3.Left;
                    t.Color = tnew.E3.Right;
                }
            }
            else
            {
                if (tnew.E1.Hard)
                {
                    if (tnew.E1.P1 == tnew.P3)
                    {
                        tnew.Color = tnew.E1.Left;
                    }
                    else
                    {
                        tnew.Color = tnew.E1.Right;
                    }
                }
                if (t.E1.Hard)
                {
                    if (t.E1.P1 == t.P3)
                    {
                        t.Color = t.E1.Left;
                    }
                    else
                    {
                        t.Color = t.E1.Right;
                    }
                }

            }

            // The neighbour across t's old side opposite otherPoint now borders tnew instead of t.
            this.exchangeNeighbourIn(neigb2, t, tnew);

            // The triangle beyond the split side is split too: otherP2 is its corner off origEdge,
            // and sameP and otherP1 are the next two in P1, P2, P3 order. tnew2 becomes (sameP, p,
            // otherP2) and neigb becomes (p, otherP1, otherP2).
            if (neigb != null)
            {
                Point sameP = null;
                Point otherP1 = null;
                Point otherP2 = null;
                Edge sameP_olderTriangle1 = null;
                Edge sameP_olderTriangle2 = null;
                Edge otherP1P2_oldTriangle = null;
                Triangle neigb_1 = null;
                Triangle neigb_3 = null;
                Triangle neigb_2 = null;
                if (neigb.P1 != origEdge.P1 && neigb.P1 != origEdge.P2)
                {
                    sameP = neigb.P2;
                    otherP1 = neigb.P3;
                    otherP2 = neigb.P1;
                    sameP_olderTriangle1 = neigb.E1;
                    sameP_olderTriangle2 = neigb.E3;
                    otherP1P2_oldTriangle = neigb.E2;
                    neigb_1 = neigb.T2;
                    neigb_3 = neigb.T3;
                    neigb_2 = neigb.T1;
                }
                else if (neigb.P2 != origEdge.P1 && neigb.P2 != origEdge.P2)
                {
                    sameP = neigb.P3;
                    otherP1 = neigb.P1;
                    otherP2 = neigb.P2;
                    sameP_olderTriangle1 = neigb.E2;
                    sameP_olderTriangle2 = neigb.E1;
                    otherP1P2_oldTriangle = neigb.E3;
                    neigb_1 = neigb.T3;
                    neigb_3 = neigb.T1;
                    neigb_2 = neigb.T2;
                }
                else if (neigb.P3 != origEdge.P1 && neigb.P3 != origEdge.P2)
                {
                    sameP = neigb.P1;
                    otherP1 = neigb.P2;
                    otherP2 = neigb.P3;
                    sameP_olderTriangle1 = neigb.E3;
                    sameP_olderTriangle2 = neigb.E2;
                    otherP1P2_oldTriangle = neigb.E1;
                    neigb_1 = neigb.T1;
                    neigb_3 = neigb.T2;
                    neigb_2 = neigb.T3;
                }

                // tnew2.E3 reuses tnew.E1, the half of the split side the two now share.
                this.triangles.Add(tnew2 = new Triangle
                {
                    P1 = sameP,
                    P2 = p,
                    P3 = otherP2,
                    E1 = this.findHardEdge(otherP2, p),
                    E2 = sameP_olderTriangle2,
                    E3 = tnew.E1,
                    T1 = neigb,
                    T2 = neigb_3,
                    T3 = tnew,
                    Color = neigb.Color
                });
                log.DebugFormat("Create new triangle {0}", tnew2.Id);

                neigb.P1 = p;
                neigb.P2 = otherP1;
                neigb.P3 = otherP2;
                neigb.E1 = otherP1P2_oldTriangle;
                neigb.E2 = tnew2.E1;
                neigb.E3 = t.E1;
                neigb.T1 = neigb_1;
                neigb.T2 = tnew2;
                neigb.T3 = t;
                log.DebugFormat("Change existing triangle {0}", neigb.Id);

                // Links tnew to tnew2 across their shared half side, filling the link left null
                // when tnew was made.
                tnew.T1 = tnew2;
                // Same color rule as for t and tnew: the spoke from p to otherP2 first, else the
                // two halves of the split side.
                if (tnew2.E1.Hard)
                {
                    if (tnew2.E1.P1 == tnew2.P3)
                    {
                        neigb.Color = tnew2.E1.Right;
                        tnew2.Color = tnew2.E1.Left;
                    }
                    else
                    {
                        neigb.Color = tnew2.E1.Left;
                        tnew2.Color = tnew2.E1.Right;
                    }
                }
                else
                {
                    if (tnew2.E3.Hard)
                    {
                        if (tnew2.E3.P1 == tnew2.P1)
                        {
                            tnew2.Color = tnew2.E3.Right;
                        }
                        else
                        {
                            tnew2.Color = tnew2.E3.Left;
                        }
                    }
                    if (neigb.E3.Hard)
                    {
                        if (neigb.E3.P1 == neigb.P1)
                        {
                            neigb.Color = neigb.E3.Right;
                        }
                        else
                        {
                            neigb.Color = neigb.E3.Left;
                        }
                    }
                }
                // The triangle beyond neigb's old side between sameP and otherP2 now borders
                // tnew2.
                this.exchangeNeighbourIn(neigb_3, neigb, tnew2);
            }

            // Read before any swap changes the triangles. An outer side that is hard or cleared
            // below gets no Delaunay check.
            bool tE3Done = t.E3.Hard;
            bool tnewE2Done = tnew.E2.Hard;
            bool neigbE1Done = neigb == null || neigb.E1.Hard;
            bool tnew2E2Done = neigb == null || tnew2.E2.Hard;

            foreach (Edge e in p.Edges)
            {
                // The spokes at p are already mesh sides and need no clearing.
                if (e == tnew.E1 || e == tnew.E3 || e == t.E1 || (neigb != null && e == tnew2.E1)) { continue; }

                // Unlike addPointInTriangle, the tests below read Hard rather than the flags, so
                // an outer side can be cleared for more than one edge.
                Point other = e.findOtherPoint(p);
                // line touched
                if (!t.E3.Hard && Math.Abs(e.Cut(t.E3)) == 1)
                {
                    this.clearLine(other, e, t, t.T3, t.E3, "  ");
                    tE3Done = true;
                }
                else if (!tnew.E2.Hard && Math.Abs(e.Cut(tnew.E2)) == 1)
                {
                    this.clearLine(other, e, tnew, tnew.T2, tnew.E2, "  ");
                    tnewE2Done = true;
                }
                else if (neigb != null && !neigb.E1.Hard && Math.Abs(e.Cut(neigb.E1)) == 1)
                {
                    this.clearLine(other, e, neigb, neigb.T1, neigb.E1, "  ");
                    neigbE1Done = true;
                }
                else if (neigb != null && !tnew2.E2.Hard && Math.Abs(e.Cut(tnew2.E2)) == 1)
                {
                    this.clearLine(other, e, tnew2, tnew2.T2, tnew2.E2, "  ");
                    tnew2E2Done = true;
                }
            }

            // Delaunay checks on the up to four outer sides that were neither hard nor cleared.
            if (!tE3Done)
                this.checkDelaunay(t, t.T3);
            if (!tnewE2Done)
                this.checkDelaunay(tnew, tnew.T2);
            if (!neigbE1Done)
                this.checkDelaunay(neigb, neigb.T1);
            if (!tnew2E2Done)
                this.checkDelaunay(tnew2, tnew2.T2);
        }

        /// <summary>
        /// Swaps the shared side of t1 and t2 for the diagonal joining their opposite corners, but
        /// only when that diagonal crosses the old side; returns true after the swap and false,
        /// with nothing changed, otherwise. Null input also returns false.
        /// </summary>
        private bool swap(Triangle t1, Triangle t2, string pre)
        {
            if (t1 == null)
                return false;
            if (t2 == null)
                return false;
            try
            {
                log.DebugFormat(pre + "Try to Swap triangles {0} and {1}", t1.Id, t2.Id);
                Point t1SamePoint1 = null;
                Point t1SamePoint2 = null;
                Point t1OtherPoint = null;
                Point t2OtherPoint = null;
                Triangle tN = null;
                Triangle tN2 = null;
                Triangle tn2N = null;
                Triangle tn2N2 = null;
                Edge t1E1 = null;
                Edge t1E2 = null;
                Edge t1E3 = null;
                Edge t2E1 = null;
                Edge t2E2 = null;
                // t1SamePoint1 receives t1's corner opposite t2, and t1SamePoint2 and t1OtherPoint
                // the two ends of the shared side t1E3; t1E1 and t1E2 are t1's other sides, with
                // tN and tN2 beyond them.
                if (t1.T1 == t2)
                {
                    t1SamePoint1 = t1.P1;
                    t1SamePoint2 = t1.P2;
                    t1OtherPoint = t1.P3;
                    tN = t1.T3;
                    tN2 = t1.T2;
                    t1E1 = t1.E3;
                    t1E2 = t1.E2;
                    t1E3 = t1.E1;
                }
                else if (t1.T2 == t2)
                {
                    t1SamePoint1 = t1.P2;
                    t1SamePoint2 = t1.P3;
                    t1OtherPoint = t1.P1;
                    tN = t1.T1;
                    tN2 = t1.T3;
                    t1E1 = t1.E1;
                    t1E2 = t1.E3;
                    t1E3 = t1.E2;
                }
                else if (t1.T3 == t2)
                {
                    t1SamePoint1 = t1.P3;
                    t1SamePoint2 = t1.P1;
                    t1OtherPoint = t1.P2;
                    tN = t1.T2;
                    tN2 = t1.T1;
                    t1E1 = t1.E2;
                    t1E2 = t1.E1;
                    t1E3 = t1.E3;
                }
                // t2OtherPoint is t2's corner opposite t1; t2E1, t2E2 and tn2N, tn2N2 are its
                // other sides and the neighbours beyond them.
                if (t2.T1 == t1)
                {
                    t2OtherPoint = t2.P1;
                    tn2N = t2.T2;
                    tn2N2 = t2.T3;
                    t2E1 = t2.E2;
                    t2E2 = t2.E3;
                }
                else if (t2.T2 == t1)
                {
                    t2OtherPoint = t2.P2;
                    tn2N = t2.T3;
                    tn2N2 = t2.T1;
                    t2E1 = t2.E3;
                    t2E2 = t2.E1;
                }
                else if (t2.T3 == t1)
                {
                    t2OtherPoint = t2.P3;
                    tn2N = t2.T1;
                    tn2N2 = t2.T2;
                    t2E1 = t2.E1;
                    t2E2 = t2.E2;
                }

                // t2 has no link back to t1, so no swap is possible.
                if (t2OtherPoint == null)
                {
                    log.Error(pre + "No Neigbour for t2 " + t2);
                    return false;
                }
                else
                {
                    // The crossing test refuses a pair whose new diagonal would not cross the old
                    // shared side, as happens when the four corners do not form a convex shape.
                    Edge candidat = this.findHardEdge(t1SamePoint1, t2OtherPoint);
                    if (Math.Abs(t1E3.Cut(candidat)) == 1)
                    {
                        // DO SWAP
                        log.Info(pre + "Swap can be done ");

                        // set new edge
                        t1E3 = candidat;

                        //new t1
                        t1.P1 = t1OtherPoint;
                        // After the swap t1 is (t1OtherPoint, t1SamePoint1, t2OtherPoint) and t2
                        // is (t1SamePoint2, t2OtherPoint, t1SamePoint1); both have the new
                        // diagonal as E1 and each other as T1.
                        t1.P2 = t1SamePoint1;
                        t1.P3 = t2OtherPoint;
                        t1.E1 = t1E3;
                        t1.E2 = t2E2;
                        t1.E3 = t1E2;
                        t1.T1 = t2;
                        t1.T2 = tn2N2;
                        t1.T3 = tN2;

                        // new t2
                        t2.P1 = t1SamePoint2;
                        t2.P2 = t2OtherPoint;
                        t2.P3 = t1SamePoint1;
                        t2.E1 = t1E3;
                        t2.E2 = t1E1;
                        t2.E3 = t2E1;
                        t2.T1 = t1;
                        t2.T2 = tN;
                        t2.T3 = tn2N;

                        // RecolorTriangles
                        this.RecolorTrianglesAfterSwap(t1, t2);

                        // Only tN and tn2N2 change owner; tN2 stays beside t1 and tn2N beside t2,
                        // so their links are already right.
                        exchangeNeighbourIn(tN, t1, t2);
                        exchangeNeighbourIn(tn2N2, t2, t1);

                        return true;
                    }
                    else
                    {
                        log.Info(pre + "Swap can NOT be done ");
                        return false;
                    }
                }
            }
            catch (NotImplementedException)
            {
                // Only NotImplementedException is caught here; it is logged with both triangles
                // and rethrown, and other exceptions pass through unlogged.
                log.ErrorFormat("Swap {0} and {1}", t1, t2);
                throw;
            }
        }

        /// <summary>
        /// Sets colors after a swap: a hard new diagonal decides both triangles; otherwise each
        /// triangle takes colors from its hard outer sides, and where two are hard the later test
        /// wins. The side's start point picks Left or Right.
        /// </summary>
        private void RecolorTrianglesAfterSwap(Triangle t1, Triangle t2)
        {
            Edge e1 = t1.E1;
            Edge e2 = t1.E2;
            Edge e3 = t1.E3;
            Edge e4 = t2.E2;
            Edge e5 = t2.E3;

            // For a hard diagonal that starts at t1.P2, t1 takes its Right and t2 its Left.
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
            }
            else
            {
                if (e4.Hard)
                {
                    if (e4.P1 == t2.P3)
                    {
                        t2.Color = e4.Right;
                    }
                    else
                    {
                        t2.Color = e4.Left;
                    }
                }
                if (e5.Hard)
                {
                    if (e5.P1 == t2.P1)
                    {
                        t2.Color = e5.Right;
                    }
                    else
                    {
                        t2.Color = e5.Left;
                    }
                }
                if (e2.Hard)
                {
                    if (e2.P1 == t1.P3)
                    {
                        t1.Color = e2.Right;
                    }
                    else
                    {
                        t1.Color = e2.Left;
                    }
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
        }


        /// <summary>
        /// Writes one debug file in LDraw text form: fixed header lines, then the given edges and
        /// triangles, skipping each null argument; each group passes its own string to ToString.
        /// </summary>
        private void writeDebug(string name, Edge pEdge, Triangle t1, Triangle t2, Triangle n1, Triangle n2, Triangle n3, Triangle n4, Edge e, Edge tmp)
        {

            StreamWriter sw = new StreamWriter(name);


            // Header lines use the file name without and with its extension.
            sw.WriteLine("0 Pattern " + Path.GetFileNameWithoutExtension(name));
            sw.WriteLine("0 Name: " + Path.GetFileName(name));
            sw.WriteLine("0 Author: Img4Dat [Img4Dat]");

            sw.WriteLine("0 !LDRAW_ORG Unofficial Pattern");
            sw.WriteLine("0 !LICENSE Redistributable under CCAL version 2.0 : see CAreadme.txt");
            sw.WriteLine("0 BFC CERTIFY CCW");
            sw.WriteLine("");

            if (pEdge != null) sw.WriteLine(pEdge.ToString("24"));
            if (t1 != null) sw.WriteLine(t1.ToString("1"));
            if (t2 != null) sw.WriteLine(t2.ToString("1"));

            if (n1 != null) sw.WriteLine(n1.ToString("2"));
            if (n2 != null) sw.WriteLine(n2.ToString("2"));
            if (n3 != null) sw.WriteLine(n3.ToString("2"));
            if (n4 != null) sw.WriteLine(n4.ToString("2"));

            if (e != null) sw.WriteLine(e.ToString("4"));

            if (tmp != null) sw.WriteLine(tmp.ToString("24"));

            sw.Close();

        }

        /// <summary>
        /// In n, replaces the link that points to t2 by t1; a null n at the border, or an n with no
        /// link to t2, is left unchanged. Here t2 is the old triangle and t1 the new one.
        /// </summary>
        private void exchangeNeighbourIn(Triangle n, Triangle t2, Triangle t1)
        {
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
            catch (Exception)
            {
                // Logs the three triangles involved and rethrows.
                log.ErrorFormat("Exchange neigbour in {0}; set {1} to {2}", n, t2, t1);
                throw;
            }
        }
        /// <summary>
        /// do swap it neceesuary
        /// </summary>
        /// <param name="t"></param>
        /// <param name="n"></param>
        private void checkDelaunay(Triangle t, Triangle n)
        {
            // Swaps t and n when n's corner opposite t lies inside t's circumcircle, then rechecks
            // the two sides the swap brought in from n; hard sides and border sides are not
            // rechecked.
            try
            {

                if (n == null)
                    return;

                // p4 and p5 are the midpoints of P1P2 and P2P3, and g1 and g2 lie on the
                // perpendiculars through them, offset by each side turned a quarter turn. Example:
                // P1 (0,0), P2 (4,0), P3 (0,4) give p4 (2,0), g1 (2,-4), p5 (2,2), g2 (6,6), so
                // the lines x = 2 and y = x meet at the centre (2,2).
                Point p4 = new Point((t.P2.X + t.P1.X) / 2, (t.P2.Y + t.P1.Y) / 2);
                Point p5 = new Point((t.P3.X + t.P2.X) / 2, (t.P3.Y + t.P2.Y) / 2);
                Point g1 = new Point(p4.X + (t.P2.Y - t.P1.Y), p4.Y - (t.P2.X - t.P1.X));
                Point g2 = new Point(p5.X + (t.P3.Y - t.P2.Y), p5.Y - (t.P3.X - t.P2.X));

                Vector3D K1 = new Vector3D(p4);
                Vector3D K2 = new Vector3D(g1);
                Vector3D K3 = new Vector3D(p5);
                Vector3D K4 = new Vector3D(g2);

                // The line through each pair and the crossing of the two lines are formed as
                // Vector3D products; dividing by Z turns the crossing back into x and y.
                Vector3D L1 = Vector3D.KreuzProdukt(K1, K2);
                Vector3D L2 = Vector3D.KreuzProdukt(K3, K4);

                Vector3D p = Vector3D.KreuzProdukt(L1, L2);
                double cxPos = p.X / p.Z;
                double cyPos = p.Y / p.Z;

                // outerPoint is n's corner opposite t.
                Point outerPoint = null;
                if (n.T1 == t)
                    outerPoint = n.P1;
                else if (n.T2 == t)
                    outerPoint = n.P2;
                else if (n.T3 == t)
                    outerPoint = n.P3;

                // Compares the squared radius, measured to P1, with outerPoint's squared distance
                // from the centre. In the example the radius squared is 8, so an outer point (3,3)
                // at 2 causes a swap while (5,5) at 18 does not.
                if ((t.P1.X - cxPos) * (t.P1.X - cxPos) + (t.P1.Y - cyPos) * (t.P1.Y - cyPos) > (outerPoint.X - cxPos) * (outerPoint.X - cxPos) + (outerPoint.Y - cyPos) * (outerPoint.Y - cyPos))
                {
                    log.DebugFormat("Try to swap triangles {0} and {1} due to Delaunay", t.Id, n.Id);
                    bool swapResult = this.swap(t, n, "  ");
                    if (swapResult)
                    {
                        // After the swap, t.E2 and n.E3 hold the sides that came from n, which may
                        // now fail the test.
                        if (!t.E2.Hard && t.T2 != null) checkDelaunay(t, t.T2);
                        if (!n.E3.Hard && n.T3 != null) checkDelaunay(n, n.T3);
                    }
                }
            }
            catch (Exception)
            {
                // Any error, including a missing back link that leaves outerPoint null, is logged
                // with both triangles and rethrown.
                log.ErrorFormat("Check delaunay {0} with {1}", t, n);
                throw;
            }
        }

        /// <summary>
        /// Returns the stored edge between p1 and p2, or a new soft edge with 16 on both sides when
        /// none is found. The soft edge is not stored, so two calls for the same pair return
        /// different objects, and reference comparisons elsewhere can only match stored edges.
        /// </summary>
        private Edge findHardEdge(Point p1, Point p2)
        {
            try
            {
                Edge res = null;

                // A result of 0 from findEdge is treated as not found.
                if (this.allEdges.findEdge(p1, p2, out res) == 0)
                {
                    res = new Edge(p1, p2, 16, 16, false);
                }

                return res;
            }
            catch (Exception)
            {
                log.ErrorFormat("Find hard edge between {0} and {1}", p1, p2);
                throw;
            }
        }
        #region debug

        /// <summary>
        /// Writes every triangle's three sides as LDraw line records, 4 for a hard side and 0 for a
        /// soft one, pairing each side with its opposite vertex's edge; a side shared by two
        /// triangles is written twice.
        /// </summary>
        private void writePaths(string name)
        {

            StreamWriter sw = new StreamWriter(name);


            sw.WriteLine("0 Pattern " + Path.GetFileNameWithoutExtension(name));
            sw.WriteLine("0 Name: " + Path.GetFileName(name));
            sw.WriteLine("0 Author: Img4Dat [Img4Dat]");

            sw.WriteLine("0 !LDRAW_ORG Unofficial Pattern");
            sw.WriteLine("0 !LICENSE Redistributable under CCAL version 2.0 : see CAreadme.txt");
            sw.WriteLine("0 BFC CERTIFY CCW");
            sw.WriteLine("");
            foreach (Triangle t in this.triangles)
            {
                sw.Write("2 {0} ", t.E3.Hard ? 4 : 0);
                // Commas become dots so coordinates written under a culture with a decimal comma
                // still read as numbers.
                sw.Write((t.P1.X + " " + t.P1.Y + " 0 ").Replace(",", "."));
                sw.WriteLine((t.P2.X + " " + t.P2.Y + " 0 ").Replace(",", "."));

                sw.Write("2 {0} ", t.E1.Hard ? 4 : 0);
                sw.Write((t.P2.X + " " + t.P2.Y + " 0 ").Replace(",", "."));
                sw.WriteLine((t.P3.X + " " + t.P3.Y + " 0 ").Replace(",", "."));

                sw.Write("2 {0} ", t.E2.Hard ? 4 : 0);
                sw.Write((t.P3.X + " " + t.P3.Y + " 0 ").Replace(",", "."));
                sw.WriteLine((t.P1.X + " " + t.P1.Y + " 0 ").Replace(",", "."));

            }

            sw.Close();
        }
        #endregion
    }
}
