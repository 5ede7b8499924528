/*
 * Carries out point edits on the shared graph for the current selection: merging, deleting,
 * inserting a midpoint, and turning two linked points into one peak. Each public edit checks the
 * selection size and calls graph.PushUndo before changing the lists, then clears or trims
 * SelectedPoints. MakePike calls DropLastUndo when it cannot proceed. Deletion goes through
 * DeletePoints, which sends two-edge points to RemovePointWithTwoEdges so the neighbours around
 * them are joined. FindClosedPathFromPoint follows edges from the first selected point back to
 * itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Img4Dat
{
    public class GraphEditor
    {
        private readonly Graph graph;
        private readonly GraphSelection selection;

        internal GraphEditor(Graph graph, GraphSelection selection)
        {
            this.graph = graph;
            this.selection = selection;
        }

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read through graph on each use, so after Graph.Undo the restored lists are the ones
        /// edited.
        /// </summary>
        private PointList Points => graph.Points;

        private EdgeList Edges => graph.Edges;

        private PointList selectedPoints => selection.SelectedPoints;

        /// <summary>
        /// Handles points in ascending order of Degree, read once when the loop starts; each point is
        /// then treated by its current Degree. Points with three or more edges are left unchanged.
        /// </summary>
        internal void DeletePoints(IList<Point> toDeletePoints)
        {
            foreach (Point p in toDeletePoints.OrderBy(o => o.Degree))
            {
                if (p.Degree == 2)
                {
                    RemovePointWithTwoEdges(p);
                }
                else if (p.Degree == 1)
                {
                    // The single edge is dropped first, then the point itself.
                    Edges.Remove(p.Edges[0]);
                    Points.Remove(p);
                }
                else if (p.Degree == 0)
                {

                    Points.Remove(p);
                }
            }
        }

        /// <summary>
        /// find a closed path from start point selectedPoints[0].
        /// </summary>
        /// <returns>the shortest closed path</returns>
        internal List<Point> FindClosedPathFromPoint(Point p)
        {
            // The walk starts at selectedPoints[0], so at least one point must be selected.
            List<Point> shortestPath = new List<Point>();
            Point pointAhead = selectedPoints[0];
            Point pointBefore = null;
            shortestPath.Add(selectedPoints[0]);
            Edge nextEdge = null;

            int pointEnd = Edges.findEdge(pointAhead, out nextEdge);
            // Takes at most Edges.Count steps; if the start is not reached by then, the points
            // gathered so far are returned. E.g. triangle A-B-C from A: B and C are added, the
            // edge from C leads back to A, and the loop breaks with [A, B, C]. A findEdge or
            // findOtherEdge code other than 0, 1 or 2 also returns null.
            for (int n = 0; n < Edges.Count; n++)
            {
                if (pointEnd == 0)
                {
                    // Sackgasse 
                    return null;
                }

                if (pointEnd == 1)
                {
                    // es muss an der P2 die Verbindung weitergehen
                    if (nextEdge.P2 == selectedPoints[0])
                    {
                        // keine weitere suche notwendig es ist bereits eine   geschlossene Form vorhanden 
                        break;
                    }

                    shortestPath.Add(nextEdge.P2);
                    pointBefore = pointAhead;
                    pointAhead = nextEdge.P2;
                }
                else if (pointEnd == 2)
                {
                    // es muss an der P1 die Verbindung weitergehen
                    if (nextEdge.P1 == selectedPoints[0])
                    {
                        // keine weitere suche notwendig es ist bereits eine   geschlossene Form vorhanden 
                        break;
                    }

                    shortestPath.Add(nextEdge.P1);
                    pointBefore = pointAhead;
                    pointAhead = nextEdge.P1;
                }
                else
                {
                    return null;
                }
                pointEnd = Edges.findOtherEdge(pointAhead, pointBefore, out nextEdge);
            }

            return shortestPath;
        }

        /// <summary>
        /// These mirror the guards of the edit methods below; CanMakePike also checks the degree
        /// and connection that MakePike would otherwise reject after pushing undo.
        /// </summary>
        public bool CanMergeSelectedPoints => selectedPoints.Count > 1;

        public bool CanDeleteSelectedPoints => selectedPoints.Count > 0;

        public bool CanAddPointBetweenTwoSelectedPoints => selectedPoints.Count == 2 && selectedPoints[0].IsConnectedTo(selectedPoints[1]);

        public bool CanMakePike => selectedPoints.Count == 2 && selectedPoints[0].Degree == 2 && selectedPoints[1].Degree == 2 && selectedPoints[0].IsConnectedTo(selectedPoints[1]);

        /// <summary>
        /// The averaged position includes main. main is then moved there, and the other selected
        /// points go through DeletePoints, so their edges are not moved onto main. E.g. (0,0),
        /// (2,0) and (4,6) leave main at (2,2). A merged point with three or more edges stays in
        /// the graph.
        /// </summary>
        public void MergeSelectedPoints()
        {
            if (selectedPoints.Count > 1)
            {
                log.DebugFormat("Merge Points");
                graph.PushUndo($"Merge {selectedPoints.Count} points");
                float count = selectedPoints.Count;
                float xpos = 0;
                float ypos = 0;
                foreach (Point p in selectedPoints)
                {
                    xpos += p.X;
                    ypos += p.Y;
                }
                Point main = selectedPoints[0];
                // main is taken out before the call so DeletePoints does not remove it.
                selectedPoints.Remove(main);
                DeletePoints(selectedPoints);

                main.X = xpos / count;
                main.Y = ypos / count;
                selectedPoints.Clear();
            }
        }

        public void DeleteSelectedPoints()
        {
            if (selectedPoints.Any())
            {
                log.DebugFormat("Delete Points");
                // Undo text counts points: "Delete point" for one, e.g. "Delete 3 points" for
                // three.
                graph.PushUndo(selectedPoints.Count == 1 ? "Delete point" : $"Delete {selectedPoints.Count} points");
                DeletePoints(selectedPoints);
                selectedPoints.Clear();
            }
        }

        /// <summary>
        /// Inserts the midpoint of the edge joining the two selected points, e.g. (0,0) and (4,2)
        /// give (2,1). Undo is pushed only when such an edge is found, while the selection is
        /// cleared either way.
        /// </summary>
        public void AddPointBetweenTwoSelectedPoints()
        {
            if (selectedPoints.Count == 2)
            {
                log.DebugFormat("Add Point");
                Edge edge = null;
                if (Edges.findEdge(selectedPoints[0], selectedPoints[1], out edge) != 0)
                {
                    graph.PushUndo("Add point");
                    Point p = new Point(
                        (edge.P1.X + edge.P2.X) / 2.0f,
                        (edge.P1.Y + edge.P2.Y) / 2.0f);
                    AddPointBetweenTwoConnectedPoints(edge, p);
                }
                selectedPoints.Clear();
            }
        }

        /// <summary>
        /// Splits edge at p. edge now starts at p and is moved from the old P1's edge list to p's.
        /// A new hard edge from the old P1 to p with the same sides is appended at the end of
        /// Edges, not next to edge, and returned.
        /// </summary>
        internal Edge AddPointBetweenTwoConnectedPoints(Edge edge, Point p)
        {
            Points.Add(p);
            Edge newEdge = new Edge(edge.P1, p, edge.Left, edge.Right, true);
            Edges.Add(newEdge);

            edge.P1.Edges.Remove(edge);
            edge.P1 = p;
            p.Edges.Add(edge);
            return newEdge;
        }

        /// <summary>
        /// Removes p and joins its two neighbours A and B. If A and B already share an edge, the
        /// three edges form a triangle. When A and B both have two edges, the triangle and its
        /// points are removed. Otherwise the two edges at p go; the third edge also goes if one of
        /// its ends is left with fewer than two edges, or else it takes the colour of the removed
        /// side, and leftover points are removed. If A and B are not connected, edge1 is removed
        /// and edge0 is stretched to B. When both edges join p to the same neighbour, nothing
        /// changes.
        /// </summary>
        internal void RemovePointWithTwoEdges(Point p)
        {
            int idx;
            Edge edge0 = p.Edges[0];
            Edge edge1 = p.Edges[1];
            // Four branches cover how p's two edges are oriented. Here both start at the shared
            // point, so the neighbours are edge0.P2 and edge1.P2. If the edges share no end point,
            // no branch runs.
            if (edge0.P1 == edge1.P1)
            {
                if (edge0.P2 != edge1.P2)
                {
                    Edge otherEdge = null;
                    // A non-zero idx means the neighbours are already joined by otherEdge, which
                    // closes a triangle with p.
                    idx = Edges.findEdge(edge0.P2, edge1.P2, out otherEdge);
                    if (idx != 0)
                    {
                        if (edge0.P2.Degree == 2 && edge1.P2.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P2);
                            return;
                        }
                        else
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            if (otherEdge.P1.Degree < 2 || otherEdge.P2.Degree < 2)
                            {
                                Edges.Remove(otherEdge);
                            }
                            else
                            {
                                // idx from findEdge decides whether Right or Left takes edge0's
                                // colour.
                                if (idx == 1)
                                {
                                    // The shared point is edge0.P1 in this branch and the next, so
                                    // edge0.Left is the colour copied. In the two branches where
                                    // it is edge0.P2, edge0.Right is copied.
                                    otherEdge.Right = edge0.Left;
                                }
                                else
                                {
                                    otherEdge.Left = edge0.Left;
                                }
                            }
                            Points.Remove(p);
                            // Neighbours left with fewer than two edges after the removals are
                            // removed as points too.
                            if (otherEdge.P1.Degree < 2)
                            {
                                Points.Remove(otherEdge.P1);
                            }
                            if (otherEdge.P2.Degree < 2)
                            {
                                Points.Remove(otherEdge.P2);
                                return;
                            }
                            else
                                return;
                        }
                    }
                    else
                    {
                        // No edge between the neighbours: edge0 is moved from the shared point
                        // onto edge1's far end. Then edge1 and p are removed, and edge0 is added
                        // to that far end's edge list.
                        edge0.P1 = edge1.P2;
                        edge0.P1.Edges = edge1.P2.Edges;
                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P1.Edges.Add(edge0);
                        return;
                    }
                }
            }
            else if (edge0.P1 == edge1.P2)
            {
                if (edge0.P2 != edge1.P1)
                {
                    Edge otherEdge = null;
                    idx = Edges.findEdge(edge0.P2, edge1.P1, out otherEdge);
                    if (idx != 0)
                    {
                        if (edge0.P2.Degree == 2 && edge1.P1.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P1);
                            return;
                        }
                        else
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            if (otherEdge.P1.Degree < 2 || otherEdge.P2.Degree < 2)
                            {
                                Edges.Remove(otherEdge);
                            }
                            else
                            {
                                if (idx == 1)
                                {
                                    otherEdge.Right = edge0.Left;
                                }
                                else
                                {
                                    otherEdge.Left = edge0.Left;
                                }
                            }
                            Points.Remove(p);
                            if (otherEdge.P1.Degree < 2)
                            {
                                Points.Remove(otherEdge.P1);
                            }
                            if (otherEdge.P2.Degree < 2)
                            {
                                Points.Remove(otherEdge.P2);
                                return;
                            }
                            else
                                return;
                        }
                    }
                    else
                    {
                        edge0.P1 = edge1.P1;
                        edge0.P1.Edges = edge1.P1.Edges;
                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P1.Edges.Add(edge0);
                        return;
                    }
                }
            }
            else if (edge0.P2 == edge1.P1)
            {
                if (edge0.P1 != edge1.P2)
                {
                    Edge otherEdge = null;
                    idx = Edges.findEdge(edge0.P1, edge1.P2, out otherEdge);
                    if (idx != 0)
                    {
                        if (edge0.P1.Degree == 2 && edge1.P2.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P2);
                            return;
                        }
                        else
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            if (otherEdge.P1.Degree < 2 || otherEdge.P2.Degree < 2)
                            {
                                Edges.Remove(otherEdge);
                            }
                            else
                            {
                                if (idx == 1)
                                {
                                    otherEdge.Right = edge0.Right;
                                }
                                else
                                {
                                    otherEdge.Left = edge0.Right;
                                }
                            }
                            Points.Remove(p);
                            if (otherEdge.P1.Degree < 2)
                            {
                                Points.Remove(otherEdge.P1);
                            }
                            if (otherEdge.P2.Degree < 2)
                            {
                                Points.Remove(otherEdge.P2);
                                return;
                            }
                            else
                                return;
                        }
                    }
                    else
                    {
                        edge0.P2 = edge1.P2;
                        edge0.P2.Edges = edge1.P2.Edges;
                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P2.Edges.Add(edge0);
                        return;
                    }
                }
            }
            else if (edge0.P2 == edge1.P2)
            {
                if (edge0.P1 != edge1.P1)
                {
                    Edge otherEdge = null;
                    idx = Edges.findEdge(edge0.P1, edge1.P1, out otherEdge);
                    if (idx != 0)
                    {
                        if (edge0.P1.Degree == 2 && edge1.P1.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P1);
                            return;
                        }
                        else
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            if (otherEdge.P1.Degree < 2 || otherEdge.P2.Degree < 2)
                            {
                                Edges.Remove(otherEdge);
                            }
                            else
                            {
                                if (idx == 1)
                                {
                                    otherEdge.Right = edge0.Right;
                                }
                                else
                                {
                                    otherEdge.Left = edge0.Right;
                                }
                            }
                            Points.Remove(p);
                            if (otherEdge.P1.Degree < 2)
                            {
                                Points.Remove(otherEdge.P1);
                            }
                            if (otherEdge.P2.Degree < 2)
                            {
                                Points.Remove(otherEdge.P2);
                                return;
                            }
                            else
                                return;
                        }
                    }
                    else
                    {
                        // Same stretch as in the first branch, this time moving edge0's P2 instead
                        // of its P1.
                        edge0.P2 = edge1.P1;
                        edge0.P2.Edges = edge1.P1.Edges;
                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P2.Edges.Add(edge0);
                    }
                }
            }
        }

        /// <summary>
        /// Collapses the edge between two linked points of degree two into one corner. p1 moves to
        /// the point CutTwoLines returns for their other edges, p2's other edge is attached to p1,
        /// and p2 and the edge between them are removed. Undo is pushed first and dropped again on
        /// each path that leaves the graph unchanged.
        /// </summary>
        public void MakePike()
        {
            if (selectedPoints.Count == 2)
            {
                graph.PushUndo("Make peak");
                Point p1 = selectedPoints[0];
                Point p2 = selectedPoints[1];

                if (p1.Degree != 2 || p2.Degree != 2)
                {
                    graph.DropLastUndo();
                    return;
                }

                Edge e1 = null;
                Edges.findEdge(p1, p2, out e1);
                if (e1 != null)
                {
                    //find the two connected edges
                    Edge e2 = null;
                    Edge e3 = null;
                    Edges.findOtherEdge(p1, p2, out e2);
                    Edges.findOtherEdge(p2, p1, out e3);
                    if (e2 != null && e3 != null)
                    {
                        // intersection point of the two lines, see GeometryHelper 
                        Point ip = GeometryHelper.CutTwoLines(e2.P1, e2.P2, e3.P1, e3.P2);
                        // change selected Point p1 as Cut Point
                        p1.X = ip.X;
                        p1.Y = ip.Y;
                        // change the Edges to the common Point
                        if (e3.P1 == p2)
                        {
                            e3.P1 = p1;
                            e3.P1.Edges = p2.Edges;
                            e3.P1.Edges.Add(e2);
                        }
                        else
                        {
                            e3.P2 = p1;
                            e3.P2.Edges = p2.Edges;
                            e3.P2.Edges.Add(e2);
                        }
                        // delete the point and the direct edge
                        Points.Remove(p2);
                        selectedPoints.Remove(p2);
                        Edges.Remove(e1);
                        return;
                    }
                    graph.DropLastUndo();
                }
                else
                {
                    graph.DropLastUndo();
                    return;
                }
            }
        }
    }
}
