/*
 * Intersects the edges of this graph with those of another graph and trims both, so that their
 * outlines meet at the crossing points. CutInside and Cut return at once when the two bounding
 * boxes do not overlap. Each method walks this graph's EdgeList by index while inserting split
 * pieces, moving the index back or forward so that no edge is skipped. Cut and CutBest then drop
 * edges whose Left and Right are equal. They hand end points of cut-off parts to the other graph's
 * Cutter.DeleteUnclosedPath, which prunes the dangling paths that remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Img4Dat
{
    class ColinearLinesException : Exception
    {
        public ColinearLinesException(string s) : base(s) { }
    }

    public class GraphCutter
    {
        private readonly Graph graph;
        internal GraphCutter(Graph graph)
        {
            this.graph = graph;
        }

        /// <summary>
        /// Read through the graph on each use, so the lists swapped in by Graph.Undo are the ones
        /// edited here.
        /// </summary>
        private PointList Points => graph.Points;

        private EdgeList Edges => graph.Edges;

        private Bounds Bounds => graph.Bounds;

        /// <summary>
        /// Removes the other graph's edges whose two ends both lie inside this graph, and splits
        /// crossing pairs where exactly one end is inside. A split adds the cut point to this
        /// graph's Points only. Both edges are cut at that point and their second halves are
        /// inserted right after them. Then idx1-- with break tests the shortened this-edge again
        /// against the other list from its start.
        /// </summary>
        public void CutInside(Graph other)
        {
            // Returns when the other graph has no edges or the boxes are apart, e.g. this Left 10
            // against the other's Right 5.
            if (other.Edges.Count == 0) return;
            if (Bounds.Left > other.Bounds.Right) return;
            if (Bounds.Right < other.Bounds.Left) return;
            if (Bounds.Top < other.Bounds.Bottom) return;
            if (Bounds.Bottom > other.Bounds.Top) return;
            for (int idx1 = 0; idx1 < Edges.Count; idx1++)
            {
                Edge thisEdge = Edges[idx1];
                for (int idx2 = 0; idx2 < other.Edges.Count; idx2++)
                {
                    Edge otherEdge = other.Edges[idx2];
                    bool p1Inside = otherEdge.P1.IsInside(graph);
                    bool p2Inside = otherEdge.P2.IsInside(graph);
                    if (p1Inside || p2Inside)
                    {
                        if (p1Inside && p2Inside)
                        {
                            other.Edges.Remove(otherEdge);
                            // Steps back so the edge that slid into idx2 after the removal is not
                            // skipped.
                            idx2--;
                            continue;
                        }

                        // Only Cut results of 1 or -1 split the pair; 0 and any other value leave
                        // it alone.
                        if (Math.Abs(thisEdge.Cut(otherEdge)) == 1)
                        {
                            Point cutPoint = thisEdge.CalcCutPoint(otherEdge);
                            Points.Add(cutPoint);
                            Edge thisEdge2 = SplitEdge(thisEdge, cutPoint);
                            Edge otherEdge2 = SplitEdge(otherEdge, cutPoint);
                            Edges.Insert(idx1 + 1, thisEdge2);
                            other.Edges.Insert(idx2 + 1, otherEdge2);
                            idx1--;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shortens e so it ends at p, and returns a new piece from p to e's old end with the same
        /// Left, Right and Hard. e is moved from the old end's edge list to p's list. The returned
        /// edge is added to no EdgeList here; the caller inserts it.
        /// </summary>
        private Edge SplitEdge(Edge e, Point p)
        {
            Edge edge = new Edge(p, e.P2,e.Left,e.Right,e.Hard);
            e.P2.Edges.Remove(e);
            e.P2 = p;
            p.Edges.Add(e);
            return edge;
        }
        
        /// <summary>
        /// Needs at least one edge in this graph, as Edges[0] picks the side to recolour. If its
        /// Left is 16, ccw is false, uncut edges get color on Left, and direction is its Right.
        /// Otherwise uncut edges get color on Right and direction is its Left. color starts at 16
        /// and afterwards carries the side value read from the last cut point.
        /// </summary>
        public void Cut(Graph otherGraph)
        {
            if (Bounds.Left > otherGraph.Bounds.Right) return;
            if (Bounds.Right < otherGraph.Bounds.Left) return;
            if (Bounds.Top < otherGraph.Bounds.Bottom) return;
            if (Bounds.Bottom > otherGraph.Bounds.Top) return;
            List<Edge> toBeDeletedEdges = new List<Edge>();
            List<Point> toBeDeletedPoints = new List<Point>();
            bool ccw = true;
            byte direction = Edges[0].Left;
            byte color = 16;
            int firstCutIdx = -1;
            if (Edges[0].Left == 16)
            {
                ccw = false;
                direction = Edges[0].Right;
            }

            for (int edgeIdx = 0; edgeIdx < Edges.Count; edgeIdx++)
            {
                Edge thisEdge = Edges[edgeIdx];

                // Cut points are ordered by distance from P1, so the pieces follow the edge.
                // ToList runs findAllCuts completely before the loop below adds edges to
                // otherGraph.Edges, so the new pieces are not tested against this edge.
                var cutPoints = findAllCuts(ccw, thisEdge, otherGraph).OrderBy(x => thisEdge.P1.Dist(x.CutPoint)).ToList();
                if (cutPoints.Count == 0)
                {
                    if (ccw)
                    {
                        thisEdge.Right = color;
                    }
                    else
                    {
                        thisEdge.Left = color;
                    }
                }
                else
                {

                    // Remembers the first edge that was cut; edges up to it are recoloured after
                    // the loop with the value color holds at the end, which carries the colouring
                    // around the closed outline.
                    if (firstCutIdx == -1) firstCutIdx = edgeIdx;

                    Point p1 = thisEdge.P1;
                    foreach (var cutData in cutPoints)
                    {
                        Point p2 = cutData.CutPoint;
                        Points.Add(p2);


                        if (cutData.CutDirection == -1)
                        {
                            // Each piece runs from the previous cut point (the first one from P1)
                            // to p2 and is inserted at edgeIdx, in front of thisEdge. Pieces with
                            // direction -1 take the sides stored on their start point. The others
                            // get direction on both sides, so the Left == Right cleanup below
                            // removes them.
                            Edges.Insert(edgeIdx, new Edge(p1, p2,p1.left , p1.right, true));
                        }
                        else
                        {
                            Edges.Insert(edgeIdx, new Edge(p1, p2, direction, direction, true));
                        }

                        p1 = p2;
                        if (ccw)
                        {
                            color = p2.right;
                        }
                        else
                        {
                            color = p2.left;
                        }

                        Edge otherEdge = cutData.OtherEdge;
                        // For 1, the other edge keeps its part from P1 to p2, and a new part from
                        // p2 to its old P2 is queued for deletion. For -1, it keeps the part from
                        // p2 to P2, and the new part from its old P1 to p2 is queued. If the edge
                        // itself was queued by an earlier cut, it is taken out, and only the new
                        // piece stays queued.
                        if (cutData.CutDirection == 1)
                        {
                            Edge otherEdgeNew2 = new Edge(p2, otherEdge.P2, otherEdge.Left, otherEdge.Right, true);
                            otherGraph.Edges.Add(otherEdgeNew2);
                            if (toBeDeletedEdges.Contains(otherEdge)) toBeDeletedEdges.Remove(otherEdge);
                            toBeDeletedEdges.Add(otherEdgeNew2);
                            otherEdge.P2.Edges.Remove(otherEdge);
                            otherEdge.P2 = p2;
                            p2.Edges.Add(otherEdge);
                        }
                        else
                        {
                            Edge otherEdgeNew1 = new Edge(otherEdge.P1, p2, otherEdge.Left, otherEdge.Right, true);
                            otherGraph.Edges.Add(otherEdgeNew1);
                            if (toBeDeletedEdges.Contains(otherEdge)) toBeDeletedEdges.Remove(otherEdge);
                            toBeDeletedEdges.Add(otherEdgeNew1);
                            otherEdge.P1.Edges.Remove(otherEdge);
                            otherEdge.P1 = p2;
                            p2.Edges.Add(otherEdge);
                        }

                        // Each insertion moved thisEdge one slot on, and this keeps edgeIdx on it.
                        // E.g. thisEdge at 3 with two cuts ends at 5, and the loop goes on at 6.
                        edgeIdx++;
                    }
                    // thisEdge becomes the last piece: it now starts at the last cut point and
                    // takes that point's sides.
                    thisEdge.P1.Edges.Remove(thisEdge);
                    thisEdge.P1 = p1;
                    thisEdge.Left = p1.left;
                    thisEdge.Right = p1.right;
                    p1.Edges.Add(thisEdge);
                }

                // Writes the whole current edge list after every pass to a file named path plus
                // the current index, relative to the current directory.
                GraphFile.SaveEdges(graph, "path" + edgeIdx + ".dat");
            }
            if (firstCutIdx > -1)
            {
                // The edges lying before the first cut edge, plus the first piece at firstCutIdx,
                // got the value color had back then (16 at the start). They now take the value
                // reached after the last edge.
                for (int j = 0; j <= firstCutIdx; j++)
                {
                    // A first cut piece with direction on both sides is left so the cleanup drops it.
                    if (j == firstCutIdx && Edges[j].Left == direction && Edges[j].Right == direction) continue;
                    if (ccw)
                    {
                        Edges[j].Right = color;
                    }
                    else
                    {
                        Edges[j].Left = color;
                    }
                }
            }
            // ToList takes a snapshot, so edges can be removed while iterating.
            foreach (Edge e in Edges.ToList())
            {
                if (e.Left == e.Right)
                {
                    Edges.Remove(e);
                }
            }
            // Queued pieces leave the other graph, and both of their end points are collected for
            // pruning; the same point may be collected more than once.
            foreach (Edge edge in toBeDeletedEdges)
            {
                otherGraph.Edges.Remove(edge);
                toBeDeletedPoints.Add(edge.P1);
                toBeDeletedPoints.Add(edge.P2);
            }

            // The sort keys are read once. Pruning can lower Degree of later points, and
            // DeleteUnclosedPath checks Degree again when it reaches each one.
            toBeDeletedPoints = toBeDeletedPoints.OrderBy(x => x.Degree).ToList();
            foreach (Point p in toBeDeletedPoints)
            {
                otherGraph.Cutter.DeleteUnclosedPath(p);
            }
        }

        /// <summary>
        /// Yields one CutProperties for each edge of the given graph that Cut reports as 1 or -1,
        /// and skips 0 or any other value. The parameter graph hides the field, so here it is the
        /// other graph. The cut point's left and right are taken from this edge and the other edge.
        /// In ccw mode the direction is flipped, 1 to -1 and -1 to 1, before it is returned. As an
        /// iterator, it runs only when enumerated.
        /// </summary>
        IEnumerable<CutProperties> findAllCuts(bool isCCW, Edge edge, Graph graph)
        {
            for (var edgeIdx = 0; edgeIdx < graph.Edges.Count; edgeIdx++)
            {
                Edge otherEdge = graph.Edges[edgeIdx];
                int cutDirection = edge.Cut(otherEdge);
                if (cutDirection == 0) continue;

                if (cutDirection == 1)
                {

                    Point cutPoint = edge.CalcCutPoint(otherEdge);
                    if (isCCW)
                    {
                        cutPoint.left = edge.Left;
                        cutPoint.right = otherEdge.Left;
                        cutDirection = -1;
                    }
                    else
                    {
                        cutPoint.left = otherEdge.Left;
                        cutPoint.right = edge.Right;
                    }

                    yield return new CutProperties(otherEdge, cutPoint, cutDirection);
                }
                else if (cutDirection == -1)
                {
                    Point cutPoint = edge.CalcCutPoint(otherEdge);
                    if (isCCW)
                    {
                        cutPoint.left = edge.Left;
                        cutPoint.right = otherEdge.Right;
                        cutDirection = 1;
                    }
                    else
                    {
                        cutPoint.left = otherEdge.Right;
                        cutPoint.right = edge.Right;
                    }

                    yield return new CutProperties(otherEdge, cutPoint, cutDirection);
                }
            }
        }

        /// <summary>
        /// Like Cut but without the box test. For each edge of this graph it splits at the first
        /// crossing edge of the other graph and recolours both sides from the two edges. It inserts
        /// the second halves right after the originals and tests the shortened edge again. Needs at
        /// least one edge in this graph for the Edges[0] test. Afterwards both graphs lose edges
        /// with equal sides, and the queued points are pruned in ascending Degree.
        /// </summary>
        public void CutBest(Graph other)
        {
            List<Point> toBeDeleted = new List<Point>();
            bool ccw = true;
            if (Edges[0].Left == 16)
            {
                ccw = false;
            }
            for (int i = 0; i < Edges.Count; i++)
            {
                Edge e1 = Edges[i];
                for (int j = 0; j < other.Edges.Count; j++)
                {
                    Edge e2 = other.Edges[j];
                    int direction2 = e1.Cut(e2);
                    if (direction2 == 0) continue;
                    if (direction2 == 1)
                    {
                        Point p1 = e1.CalcCutPoint(e2);
                        Points.Add(p1);
                        if (!ccw)
                        {
                            // Clockwise, direction 1: the first half of e1 gets e2.Right as Left
                            // and the second half gets e2.Left. The other graph's new piece gets
                            // e1.Right on both sides, so the cleanup below deletes it. e2's old
                            // end point is queued for pruning.
                            Edges.Insert(i + 1, new Edge(p1, e1.P2, e2.Left, e1.Right, true));
                            e1.P2.Edges.Remove(e1);
                            e1.P2 = p1;
                            e1.Left = e2.Right;
                            p1.Edges.Add(e1);
                            other.Edges.Insert(j + 1, new Edge(p1, e2.P2, e1.Right, e1.Right, true));
                            toBeDeleted.Add(e2.P2);
                            e2.P2.Edges.Remove(e2);
                            e2.P2 = p1;
                            p1.Edges.Add(e2);
                        }
                        else
                        {
                            // Counter-clockwise, direction 1: e1's first half takes e2.Right and
                            // the second half e2.Left on the Right side. The shortened e2 gets
                            // e1.Left on both sides and is removed by the cleanup. The new piece
                            // from p1 to e2's old end keeps e2's sides, and e2.P1 is queued.
                            Edges.Insert(i + 1, new Edge(p1, e1.P2, e1.Left, e2.Left, true));
                            e1.P2.Edges.Remove(e1);
                            e1.P2 = p1;
                            e1.Right = e2.Right;
                            p1.Edges.Add(e1);
                            other.Edges.Insert(j + 1, new Edge(p1, e2.P2, e2.Left, e2.Right, true));
                            e2.P2.Edges.Remove(e2);
                            e2.P2 = p1;
                            e2.Left = e1.Left; 
                            e2.Right = e1.Left; 
                            toBeDeleted.Add(e2.P1);
                            p1.Edges.Add(e2);
                        }

                        // Steps back so the shortened e1, still at i, is tested again against the
                        // other graph from its first edge.
                        i--;

                        break;
                    }

                    if (direction2 == -1)
                    {
                        Point p1 = e1.CalcCutPoint(e2);
                        Points.Add(p1);
                        // Direction -1 swaps the roles. Clockwise, it now gives the shortened e2
                        // equal sides and queues e2.P1. Counter-clockwise, it gives the new piece
                        // from p1 equal sides and queues e2's old end.
                        if (!ccw)
                        {
                            Edges.Insert(i + 1, new Edge(p1, e1.P2, e2.Right, e1.Right, true));
                            e1.P2.Edges.Remove(e1);
                            e1.P2 = p1;
                            e1.Left = e2.Left;
                            p1.Edges.Add(e1);
                            other.Edges.Insert(j + 1, new Edge(p1, e2.P2, e2.Left, e2.Right, true));
                            e2.P2.Edges.Remove(e2);
                            e2.P2 = p1;
                            e2.Left = e1.Right;
                            e2.Right = e1.Right;
                            toBeDeleted.Add(e2.P1);
                            p1.Edges.Add(e2);
                        }
                        else
                        {
                            Edges.Insert(i + 1, new Edge(p1, e1.P2, e1.Left, e2.Right, true));
                            e1.P2.Edges.Remove(e1);
                            e1.P2 = p1;
                            e1.Right = e2.Left;
                            p1.Edges.Add(e1);
                            other.Edges.Insert(j + 1, new Edge(p1, e2.P2, e1.Left, e1.Left, true));
                            toBeDeleted.Add(e2.P2);
                            e2.P2.Edges.Remove(e2);
                            e2.P2 = p1;
                            p1.Edges.Add(e2);
                        }

                        i--;
                        break;
                    }
                }
            }
            foreach (Edge e in other.Edges.ToList())
            {
                if (e.Left == e.Right)
                {
                    other.Edges.Remove(e);
                }
            }
            foreach (Edge e in Edges.ToList())
            {
                if (e.Left == e.Right)
                {
                    Edges.Remove(e);
                }
            }
            // Low-Degree points are pruned first, with the order fixed from the Degree values at
            // this moment.
            toBeDeleted = toBeDeleted.OrderBy(x => x.Degree).ToList();
            foreach (Point p in toBeDeleted)
            {
                other.Cutter.DeleteUnclosedPath(p);
            }
        }

        /// <summary>
        /// Removes the only edge of a point that has one edge, then follows the path while the next
        /// point is also left with one edge. Points stay in Points. The recursion ends only if
        /// removing an edge lowers Degree of its end points.
        /// </summary>
        internal void DeleteUnclosedPath(Point p)
        {
            if (p.Degree == 1)
            {
                Edge e = p.Edges[0];
                Edges.Remove(e);
                if (e.P1.Degree == 1) DeleteUnclosedPath(e.P1);
                if (e.P2.Degree == 1) DeleteUnclosedPath(e.P2);
            }
        }
    }

    /// <summary>
    /// One crossing found by findAllCuts. In Cut, CutDirection 1 means the other edge keeps its
    /// part up to CutPoint, and -1 means it keeps the part from CutPoint on. A -1 piece of this
    /// edge takes its sides from its start point.
    /// </summary>
    class CutProperties
    {
        public Edge OtherEdge { get; set; }
        public Point CutPoint { get; set; } 

        public int CutDirection { get; set; }

        public CutProperties(Edge otherEdge, Point cutPoint, int dir)
        {
            OtherEdge = otherEdge;
            CutPoint = cutPoint;
            CutDirection = dir;
        }
    }
}
