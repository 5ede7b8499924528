/*
 * Holds an editable graph of points and edges and provides the edits a drawing tool uses on it:
 * picking points by click or rectangle in scaled screen coordinates, reshaping the selection
 * (merge, delete, split, align to a line or circle, curve fit, sharp corner), painting, saving,
 * and cutting one graph against another. Points and Edges are the shared lists that every edit
 * changes, and selectedPoints supplies the input for the selection edits. Most selection edits
 * push an Undo entry holding the current lists before they change anything, and some pop it again
 * when a later check fails. Circle centres come from averaging circumcentres of point triples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Reflection;


namespace Img4Dat
{
    public class Graph
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read through from Points on every access, so it follows the current point set. CutInside
        /// and Cut compare two graphs' Bounds to return early when the boxes do not overlap.
        /// </summary>
        public Bounds Bounds { get { return Points.Bounds; } }

        /// <summary>
        /// Public and reassigned by Undo, so a reference to this list taken before an Undo call
        /// keeps pointing at the list that was replaced.
        /// </summary>
        public PointList Points = new PointList();
        public EdgeList Edges = new EdgeList();
        /// <summary>
        /// Order of insertion matters: MergeSelectedPoints keeps the first entry, MakePike and
        /// SelectAllPointsBetweenTwoPoints read entries 0 and 1, and PutPointsOnLine uses the first
        /// and last entries as the line's ends.
        /// </summary>
        private PointList selectedPoints = new PointList();
        /// <summary>
        /// Used as a stack: edits append an entry, Undo restores from the last entry and removes
        /// it, and failed edits remove the entry they just added.
        /// </summary>
        List<Undo> undo = new List<Undo>();

        /// <summary>
        /// Brushes that Paint picks by a point's Degree, with bSelected for selected points.
        /// </summary>
        private Brush bSingle = new SolidBrush(Color.Blue);
        private Brush bDouble = new SolidBrush(Color.Red);
        private Brush bTriple = new SolidBrush(Color.Purple);
        private Brush bQuad = new SolidBrush(Color.DarkRed);
        private Brush bMulti = new SolidBrush(Color.Blue);
        private Brush bSelected = new SolidBrush(Color.Green);


        /// <summary>
        /// Hit-tests one click against every point. A point's screen position is X*scale - scale/2,
        /// the same mapping Paint uses for edge ends, and a hit needs both axis distances below 3
        /// pixels, so the hit area is a square. Example: scale 4, P.X 10 gives 38; a click at x 40
        /// is 2 away and hits. Every point inside the square toggles, so stacked points all change
        /// state together.
        /// </summary>
        public void SetSelectedPointByKoor(int x, int y, System.Windows.Forms.Keys ModifierKeys, double scale)
        {
            // Compared by equality, so Control together with another modifier counts as no Control
            // and clears the selection.
            if (ModifierKeys != System.Windows.Forms.Keys.Control)
            {
                selectedPoints.Clear();
            }

            foreach (Point P in this.Points)
            {
                if (Math.Abs((float)(P.X * scale - scale / 2) - x) < 3 && Math.Abs((float)(P.Y * scale - scale / 2) - y) < 3)
                {
                    // With Control held a second click on a selected point deselects it; without
                    // Control the selection was just cleared, so the hit point is added.
                    if (selectedPoints.Contains(P))
                        selectedPoints.Remove(P);
                    else
                        selectedPoints.Add(P);
                }
            }
        }

        /// <summary>
        /// Adds every point whose screen position lies strictly inside rect; points exactly on the
        /// border are left out. Unlike a click it never deselects, and without Control the old
        /// selection is dropped first. The tests treat Top as the smaller screen y, as Windows
        /// Forms rectangles do.
        /// </summary>
        public void SetSelectedPointByRect(Rectangle rect, System.Windows.Forms.Keys ModifierKeys, double scale)
        {
            if (ModifierKeys != System.Windows.Forms.Keys.Control)
            {
                selectedPoints.Clear();
            }

            foreach (var P in this.Points)
            {
                if (P.X * scale - scale / 2 > rect.Left && P.X * scale - scale / 2 < rect.Right &&
                    P.Y * scale - scale / 2 < rect.Bottom && P.Y * scale - scale / 2 > rect.Top)
                {
                    // Guards against duplicates when Control extends an existing selection.
                    if (!selectedPoints.Contains(P))
                        selectedPoints.Add(P);
                }
            }
        }

        /// <summary>
        /// Only points with Degree of 2 are removed, each bridged by RemovePointWithTwoEdges. All others
        /// are skipped without notice. Sorting by Degree is stable and does not change which points
        /// qualify.
        /// </summary>
        private void deletePoints(IList<Point> Points)
        {
            // OrderBy reads the whole list before the first point is yielded, and Degree is tested
            // again when each point is reached, so removals made for earlier points can change
            // whether a later point still has Degree 2.
            foreach (var point in Points.OrderBy(o => o.Degree))
            {
                if (point.Degree == 2)
                {
                    RemovePointWithTwoEdges(point);
                }
            }
        }

        /// <summary>
        /// Walks the ring that contains selectedPoints[0] and returns its points in walk order.
        /// From each point findEdge or findOtherEdge supplies an edge plus a code; with code 1 the
        /// walk moves to the edge's P2, with code 2 to its P1, and any other code ends with null.
        /// The walk stops when the next point would be the start point. Example: triangle A-B-C
        /// starting at A collects A, B, C and then stops because the next point is A. At most
        /// Edges.Count steps are taken.
        /// </summary>
        private List<Point> findClosedPathFromPoint(Point p)
        {
            var lastPoints = new List<Point>();
            var visited = new List<Edge>();

            var point = selectedPoints[0];
            Point lastPoint = null;
            lastPoints.Add(selectedPoints[0]);
            Edge lastEdge = null;

            int i = Edges.findEdge(point, out lastEdge);

            for (int j = 0; j < Edges.Count; j++)
            {
                if (i == 0)
                {
                    return null;
                }

                visited.Add(lastEdge);


                if (i == 1)
                {
                    if (lastEdge.P2 == selectedPoints[0])
                    {
                        break;
                    }
                    lastPoints.Add(lastEdge.P2);

                    lastPoint = point;
                    point = lastEdge.P2;
                }
                else if (i == 2)
                {
                    if (lastEdge.P1 == selectedPoints[0])
                    {
                        break;
                    }
                    lastPoints.Add(lastEdge.P1);

                    lastPoint = point;
                    point = lastEdge.P1;

                }
                else
                {
                    return null;
                }

                // lastPoint is passed so the next edge chosen is not the one just walked back
                // toward the previous point.
                i = Edges.findOtherEdge(point, lastPoint, out lastEdge);
            }

            return lastPoints;
        }


        #region egdge manipulations

        /// <summary>
        /// Returns the cross product of the vectors a→b and b→c, not an angle: positive for a turn
        /// to the left in a y-up frame, negative to the right, zero when the three points are on
        /// one line. Example: a (0,0), b (1,0), c (1,1) gives 1*1 - 0*0 = 1.
        /// </summary>
        public double calcAngle(Point a, Point b, Point c)
        {
            var vector1 = new Point(b.X - a.X, b.Y - a.Y);
            var vector2 = new Point(c.X - b.X, c.Y - b.Y);

            return vector1.X * vector2.Y - vector1.Y * vector2.X;
        }

        /// <summary>
        /// Replaces the inner points of an ordered open chain with points on one arc between its
        /// two ends. Turn signs vote on the direction, the centre is the mean of the circumcentres
        /// of (first, inner point, last), and the radius is the mean distance of all chain points
        /// to that centre. The signed sweep from CalcTheta is split into elements - 1 steps. At
        /// least three points are needed because indexes 0 to 2 are read, and a collinear triple
        /// makes calcMiddleOfOuterCircle throw, which CreateCircle catches.
        /// </summary>
        private void createCircleSegment(IList<Point> currentPoints, int elements)
        {
            int segmentCount = currentPoints.Count;

            double thetaX = 0;
            double thetaY = 0;

            int count = 0;

            var point0 = currentPoints[0];
            var point1 = currentPoints[1];
            var point2 = currentPoints[2];

            // Signed vote over all consecutive triples. Straight triples give 0 and do not vote,
            // and a tie or all-straight chain leaves the sum at 0, which selects the clockwise
            // direction.
            double isCCW = 0;

            for (int i = 0; i < segmentCount - 2; i++)
            {
                var CCW = calcAngle(currentPoints[i], currentPoints[i + 1],currentPoints[i + 2]);

                if (CCW < 0)
                    isCCW--;
                else  if (CCW > 0)
                    isCCW++;
            }

            bool cCW = isCCW > 0;

            // From here point2 is the chain's last point; the value read from index 2 above is
            // only a starting value.
            point2 = currentPoints.Last();

            // Each inner point forms a circle with the two ends, and these centres are averaged.
            // Example: chain (0,0), (1,1), (2,0) has one inner point, centre (1,0), and every
            // point is at distance 1, so r = 1.
            for (int i = 1; i < segmentCount - 1; i++)
            {
                point1 = currentPoints[i];
                var circleMid = calcMiddleOfOuterCircle(point0, point1, point2);

                thetaX += circleMid.X;
                thetaY += circleMid.Y;
                count++;
            }

            Point midPoint = new Point(thetaX / count, thetaY / count);
            

            double r = calcRadius(midPoint, currentPoints);

            var startAngle = Math.Atan2(point0.Y - midPoint.Y, point0.X - midPoint.X);
            var endAngle = Math.Atan2(point2.Y - midPoint.Y, point2.X - midPoint.X);

            log.DebugFormat("CCW {0} start {1} end {2}", cCW, startAngle, endAngle);

            // Atan2 returns values in (-π, π]; adding 2π to negatives maps both angles into [0,
            // 2π), the range CalcTheta compares in.
            if (startAngle < 0) startAngle += Math.PI * 2;
            if (endAngle < 0) endAngle += Math.PI * 2;

            var theta = CalcTheta(startAngle, endAngle, cCW);

            log.DebugFormat("theta {0}", theta);

            // Turns the total sweep into the step between neighbouring points. Example: a sweep of
            // π with elements 5 gives steps of π/4, and the first inner point sits at startAngle +
            // π/4.
            theta /= (elements - 1);

            double a = startAngle + theta;

            // With a different point count the inner points are deleted, which bridges the two
            // ends with one edge, and elements - 2 new points are inserted on that edge. With the
            // same count the existing inner points are just moved, so their edges stay in place.
            if (elements != segmentCount)
            {
                
                IList<Point> toDelete = new List<Point>();
                for (int i = 1; i < segmentCount - 1; i++)
                {
                    toDelete.Add(currentPoints[i]);
                }
                deletePoints(toDelete);


                Edge lastEdge = null;
                int direction = Edges.findEdge(currentPoints[0], currentPoints[segmentCount - 1], out lastEdge);

                // With code 1 the same edge is split again each time: P1→P2 becomes P1→q1, q1→q2,
                // q2→P2. Otherwise the returned piece, which still starts at P1, is split next,
                // giving P1→q2, q2→q1, q1→P2. The angle a advances by theta after each insert.
                for (int i = 1; i < elements - 1; i++)
                {
                    if (direction == 1)
                    {
                        AddPointBetweenTwoConnectedPoints(lastEdge, new Point((midPoint.X + r * Math.Cos(a )), (midPoint.Y + r * Math.Sin(a ))));
                    }
                    else
                    {
                        lastEdge = AddPointBetweenTwoConnectedPoints(lastEdge, new Point((midPoint.X + r * Math.Cos(a )), (midPoint.Y + r * Math.Sin(a ))));
                    }

                    a += theta;
                }
            }
            else
            {
                for (int i = 1; i < segmentCount - 1; i++)
                {
                    currentPoints[i].X = (midPoint.X + r * Math.Cos(a ));
                    currentPoints[i].Y = (midPoint.Y + r * Math.Sin(a ));

                    a += theta;
                }
            }
        }

        /// <summary>
        /// Returns the signed angle swept from startAngle to endAngle, both expected in [0, 2π):
        /// positive when CCW, negative otherwise. Example: CCW from 3π/2 to π/2 takes the wrapping
        /// branch, (2π - 3π/2) + π/2 = π. Clockwise from π/2 to 3π/2 gives -(π/2 + 2π - 3π/2) = -π.
        /// Equal angles give 0 for CCW but -2π clockwise, a full turn.
        /// </summary>
        public double CalcTheta(double startAngle, double endAngle, bool CCW)
        {
            double theta;
            if (CCW)
            {
                if (startAngle <= endAngle)
                {
                    theta = endAngle - startAngle;
                }
                else
                {
                    theta = (2 * Math.PI - startAngle) + (endAngle);
                }
            }
            else
            {
                if (startAngle <= endAngle)
                {
                    theta = -((startAngle) + (2 * Math.PI - endAngle));
                }
                else
                {
                    theta = -((startAngle) - (endAngle));
                }
            }
            return theta;
        }

        /// <summary>
        /// Moves the first selected point to the centroid of the whole selection and hands the rest
        /// to deletePoints. The centroid is summed before anything is removed, so it includes every
        /// selected point. Example: (0,0), (2,0) and (4,3) sum to (6,3), divided by 3 gives (2,1).
        /// Nothing happens for fewer than two selected points.
        /// </summary>
        public void MergeSelectedPoints()
        {
            if (selectedPoints.Count > 1)
            {
                log.DebugFormat("Merge Points");
                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                double count = selectedPoints.Count;
                double x = 0;
                double y = 0;
                foreach (var p in selectedPoints)
                {
                    x += p.X;
                    y += p.Y;
                }

                Point p0 = selectedPoints[0];

                // p0 leaves the list so deletePoints cannot remove the point that survives the
                // merge.
                selectedPoints.Remove(p0);

                // deletePoints only removes points whose Degree is 2. Other selected points stay where
                // they are.
                deletePoints(selectedPoints);

                p0.X = x / count;
                p0.Y = y / count;

                // Points kept by deletePoints are dropped from the selection as well.
                selectedPoints.Clear();
            }
        }

        /// <summary>
        /// Removes the selected points through deletePoints and empties the selection; an empty
        /// selection pushes no undo entry.
        /// </summary>
        public void DeleteSelectedPoints()
        {
            if (selectedPoints.Any())
            {
                log.DebugFormat("Delete Points");
                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                deletePoints(selectedPoints);

                selectedPoints.Clear();
            }
        }

        /// <summary>
        /// Needs exactly two selected points joined by an edge; the midpoint of that edge is
        /// inserted, splitting it in two. The undo entry is pushed only once the edge is found, but
        /// the selection is cleared in both cases. Example: an edge from (0,0) to (4,2) gets a new
        /// point at (2,1).
        /// </summary>
        public void AddPointBetweenTwoSelectedPoints()
        {
            if (selectedPoints.Count == 2)
            {
                log.DebugFormat("Add Point");

                Edge edge = null;
                int i = Edges.findEdge(selectedPoints[0], selectedPoints[1], out edge);

                if (i != 0)
                {
                    undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                    Point middle = new Point((edge.P1.X + edge.P2.X) / 2, (edge.P1.Y + edge.P2.Y) / 2);

                    AddPointBetweenTwoConnectedPoints(edge, middle);
                }
                selectedPoints.Clear();
            }
        }

        /// <summary>
        /// Adds p to Points and splits edge at p: a new edge runs from the old P1 to p with the
        /// same colours and Hard set, and the existing edge now starts at p. The existing edge is
        /// moved from the old P1's edge list to p's list. Returns the new P1→p piece, which callers
        /// split further when they insert several points in a row.
        /// </summary>
        private Edge AddPointBetweenTwoConnectedPoints(Edge edge, Point p)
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
        /// Needs one selected point of Degree 2 on a closed ring. The centre is the mean
        /// circumcentre over all point triples of the ring, the radius the mean distance to it. The
        /// ring's points are removed together with the edge at index 0 of each point's list, and a
        /// regular polygon of count points is built from angle 0, closed by a last edge. Example:
        /// corners (±1,±1) give centre (0,0) and r = √2, so with elements -1 four points follow at
        /// (√2,0), (0,√2) and so on.
        /// </summary>
        private void replaceCircle(int elements)
        {
            if (selectedPoints[0].Degree == 2)
            {
                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                List<Point> center = findClosedPathFromPoint(selectedPoints[0]);

                if (center == null)
                {
                    // No ring was found, so the entry pushed above is taken back and the graph is
                    // unchanged.
                    undo.Remove(undo.Last());
                    return;
                }

                var count = center.Count;

                double thetaX = 0;
                double thetaY = 0;

                int pergon = 0;

                // Visits every triple i < j < k once, n(n-1)(n-2)/6 of them: a ring of 6 points
                // gives 20 circumcentres to average.
                for (int i = 0; i < count - 2; i++)
                {
                    for (int j = i + 1; j < count - 1; j++)
                    {
                        for (int k = j + 1; k < count; k++)
                        {
                            Point middleA = center[i];
                            Point middleB = center[j];
                            Point middleC = center[k];

                            Point middleOfOuterCircle;
                            try
                            {
                                middleOfOuterCircle = calcMiddleOfOuterCircle(middleA, middleB, middleC);
                            }
                            catch (NotImplementedException)
                            {
                                // Three points on one line have no circle; this triple is skipped.
                                continue;
                            }

                            thetaX += middleOfOuterCircle.X;
                            thetaY += middleOfOuterCircle.Y;
                            pergon++;
                        }
                    }
                }

                Point middle = new Point(thetaX / pergon, thetaY / pergon);

                double r = calcRadius(middle, center);

                {
                    // Colours are read from the ring's first edge before the loop below removes
                    // edges, and every new edge gets them.
                    byte left = center[0].Edges[0].Left;
                    byte right = center[0].Edges[0].Right;

                    for (int i = 0; i < count; i++)
                    {
                        Points.Remove(center[i]);
                        Edges.Remove(center[i].Edges[0]);
                    }

                    // elements of -1 keeps the ring's size; otherwise the new polygon has exactly
                    // elements points. Example: 8 points give theta = π/4.
                    if (elements != -1)
                        count = elements;
                    double theta = 2 * Math.PI / count;
                
                    Point p;
                    double alpha = 0;

                    Point first = null;
                    Point last = null;


                    for (int i = 0; i < count; i++)
                    {
                        p = new Point(middle.X + r * Math.Cos(alpha), middle.Y + r * Math.Sin(alpha));
                        Points.Add(p);

                        if (i == 0)
                        {
                            first = p;
                        }
                        else
                        {
                            Edge edge = new Edge(last, p, left, right, true);
                            Edges.Add(edge);
                        }
                        last = p;
                        alpha += theta;
                    }

                    // Joins the last generated point back to the first one, closing the polygon.
                    Edge lastEdge = new Edge(last, first, left, right, true);
                    Edges.Add(lastEdge);
                }
            }
        }

        /// <summary>
        /// Removes a point with exactly two edges. The four branches cover the four ways the two
        /// edges can share their endpoint. Two edges that join the same pair of points are left
        /// unchanged. When the two neighbours are themselves joined, the three form a triangle: if
        /// both neighbours also have Degree of 2, the whole triangle is removed; otherwise only the two
        /// edges go. When the neighbours are not joined, edge0 is stretched over to the far end of
        /// edge1 and edge1 is dropped.
        /// </summary>
        private void RemovePointWithTwoEdges(Point p)
        {
            int i;
            var edge0 = p.Edges[0];
            var edge1 = p.Edges[1];
            Edge otherEdge;

            // Here the shared end is p as edge0.P1 and edge1.P1, so the far ends are edge0.P2 and
            // edge1.P2.
            if (edge0.P1 == edge1.P1)
            {
                // Two edges between the same two points leave nothing to bridge, so this case is
                // skipped.
                if (edge0.P2 != edge1.P2)
                {
                    otherEdge = null;
                    i = Edges.findEdge(edge0.P2, edge1.P2, out otherEdge);

                    if (i != 0)
                    {
                        if (edge0.P2.Degree == 2 && edge1.P2.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P2);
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
                                // The edge between the two neighbours now stands alone for the
                                // removed triangle corner, and it takes the colour of edge0's left
                                // side on the side selected by the code i from findEdge.
                                if (i == 1)
                                    otherEdge.Right = edge0.Left;
                                else
                                    otherEdge.Left = edge0.Left;
                            }
                            Points.Remove(p);
                            // Neighbours left with Degree below 2 are removed too, so no loose points
                            // remain.
                            if (otherEdge.P1.Degree < 2)
                                Points.Remove(otherEdge.P1);
                            if (otherEdge.P2.Degree < 2)
                                Points.Remove(otherEdge.P2);

                        }
                    }
                    else
                    {
                        // No edge joins the neighbours, so edge0 is stretched from p to edge1's
                        // far end and edge1 goes away.
                        edge0.P1 = edge1.P2;
                        edge0.P1.Edges = edge1.P2.Edges;

                        Edges.Remove(edge1);
                        Points.Remove(p);
                        // edge0 is registered at its new end so that end's Degree counts it.
                        edge0.P1.Edges.Add(edge0);

                    }
                }
            }
            else if (edge0.P1 == edge1.P2)
            {
                if (edge0.P2 != edge1.P1)
                {
                    otherEdge = null;
                    i = Edges.findEdge(edge0.P2, edge1.P1, out otherEdge);
                    if (i != 0)
                    {
                        if (edge0.P2.Degree == 2 && edge1.P1.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P1);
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
                                if (i == 1)
                                    otherEdge.Right = edge0.Left;
                                else
                                    otherEdge.Left = edge0.Left;
                            }
                            Points.Remove(p);
                            if (otherEdge.P1.Degree < 2)
                                Points.Remove(otherEdge.P1);
                            if (otherEdge.P2.Degree < 2)
                                Points.Remove(otherEdge.P2);
                        }
                    }
                    else
                    {
                        edge0.P1 = edge1.P1;
                        edge0.P1.Edges = edge1.P1.Edges;

                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P1.Edges.Add(edge0);
                    }
                }
            }
            else if (edge0.P2 == edge1.P1)
            {
                if (edge0.P1 != edge1.P2)
                {
                    otherEdge = null;
                    i = Edges.findEdge(edge0.P1, edge1.P2, out otherEdge);

                    if (i != 0)
                    {
                        if (edge0.P1.Degree == 2 && edge1.P2.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P2);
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
                                if (i == 1)
                                    otherEdge.Right = edge0.Right;
                                else
                                    otherEdge.Left = edge0.Right;
                            }
                            Points.Remove(p);
                            if (otherEdge.P1.Degree < 2)
                                Points.Remove(otherEdge.P1);
                            if (otherEdge.P2.Degree < 2)
                                Points.Remove(otherEdge.P2);
                        }
                    }
                    else
                    {
                        edge0.P2 = edge1.P2;
                        edge0.P2.Edges = edge1.P2.Edges;

                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P2.Edges.Add(edge0);
                    }
                }
            }
            else if (edge0.P2 == edge1.P2)
            {
                if (edge0.P1 != edge1.P1)
                {
                    otherEdge = null;
                    i = Edges.findEdge(edge0.P1, edge1.P1, out otherEdge);

                    if (i != 0)
                    {
                        if (edge0.P1.Degree == 2 && edge1.P1.Degree == 2)
                        {
                            Edges.Remove(edge0);
                            Edges.Remove(edge1);
                            Edges.Remove(otherEdge);
                            Points.Remove(edge0.P1);
                            Points.Remove(edge0.P2);
                            Points.Remove(edge1.P1);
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
                                if (i == 1)
                                    otherEdge.Right = edge0.Right;
                                else
                                    otherEdge.Left = edge0.Right;
                            }
                            Points.Remove(p);
                            if (otherEdge.P1.Degree < 2)
                                Points.Remove(otherEdge.P1);
                            if (otherEdge.P2.Degree < 2)
                                Points.Remove(otherEdge.P2);
                        }
                    }
                    else
                    {
                        edge0.P2 = edge1.P1;
                        edge0.P2.Edges = edge1.P1.Edges;

                        Edges.Remove(edge1);
                        Points.Remove(p);
                        edge0.P2.Edges.Add(edge0);
                    }
                }
            }
        }

        #endregion

        #region draw

        /// <summary>
        /// Draws every point as an 8-pixel disc and every edge as a line, both through the same
        /// screen mapping X*scale - scale/2. The disc offset (scale + rad)/2 equals scale/2 +
        /// rad/2, so the disc is centred on that position. Example: scale 4 and X 10 give the
        /// centre 38 and the disc's left side 34. Disc colour follows selection and Degree; Hard
        /// edges are drawn red, other edges yellow.
        /// </summary>
        public void Paint(System.Drawing.Graphics gr, double scale)
        {
            float rad = 8;

            foreach (var item in this.Points)
            {
                // Points with Degree below 1 are drawn as single points even when selected, because
                // this test comes before the selection test.
                if (item.Degree < 1)
                {
                    gr.FillEllipse(bSingle, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
                else if (selectedPoints.Contains(item))
                {
                    gr.FillEllipse(bSelected, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
                else if (item.Degree == 1)
                {
                    gr.FillEllipse(bSingle, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
                else if (item.Degree == 2)
                {
                    gr.FillEllipse(bDouble, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
                else if (item.Degree == 3)
                {
                    gr.FillEllipse(bTriple, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
                else if (item.Degree == 4)
                {
                    gr.FillEllipse(bQuad, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
                else
                {
                    gr.FillEllipse(bMulti, (float)(item.X * scale - (scale + rad) / 2), (float)(item.Y * scale - (scale + rad) / 2), rad, rad);
                }
            }

            using Pen edgePen = new System.Drawing.Pen(Color.Red);
            using Pen edgePen2 = new System.Drawing.Pen(Color.Yellow);
            edgePen.Width = 1;

            foreach (var item in Edges)
            {
                PointF p1 = new PointF((float)(item.P1.X * scale - scale / 2), (float)(item.P1.Y * scale - scale / 2));
                PointF p2 = new PointF((float)(item.P2.X * scale - scale / 2), (float)(item.P2.Y * scale - scale / 2));
                if (item.Hard)
                    gr.DrawLine(edgePen, p1, p2);
                else
                    gr.DrawLine(edgePen2, p1, p2);
            }
        }
        #endregion

        #region alignment

        /// <summary>
        /// Shifts the selected points by d in graph units, not screen pixels; edges follow because
        /// they refer to the same point objects.
        /// </summary>
        public void MoveSelectionHorizontal(double d)
        {
            foreach (var item in selectedPoints)
            {
                item.X += d;
            }
        }

        public void MoveSelectionVertical(double d)
        {
            foreach (var item in selectedPoints)
            {
                item.Y += d;
            }
        }

        /// <summary>
        /// Returns the centre of the circle through a, b and c as the crossing of two perpendicular
        /// bisectors. Each bisector runs through an edge's midpoint and that point plus the edge
        /// vector turned by 90°. Example: a (0,0), b (2,0), c (2,2) give the line x = 1 and the
        /// line y = 1, so the result is (1,1), √2 from all three points. When cutTwoLines throws,
        /// callers treat the three points as lying on one line.
        /// </summary>
        private Point calcMiddleOfOuterCircle(Point a, Point b, Point c)
        {
            var halfab = new Point((b.X + a.X) / 2, (b.Y + a.Y) / 2);
            var halfbc = new Point((c.X + b.X) / 2, (c.Y + b.Y) / 2);

            var n1 = new Point(halfab.X + (b.Y - a.Y), halfab.Y + -(b.X - a.X));

            var n2 = new Point(halfbc.X + (c.Y - b.Y), halfbc.Y + -(c.X - b.X));


            var intersectionPoint = cutTwoLines(halfab, n1, halfbc, n2);
            return intersectionPoint;
        }

        /// <summary>
        /// Returns the mean distance of the points to center, so points that do not lie exactly on
        /// one circle all contribute. Example: distances 1, 1 and 2 give 4/3.
        /// </summary>
        private double calcRadius(Point center, IList<Point> ps)
        {
            double distance = 0;

            for (int i = 0; i < ps.Count; i++)
            {
                Point item = ps[i];

                double x = item.X - center.X;
                double y = item.Y - center.Y;

                distance += Math.Sqrt(x * x + y * y);
            }

            distance /= ps.Count;

            return distance;
        }

        /// <summary>
        /// Projects toProject onto the infinite line through line1 and line2, so the result can
        /// fall outside the segment between them. Example: the line (0,0)-(4,0) and the point (1,3)
        /// give (1,0).
        /// </summary>
        private Point projectPointOnLine(Point line1, Point line2, Point toProject)
        {
            //get vector from pt1 to pt2
            Vector2D vector1 = new Vector2D() { X = line2.X - line1.X, Y = line2.Y - line1.Y };
            //normalize
            double length = Math.Sqrt(vector1.X * vector1.X + vector1.Y * vector1.Y);
            Vector2D unitVector = new Vector2D() { X = vector1.X / length, Y = vector1.Y / length };
            //get vector from pt1 to p
            Vector2D vector2 = new Vector2D() { X = toProject.X - line1.X, Y = toProject.Y - line1.Y };

            //project vector2 onto unitVector, by dot product
            double t = vector2.X * unitVector.X + vector2.Y * unitVector.Y;
            //now calculate projectedVector=t*unitVector
            double x = line1.X + unitVector.X * t;
            double y = line1.Y + unitVector.Y * t;

            return new Point(x, y);
        }

        /// <summary>
        /// Returns the mean of all point coordinates, a centroid of the vertices rather than of any
        /// enclosed area. Example: (0,0), (2,0) and (4,3) give (2,1).
        /// </summary>
        public Point CalcCenter()
        {
            double x = 0;
            double y = 0;

            foreach (var p in Points)
            {
                x += p.X;
                y += p.Y;
            }

            x /= Points.Count;
            y /= Points.Count;

            return new Point(x, y);
        }

        /// <summary>
        /// Finds where the infinite line through p1 and p2 meets the infinite line through p3 and
        /// p4. Each pair of points is combined with Vector3D.KreuzProdukt, the two results are
        /// combined again, and that result's X and Y are divided by its Z. A Z of 0 throws
        /// NotImplementedException, which the circle code catches and MakePike does not.
        /// </summary>
        private Point cutTwoLines(Point p1, Point p2, Point p3, Point p4)
        {
            Vector3D a1 = new Vector3D(p1);
            Vector3D a2 = new Vector3D(p2);

            Vector3D b1 = new Vector3D(p3);
            Vector3D b2 = new Vector3D(p4);

            Vector3D c1 = Vector3D.KreuzProdukt(a1, a2);
            Vector3D c2 = Vector3D.KreuzProdukt(b1, b2);

            Vector3D schnitt = Vector3D.KreuzProdukt(c1, c2);
            if (schnitt.Z == 0)
            {
                throw new NotImplementedException("Two Lines are colinear");
            }

            return new Point(schnitt.X / schnitt.Z, schnitt.Y / schnitt.Z);
        }

        #endregion
    
        #region new path
        
        /// <summary>
        /// Needs at least three selected points. The centre is the mean circumcentre over every
        /// triple of selected points, the radius the mean distance to that centre, and each point
        /// is then pushed along its own ray from the centre onto the circle, keeping its angle.
        /// Example: a point 2 away with r = 1.5 has its offset scaled by 0.75.
        /// </summary>
        public void PutPointsOnCircle()
        {
            if (selectedPoints.Count <= 2) return;

            undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });
            int pergon = selectedPoints.Count;

            double thetaX = 0;
            double thetaY = 0;

            int count = 0;

            for (int i = 0; i < pergon - 2; i++)
            {
                for (int j = i + 1; j < pergon - 1; j++)
                {
                    for (int k = j + 1; k < pergon; k++)
                    {
                        Point middleA = selectedPoints[i];
                        Point middleB = selectedPoints[j];
                        Point middleC = selectedPoints[k];

                        Point middleOfOuterCircle;
                        try
                        {
                            middleOfOuterCircle = calcMiddleOfOuterCircle(middleA, middleB, middleC);
                        }
                        catch (NotImplementedException)
                        {
                            // Three points on one line have no circle; this triple is skipped.
                            continue;
                        }

                        thetaX += middleOfOuterCircle.X;
                        thetaY += middleOfOuterCircle.Y;
                        count++;
                    }
                }
            }
            
            Point midPoint = new Point(thetaX / count, thetaY / count); 

            double r = calcRadius(midPoint, selectedPoints);

            for (int i = 0; i < pergon; i++)
            {
                var point = selectedPoints[i];

                double dX = point.X - midPoint.X;
                double dY = point.Y - midPoint.Y;

                double dist = Math.Sqrt(dX * dX + dY * dY);

                // r / dist scales the offset from the centre to length r, so only the distance
                // changes and the direction stays.
                point.X = r / dist * dX + midPoint.X;
                point.Y = r / dist * dY + midPoint.Y;

            }
        }

        /// <summary>
        /// Turns the selected edge between two points with Degree of 2 into a sharp corner. The
        /// neighbouring edges are extended to their intersection, A moves there, B's outer edge is
        /// reattached to A, and B and the joining edge are removed. Any failed precondition takes
        /// back the undo entry.
        /// </summary>
        public void MakePike()
        {
            if (selectedPoints.Count == 2)
            {
                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                Point pointA = selectedPoints[0];
                Point pointB = selectedPoints[1];

                if (pointA.Degree != 2 || pointB.Degree != 2)
                {
                    undo.Remove(undo.Last());
                    return;
                }

                Edge originalEdge = null;
                // originalEdge stays null when A and B are not directly joined, and then the undo
                // entry is taken back further down.
                Edges.findEdge(pointA, pointB, out originalEdge);

                if (originalEdge != null)
                {
                    Edge a = null, b = null;
                    // As in findClosedPathFromPoint, passing the other point picks the edge that
                    // does not lead back to it: a is A's outer edge and b is B's outer edge.
                    Edges.findOtherEdge(pointA, pointB, out a);
                    Edges.findOtherEdge(pointB, pointA, out b);

                    if (a != null && b != null)
                    {
                        // The corner is where the extended outer edges meet; they must not be
                        // parallel, since cutTwoLines throws for that case.
                        Point newPoint = cutTwoLines(a.P1, a.P2, b.P1, b.P2);

                        pointA.X = newPoint.X;
                        pointA.Y = newPoint.Y;

                        // b is rejoined to A at whichever end used to be B, so the outer chain
                        // runs a, A, b after B is gone.
                        if (b.P1 == pointB)
                        {
                            b.P1 = pointA;
                            b.P1.Edges = pointB.Edges;
                            b.P1.Edges.Add(a);
                        }
                        else
                        {
                            b.P2 = pointA;
                            b.P2.Edges = pointB.Edges;
                            b.P2.Edges.Add(a);
                        }
                        Points.Remove(pointB);
                        Edges.Remove(originalEdge);
                    }
                    else
                    {
                        undo.Remove(undo.Last());
                    }
                }
                else
                {
                    undo.Remove(undo.Last());
                }
            }
        }

        /// <summary>
        /// Keeps the first and last selected points fixed and moves each point in between to its
        /// orthogonal projection on the line through them. Selection order, not position, decides
        /// the ends. Example: ends (0,0) and (4,0) move a point at (1,3) to (1,0).
        /// </summary>
        public void PutPointsOnLine()
        {
            if (selectedPoints.Count > 2)
            {
                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                Point first = selectedPoints.First();
                Point last = selectedPoints.Last();

                for (int i = 1; i < selectedPoints.Count - 1; i++)
                {
                    Point p = projectPointOnLine(last,first, selectedPoints[i]);
                    selectedPoints[i].X = p.X;
                    selectedPoints[i].Y = p.Y;
                }
            }
        }

        /// <summary>
        /// Runs createCircleSegment with elements 3 on each run of three consecutive selected
        /// points. Since the counts match, the middle point moves along the circle through the
        /// triple to the middle of the arc between its neighbours. Triples are handled in order, so
        /// later triples see points that were already moved. A straight triple makes
        /// calcMiddleOfOuterCircle throw, and this method does not catch it.
        /// </summary>
        public void MakeSmoother()
        {
            if (selectedPoints.Count > 2)
            {
                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

                int segmentCount = selectedPoints.Count;

                for (int i = 0; i < segmentCount - 2; i++)
                {
                    createCircleSegment(new List<Point>() { selectedPoints[i], selectedPoints[i + 1], selectedPoints[i + 2] }, 3);
                }
            }
        }

        /// <summary>
        /// Replaces the inner points of an open chain with points from CurveFit.Fit. Nothing
        /// happens if Order() returns a different number of points than are selected, or if the
        /// chain's first and last points are already joined by an edge. Deleting the inner points
        /// bridges the two ends with one edge, and the fitted points, with duplicates dropped, are
        /// inserted on the edge between the first and last fitted points.
        /// </summary>
        public void Fit()
        {
            if (selectedPoints.Count < 3) return;

            var pointsToFit = selectedPoints.Order();

            if (pointsToFit.Count != selectedPoints.Count) return;

            Edge closedEdge = null;
            Edges.findEdge(pointsToFit[0], pointsToFit.Last(), out closedEdge);

            if (closedEdge != null) return;

            undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });

            var curves = CurveFit.Fit(pointsToFit, 1.0);

            IList<Point> toDelete = new List<Point>();
            for (int i = 1; i < pointsToFit.Count - 1; i++)
            {
                toDelete.Add(pointsToFit[i]);
            }
            deletePoints(toDelete);

            PointList all = new PointList();

            foreach (var curve in curves)
            {
                log.Debug(curve);

                foreach (var p in curve.ToPoints())
                {
                    Point point = p;
                    if (!all.Contains(point))
                        all.Add(point);
                }
            }

            Edge lastEdge = null;
            var direction = Edges.findEdge(all[0], all.Last(), out lastEdge);

            // If no edge joins the first and last fitted points, nothing is inserted, although the
            // inner points are already gone.
            if (lastEdge != null)
            {
                for (int i = 1; i < all.Count - 1; i++)
                {
                    Point point = all[i];

                    log.Debug(point);

                    // Insertion order matches createCircleSegment: with code 1 the same edge is
                    // split again each time, otherwise the returned piece is.
                    if (direction == 1)
                    {
                        AddPointBetweenTwoConnectedPoints(lastEdge, point);
                    }
                    else
                    {
                        lastEdge = AddPointBetweenTwoConnectedPoints(lastEdge, point);
                    }
                }
            }

        }

        /// <summary>
        /// One selected point rebuilds its closed ring as a regular polygon; three or more make an
        /// open arc through the ordered selection; exactly two do nothing. elements of -1 keeps the
        /// number of points.
        /// </summary>
        public void CreateCircle(int elements)
        {
            if (selectedPoints.Count == 1)
            {
                replaceCircle(elements);
            }
            else if (selectedPoints.Count > 2)
            {
                IList<Point> ordPoints = selectedPoints.Order();
                if (ordPoints.Count != selectedPoints.Count)
                    return;

                undo.Add(new Undo() { AllPoints = Points, AllEdges = Edges });
                if (elements == -1)
                    elements = selectedPoints.Count;


                try
                {
                    createCircleSegment(ordPoints, elements);
                }
                catch (NotImplementedException)
                {
                    // An inner point on the line through the ends gives no circle; nothing was changed.
                    undo.Remove(undo.Last());
                }
            }
        }

        /// <summary>
        /// Replaces a selection of two points with every point on a shortest path between them,
        /// counted in edges, from the first point to the second. Example: path A-B-C gives
        /// predecessor[A] = B and predecessor[B] = C, so the walk adds A, then B, stops at C and
        /// adds C, selecting A, B, C. Without a path the selection stays as it was.
        /// </summary>
        public void SelectAllPointsBetweenTwoPoints()
        {
            if (selectedPoints.Count != 2) return;

            Point start = selectedPoints[0];
            Point end = selectedPoints[1];

            var path = FindShortestPath();

            if (path != null)
            {
                selectedPoints.Clear();

                selectedPoints.Add(start);
                Point p = path[start];
                while (p != end)
                {
                    selectedPoints.Add(p);
                    p = path[p];
                }
                selectedPoints.Add(end);
            }
        }

        /// <summary>
        /// Breadth-first search that starts at the second selected point and stops as soon as the
        /// first is reached. predecessor maps each reached point to its neighbour one step closer
        /// to the search start, so following it from the first point leads to the second along a
        /// shortest path. Visited lives on the points, so it is reset on all of them first. The
        /// loop dequeues at most Points.Count times, and the result is null when the queue empties
        /// or the selection does not hold two points.
        /// </summary>
        private Dictionary<Point, Point> FindShortestPath()
        {
            foreach (var p in Points)
                p.Visited = false;

            if (selectedPoints.Count == 2)
            {
                Dictionary<Point, Point> predecessor = new Dictionary<Point, Point>();
                Point start = selectedPoints[0];
                Point end = selectedPoints[1];

                Queue<Point> pq = new Queue<Point>();
                pq.Enqueue(end);

                for (int i = 0; i < Points.Count; i++)
                {
                    Point v = pq.Dequeue();
                    if (!v.Visited)
                    {
                        v.Visited = true;
                        foreach (var e in v.Edges)
                        {
                            Point w = e.findOtherPoint(v);

                            // The ContainsKey test keeps the first predecessor found, which lies
                            // on a shortest route, from being overwritten by a later one.
                            if (!w.Visited && !predecessor.ContainsKey(w))
                            {
                                predecessor[w] = v;
                                if (w == start)
                                {
                                    return predecessor;
                                }
                                pq.Enqueue(w);
                            }
                        }
                    }

                    if (pq.Count == 0)
                        return null;
                }
            }

            return null;
        }

        #endregion

        #region menu
        /// <summary>
        /// Writes a text file with header lines, then one line per edge holding P1's X and Y, Left,
        /// P2's X and Y and Right. String.Format uses the current culture, so replacing commas with
        /// dots keeps decimal points as dots: 1.5 formatted as 1,5 is written as 1.5. The
        /// replacement applies to the whole line.
        /// </summary>
        public void SaveEdges(string fileName)
        {
            log.DebugFormat("SaveEdges({0})", fileName);

            StreamWriter sw = new StreamWriter(fileName);
            sw.WriteLine("0 Pattern Edges for " + Path.GetFileName(fileName));
            sw.WriteLine("0 Name: " + Path.GetFileName(fileName));
            sw.WriteLine("0 Author: " + "Img4Dat" + " [" + "Img4Dat" + "]");

            sw.WriteLine("0 !LDRAW_ORG Unofficial Pattern Edges");
            sw.WriteLine("0 !LICENSE Redistributable under CCAL version 2.0 : see CAreadme.txt");
            sw.WriteLine("");
            sw.WriteLine("0 BFC CERTIFY CCW");
            sw.WriteLine("");

            foreach (var item in Edges)
            {
                sw.WriteLine(String.Format("2 24 {0} {1} {2} {3} {4} {5}", item.P1.X, item.P1.Y, item.Left, item.P2.X, item.P2.Y, item.Right).Replace(',', '.'));
            }
            sw.WriteLine("");
            sw.Close();
        }

        /// <summary>
        /// Restores the lists from the newest entry and removes that entry. The selection is left
        /// as it is.
        /// </summary>
        public void Undo()
        {
            if (undo.Count > 0)
            {
                log.DebugFormat("Undo");
                Points = undo.Last().AllPoints;
                Edges = undo.Last().AllEdges;

                undo.Remove(undo.Last());
            }
        }

        #endregion

        #region cut

        /// <summary>
        /// Splits edges of both graphs where they cross, using points inside this graph to decide.
        /// Other's edges with both ends inside this graph are removed, edges with both ends outside
        /// are skipped, and the rest are tested with Cut. On a cut of ±1 a point is added at the
        /// crossing, both edges are split there with the far piece inserted right after each, and
        /// i-- with break rechecks the shortened edge against other's edges from the start.
        /// </summary>
        public void CutInside(Graph other)
        {
            if (other.Edges.Count == 0) return;
            // Returns when the boxes are apart on either axis; these tests treat Top as the larger
            // y than Bottom.
            if (this.Bounds.Left > other.Bounds.Right) return;
            if (this.Bounds.Right < other.Bounds.Left) return;
            if (this.Bounds.Top < other.Bounds.Bottom) return;
            if (this.Bounds.Bottom > other.Bounds.Top) return;

            for (int i = 0; i < Edges.Count; i++)
            {
                Edge edge = Edges[i];

                for (int j = 0; j < other.Edges.Count; j++)
                {
                    Edge otherEdge = other.Edges[j];

                    bool p1Inside = otherEdge.P1.IsInside(this);
                    bool p2Inside = otherEdge.P2.IsInside(this);

                    if (p1Inside == false && p2Inside == false)
                    {
                        continue;
                    }

                    if (p1Inside == true && p2Inside == true)
                    {
                        other.Edges.Remove(otherEdge);
                        // j-- keeps the index on the edge that moved into the removed slot.
                        j--;
                        continue;
                    }

                    int cut = edge.Cut(otherEdge);
                    
                    if (Math.Abs(cut) == 1)
                    {
                        Point newPoint = edge.CalcCutPoint(otherEdge);

                        Points.Add(newPoint);

                        Edges.Insert(i + 1, SplitEdge(edge, newPoint));
                        other.Edges.Insert(j + 1, SplitEdge(otherEdge, newPoint));
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shortens e so it ends at p and returns a new edge from p to e's old P2 with the same
        /// colours and Hard flag. Unlike AddPointBetweenTwoConnectedPoints it does not add p to
        /// Points or the new edge to any list; the caller inserts both.
        /// </summary>
        private Edge SplitEdge(Edge e, Point p)
        {
            Edge newEdge = new Edge(p, e.P2, e.Left, e.Right, e.Hard);
            e.P2.Edges.Remove(e);
            e.P2 = p;
            p.Edges.Add(e);

            return newEdge;
        }

        /// <summary>
        /// Cuts this graph against otherGraph. The orientation comes from Edges[0], so at least one
        /// edge is needed: a Left of 0x10 switches to the clockwise case. Edges without crossings
        /// get otherCol on their outer side; crossed edges are split at every crossing in order of
        /// distance from P1, and otherGraph's edges are split at the same points. Afterwards edges
        /// with equal Left and Right are removed, the recorded pieces leave otherGraph, and loose
        /// chains starting at their ends are pruned.
        /// </summary>
        public void Cut(Graph otherGraph)
        {
            if (this.Bounds.Left > otherGraph.Bounds.Right) return;
            if (this.Bounds.Right < otherGraph.Bounds.Left) return;
            if (this.Bounds.Top < otherGraph.Bounds.Bottom) return;
            if (this.Bounds.Bottom > otherGraph.Bounds.Top) return;

            List<Edge> toDelep = new List<Edge>();
            List<Point> toDelep2 = new List<Point>();

            bool isCCW = true;

            byte lastCol = Edges[0].Left;
            byte otherCol = 0x10;

            int removeInner = -1;

            if (Edges[0].Left == 0x10)
            {
                isCCW = false;
                lastCol = Edges[0].Right;
            }

            for (int i = 0; i < Edges.Count; i++)
            {
                var thisEdge = Edges[i];

                // ToList runs findAllCuts to the end before any edge is split, so the splits below
                // do not change which crossings were found.
                var allCuts = findAllCuts(isCCW, thisEdge, otherGraph).OrderBy(x => thisEdge.P1.Dist(x.CutPoint)).ToList();

                if (allCuts.Count == 0)
                {
                    if (isCCW)
                    {
                        thisEdge.Right = otherCol;
                    }
                    else
                    {
                        thisEdge.Left = otherCol;
                    }
                }
                else
                {
                    if (removeInner == -1)
                    {
                        removeInner = i;
                    }

                    var lastP = thisEdge.P1;

                    foreach (var cutProp in allCuts)
                    {
                        Point newP = cutProp.CutPoint;

                        Points.Add(newP);
                        if (cutProp.CutDirection == -1)
                        {
                            // Each piece is inserted at i, which pushes thisEdge one slot on, and
                            // i++ below follows it. Example: thisEdge at 5 with two cuts gives
                            // P1→c1 at 5, c1→c2 at 6 and the shortened thisEdge c2→P2 at 7, with i
                            // ending at 7.
                            Edges.Insert(i, new Edge(lastP, newP, lastP.left, lastP.right, true));
                        }
                        else
                        {
                            Edges.Insert(i, new Edge(lastP, newP, lastCol, lastCol, true));
                        }

                        lastP = newP;

                        // otherCol takes the colour on the outer side of the latest crossing, so
                        // edges without crossings after it are filled with that colour.
                        if (isCCW)
                        {
                            otherCol = newP.right;
                        }
                        else
                        {
                            otherCol = newP.left;
                        }

                        Edge otherEdge = cutProp.OtherEdge;
                        // For +1 otherEdge keeps its P1 and now ends at newP, and the piece
                        // newP→old P2 is recorded for removal; for -1 the piece old P1→newP is
                        // recorded. A piece recorded at an earlier crossing is replaced by the
                        // newer piece.
                        if (cutProp.CutDirection == +1)
                        {
                            Edge newEdge = new Edge(newP, otherEdge.P2, otherEdge.Left, otherEdge.Right, true);
                            otherGraph.Edges.Add(newEdge);
                            if (toDelep.Contains(otherEdge))
                            {
                                toDelep.Remove(otherEdge);
                            }
                            toDelep.Add(newEdge);

                            otherEdge.P2.Edges.Remove(otherEdge);
                            otherEdge.P2 = newP;
                            newP.Edges.Add(otherEdge);
                        }
                        else
                        {
                            Edge newEdge = new Edge(otherEdge.P1, newP, otherEdge.Left, otherEdge.Right, true);
                            otherGraph.Edges.Add(newEdge);

                            if (toDelep.Contains(otherEdge))
                            {
                                toDelep.Remove(otherEdge);
                            }

                            toDelep.Add(newEdge);

                            otherEdge.P1.Edges.Remove(otherEdge);
                            otherEdge.P1 = newP;
                            newP.Edges.Add(otherEdge);
                        }

                        i++;
                    }
                    thisEdge.P1.Edges.Remove(thisEdge);
                    thisEdge.P1 = lastP;
                    thisEdge.Left = lastP.left;
                    thisEdge.Right = lastP.right;
                    lastP.Edges.Add(thisEdge);
                }

                // Writes the current edges to path<i>.dat in the working directory after every
                // edge.
                SaveEdges("path" + i + ".dat");
            }

            // The edges up to and including the first crossed one were visited before otherCol
            // held the colour from the last crossing, so their outer side is set again here.
            if (removeInner > -1)
            {
                for (int t = 0; t <= removeInner; t++)
                {
                    if (isCCW)
                        Edges[t].Right = otherCol;
                    else
                        Edges[t].Left = otherCol;
                }
            }
            // Iterates over a copy so edges can be removed from Edges inside the loop.
            foreach (var e in Edges.ToList())
            {
                if (e.Left == e.Right)
                    Edges.Remove(e);
            }
            foreach (var e in toDelep)
            {
                otherGraph.Edges.Remove(e);
                toDelep2.Add(e.P1);
                toDelep2.Add(e.P2);
            }

            // Points with the lowest Degree go first, so chains are removed from their loose ends
            // inward.
            toDelep2 = toDelep2.OrderBy(x => x.Degree).ToList();
            foreach (var e in toDelep2)
            {
                otherGraph.DeleteUnclosedPath(e);
            }
        }


        /// <summary>
        /// Lazily yields one CutProperties for each edge of graph that edge.Cut reports as crossing
        /// with +1 or -1. The crossing point's left and right come from the two edges' sides, and
        /// in the CCW case the sign is flipped before it is returned. Any other Cut result throws
        /// NotImplementedException while the sequence is being read.
        /// </summary>
        private IEnumerable<CutProperties> findAllCuts(bool isCCW, Edge edge, Graph graph)
        {
            for (int j = 0; j < graph.Edges.Count; j++)
            {
                Edge otherEdge = graph.Edges[j];

                Int32 cut = edge.Cut(otherEdge);

                switch (cut)
                {
                    case 0:
                        break;
                    case +1:
                        Point newPointCW = edge.CalcCutPoint(otherEdge);
                        if (isCCW)
                        {
                            newPointCW.left = edge.Left;
                            newPointCW.right = otherEdge.Left;
                            cut = -1;
                        }
                        else
                        {
                            newPointCW.left = otherEdge.Left;
                            newPointCW.right = edge.Right;
                        }

                        yield return new CutProperties(otherEdge, newPointCW, cut);
                        
                        break;
                    case -1:
                        Point newPointCCW = edge.CalcCutPoint(otherEdge);
                        if (isCCW)
                        {
                            newPointCCW.left = edge.Left;
                            newPointCCW.right = otherEdge.Right;
                            cut = 1;
                        }
                        else
                        {
                            newPointCCW.left = otherEdge.Right;
                            newPointCCW.right = edge.Right;
                        }

                        yield return new CutProperties(otherEdge, newPointCCW, cut);

                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
        }


        /// <summary>
        /// Cuts this graph against other one crossing at a time, with no bounding-box check and
        /// Edges[0] needed for the orientation. At the first crossing found for an edge, both edges
        /// are split at the crossing point, the far pieces are inserted right after them, colours
        /// are passed across according to the orientation, and an endpoint of other's edge is
        /// recorded. i-- with break then rescans the shortened edge. Afterwards both graphs lose
        /// edges with equal sides, and other's loose chains are pruned from the recorded points.
        /// </summary>
        public void CutBest(Graph other)
        {
            List<Point> toDelep2 = new List<Point>();

            bool isCCW = true;

            int lastCol = Edges[0].Left;

            if (Edges[0].Left == 0x10)
            {
                isCCW = false;
                lastCol = Edges[0].Right;
            }

            int removeInner = -1;

            int i;
            for (i = 0; i < this.Edges.Count; i++)
            {
                var thisEdge = Edges[i];

                int j;
                for (j = 0; j < other.Edges.Count; j++)
                {
                    Edge otherEdge = other.Edges[j];

                    Int32 cut = thisEdge.Cut(otherEdge);

                    if (cut == 1)
                    {
                        if (removeInner == -1)
                            removeInner = i;

                        Point newPointCW = thisEdge.CalcCutPoint(otherEdge);
                        Points.Add(newPointCW);

                        {
                            if (!isCCW)
                            {
                                Edges.Insert(i + 1, new Edge(newPointCW, thisEdge.P2, otherEdge.Left, thisEdge.Right, true));
                                thisEdge.P2.Edges.Remove(thisEdge);
                                thisEdge.P2 = newPointCW;

                                thisEdge.Left = otherEdge.Right;
                                newPointCW.Edges.Add(thisEdge);

                                lastCol = otherEdge.Left;

                                other.Edges.Insert(j + 1, new Edge(newPointCW, otherEdge.P2, thisEdge.Right, thisEdge.Right, true));

                                toDelep2.Add(otherEdge.P2);

                                otherEdge.P2.Edges.Remove(otherEdge);
                                otherEdge.P2 = newPointCW;
                                newPointCW.Edges.Add(otherEdge);
                            }
                            else
                            {
                                Edges.Insert(i + 1, new Edge(newPointCW, thisEdge.P2, thisEdge.Left, otherEdge.Left, true));
                                thisEdge.P2.Edges.Remove(thisEdge);
                                thisEdge.P2 = newPointCW;

                                thisEdge.Right = otherEdge.Right;
                                newPointCW.Edges.Add(thisEdge);

                                lastCol = otherEdge.Right;

                                other.Edges.Insert(j + 1, new Edge(newPointCW, otherEdge.P2, otherEdge.Left, otherEdge.Right, true));
                                otherEdge.P2.Edges.Remove(otherEdge);
                                otherEdge.P2 = newPointCW;
                                otherEdge.Left = thisEdge.Left;
                                otherEdge.Right = thisEdge.Left;

                                toDelep2.Add(otherEdge.P1);

                                newPointCW.Edges.Add(otherEdge);
                            }

                        }

                        i--;
                        break;
                    }
                    else if (cut == -1)
                    {
                        if (removeInner == -1)
                            removeInner = i;

                        Point newPointCCW = thisEdge.CalcCutPoint(otherEdge);
                        Points.Add(newPointCCW);

                        {
                            if (!isCCW)
                            {
                                Edges.Insert(i + 1, new Edge(newPointCCW, thisEdge.P2, otherEdge.Right, thisEdge.Right, true));
                                thisEdge.P2.Edges.Remove(thisEdge);
                                thisEdge.P2 = newPointCCW;

                                thisEdge.Left = otherEdge.Left;
                                newPointCCW.Edges.Add(thisEdge);

                                lastCol = otherEdge.Right;

                                other.Edges.Insert(j + 1, new Edge(newPointCCW, otherEdge.P2, otherEdge.Left, otherEdge.Right, true));
                                otherEdge.P2.Edges.Remove(otherEdge);
                                otherEdge.P2 = newPointCCW;

                                otherEdge.Left = thisEdge.Right;
                                otherEdge.Right = thisEdge.Right;

                                toDelep2.Add(otherEdge.P1);
                                newPointCCW.Edges.Add(otherEdge);
                            }
                            else
                            {
                                Edges.Insert(i + 1, new Edge(newPointCCW, thisEdge.P2, thisEdge.Left, otherEdge.Right, true));
                                thisEdge.P2.Edges.Remove(thisEdge);
                                thisEdge.P2 = newPointCCW;

                                thisEdge.Right = otherEdge.Left;
                                newPointCCW.Edges.Add(thisEdge);


                                lastCol = otherEdge.Left;

                                other.Edges.Insert(j + 1, new Edge(newPointCCW, otherEdge.P2, thisEdge.Left, thisEdge.Left, true));

                                toDelep2.Add(otherEdge.P1);
                                otherEdge.P2.Edges.Remove(otherEdge);
                                otherEdge.P2 = newPointCCW;


                                newPointCCW.Edges.Add(otherEdge);
                            }


                        }

                        i--;
                        break;
                    }
                }
            }

            foreach (var e in other.Edges.ToList())
            {
                if (e.Left == e.Right)
                    other.Edges.Remove(e);
            }


            foreach (var e in Edges.ToList())
            {
                if (e.Left == e.Right)
                    Edges.Remove(e);
            }

            
            // Points with the lowest Degree go first, so chains are removed from their loose ends
            // inward.
            toDelep2 = toDelep2.OrderBy(x => x.Degree).ToList();
            foreach (var tos in toDelep2)
            {
                other.DeleteUnclosedPath(tos);
            }
        }

        /// <summary>
        /// Removes the only edge of a point with Degree of 1 and continues into any end that has become
        /// a loose end, so a whole dangling chain disappears. The points themselves stay in Points.
        /// </summary>
        private void DeleteUnclosedPath(Point p)
        {
            if (p.Degree == 1)
            {
                var edge = p.Edges[0];

                Edges.Remove(edge);

                if (edge.P1.Degree == 1)
                {
                    DeleteUnclosedPath(edge.P1);
                }
                if (edge.P2.Degree == 1)
                {
                    DeleteUnclosedPath(edge.P2);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the point one unit left of and below the bounding box. Example: Left 3 and
        /// Bottom 7 give (2,6).
        /// </summary>
        public Point CalcMin()
        {
            return new Point(this.Bounds.Left - 1, this.Bounds.Bottom - 1);
        }
    }
}
