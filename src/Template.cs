/*
 * Holds a triangulated surface template made of shared points, edges marked hard or soft, and
 * triangles that link to their neighbours across shared edges. A template is built from a file of
 * LDraw triangle and edge lines, from a default two-triangle rectangle, or by Clone. FitTo and
 * DepthAt then place it over an image and read a depth at any position, and Paint draws its edges.
 * Neighbour links are set as each triangle is added, against the triangles already present.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Img4Dat
{
    public class Template
    {
        public PointList Points = new PointList();
        public EdgeList Edges = new EdgeList();
        public List<Triangle> Triangles = new List<Triangle>();

        /// <summary>
        /// Set to true only at the end of OpenTemplate. Clear resets it to false, and
        /// CreateDefaultTemplate leaves it false.
        /// </summary>
        public bool IsSet { get; set; }

        /// <summary>
        /// The side the template is seen from; its points' ox, oy and Z are taken in this view.
        /// </summary>
        public ViewDirection View { get; private set; } = ViewDirection.Front;

        public void Clear()
        {
            Points.Clear();
            Edges.Clear();
            Triangles.Clear();
            IsSet = false;
            View = ViewDirection.Front;
        }

        public void OpenTemplate(string fileName)
        {
            string[] fileContent = File.ReadAllLines(fileName);
            // The file is read twice. This first pass picks the view from the triangle corners
            // only, and a bad number throws before the current template is cleared.
            ViewDirection view = ViewDirection.Facing(Coordinates(fileContent).Where(corners => corners.Length == 3));
            Clear();
            View = view;
            var edges = new List<string[]>();
            foreach (string s in fileContent)
            {
                string[] tokens = s.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0) continue;
                // Token 0 is the line type and token 1 is a colour that is not read here. The x,
                // y, z triples start at token 2.
                if (tokens[0] == "3")
                {
                    View.ToPlane(tokens);
                    ParseTemplateTriangle(tokens);
                }
                else if (tokens[0] == "2")
                {
                    View.ToPlane(tokens);
                    edges.Add(tokens);
                }
            }
            // Edge lines are applied after all triangles. The triangle pass turns an edge soft
            // when a second triangle uses it, so applying the lines last makes every listed edge
            // end up hard.
            foreach (var s in edges)
            {
                ParseTemplateHardEdge(s);
            }
            IsSet = true;
        }

        /// <summary>
        /// The LDraw coordinates of the corners of each triangle and edge line, as they stand in
        /// the file. A line that cannot be parsed throws here, before the current template is
        /// cleared.
        /// </summary>
        private static List<(float X, float Y, float Z)[]> Coordinates(string[] fileContent)
        {
            var result = new List<(float X, float Y, float Z)[]>();
            foreach (string s in fileContent)
            {
                string[] tokens = s.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || (tokens[0] != "3" && tokens[0] != "2")) continue;
                // A triangle reads three triples and an edge line two, from tokens 2–4, 5–7 and
                // 8–10.
                var corners = new (float X, float Y, float Z)[tokens[0] == "3" ? 3 : 2];
                for (int c = 0, i = 2; c < corners.Length; c++, i += 3)
                {
                    corners[c] = (ViewDirection.Parse(tokens[i]), ViewDirection.Parse(tokens[i + 1]), ViewDirection.Parse(tokens[i + 2]));
                }
                result.Add(corners);
            }
            return result;
        }

        private void ParseTemplateHardEdge(string[] tokens)
        {
            Point p1 = Points.ParsePointAndGetIndex(tokens[2], tokens[3], tokens[4]);
            Point p2 = Points.ParsePointAndGetIndex(tokens[5], tokens[6], tokens[7]);
            Edge e;
            // findEdge returns 0 when no edge joins p1 and p2. Otherwise e receives the existing
            // edge, which is then marked hard.
            if (Edges.findEdge(p1, p2, out e) == 0)
            {
                Edges.Add(new Edge(p1, p2, 16, 16, true));
            }
            else
            {
                e.Hard = true;
            }
        }

        private void ParseTemplateTriangle(string[] tokens)
        {
            Point p1 = Points.ParsePointAndGetIndex(tokens[2], tokens[3], tokens[4]);
            Point p2 = Points.ParsePointAndGetIndex(tokens[5], tokens[6], tokens[7]);
            Point p3 = Points.ParsePointAndGetIndex(tokens[8], tokens[9], tokens[10]);

            // E1 joins P2–P3, the side opposite P1, and likewise for E2 and E3. So T1, T2 and T3
            // are the neighbours across the sides facing P1, P2 and P3.
            Edge e1 = AddTemplateEdge(p2, p3);
            Edge e2 = AddTemplateEdge(p3, p1);
            Edge e3 = AddTemplateEdge(p1, p2);

            Triangle t1 = new Triangle
                              {
                                  P1 = p1, P2 = p2, P3 = p3, E1 = e1, E2 = e2, E3 = e3, T1 = null, T2 = null, T3 = null
                              };

            SetTriangleNeighboursWithEdges(t1);

            Triangles.Add(t1);
        }

        private void SetTriangleNeighboursWithEdges(Triangle t)
        {
            // For each existing triangle only the first matching edge pair in this chain is
            // linked. Each link is set both ways: t's slot for its own edge, and the other
            // triangle's slot for the matching edge.
            foreach (Triangle tempTriangle in Triangles)
            {
                if (tempTriangle.E1 == t.E1)
                {
                    t.T1 = tempTriangle;
                    tempTriangle.T1 = t;
                }
                else if (tempTriangle.E2 == t.E1)
                {
                    t.T1 = tempTriangle;
                    tempTriangle.T2 = t;
                }
                else if (tempTriangle.E3 == t.E1)
                {
                    t.T1 = tempTriangle;
                    tempTriangle.T3 = t;
                }
                else if (tempTriangle.E1 == t.E2)
                {
                    t.T2 = tempTriangle;
                    tempTriangle.T1 = t;
                }
                else if (tempTriangle.E2 == t.E2)
                {
                    t.T2 = tempTriangle;
                    tempTriangle.T2 = t;
                }
                else if (tempTriangle.E3 == t.E2)
                {
                    t.T2 = tempTriangle;
                    tempTriangle.T3 = t;
                }
                else if (tempTriangle.E1 == t.E3)
                {
                    t.T3 = tempTriangle;
                    tempTriangle.T1 = t;
                }
                else if (tempTriangle.E2 == t.E3)
                {
                    t.T3 = tempTriangle;
                    tempTriangle.T2 = t;
                }
                else if (tempTriangle.E3 == t.E3)
                {
                    t.T3 = tempTriangle;
                    tempTriangle.T3 = t;
                }
            }
        }

        /// <summary>
        /// The first triangle to use an edge creates it as hard, and a second triangle sets it to
        /// soft. So edges used by only one triangle, the outline, stay hard.
        /// </summary>
        private Edge AddTemplateEdge(Point p1, Point p2)
        {
            Edge tempEdge;
            if (Edges.findEdge(p1, p2, out tempEdge) == 0)
            {
                tempEdge = new Edge(p1, p2, 16, 16, true);
                Edges.Add(tempEdge);
            }
            else
            {
                tempEdge.Hard = false;
            }
            return tempEdge;
        }


        /// <summary>
        /// Splits the width × height rectangle along the diagonal from (0, height) to (width, 0).
        /// All five edges are soft. tri1.T1 and tri2.T3 link the two triangles across the shared
        /// diagonal e2.
        /// </summary>
        public void CreateDefaultTemplate(int width, int height)
        {
            Clear();
            var p1 = new Point(0, 0);
            var p2 = new Point(0, height);
            var p3 = new Point(width, 0);
            var p4 = new Point(width, height);

            Points.Add(p1);
            Points.Add(p2);
            Points.Add(p3);
            Points.Add(p4);

            var e1 = new Edge(p1, p2, 16, 16, false);
            var e2 = new Edge(p2, p3, 16, 16, false);
            var e3 = new Edge(p3, p1, 16, 16, false);
            var e4 = new Edge(p2, p4, 16, 16, false);
            var e5 = new Edge(p4, p3, 16, 16, false);

            Edges.Add(e1);
            Edges.Add(e2);
            Edges.Add(e3);
            Edges.Add(e4);
            Edges.Add(e5);

            var tri1 = new Triangle {P1 = p1, P2 = p2, P3 = p3, E1 = e2, E2 = e3, E3 = e1, T1 = null, T2 = null, T3 = null, Color = 16};
            Triangles.Add(tri1);
            var tri2 = new Triangle {P1 = p3, P2 = p2, P3 = p4, E1 = e4, E2 = e5, E3 = e2, T1 = null, T2 = null, T3 = tri1, Color = 16};
            Triangles.Add(tri2);
            tri1.T1 = tri2;
        }

        /// <summary>
        /// The placement that scales and centres the template so that it fills a width x height
        /// image; with sameScale the smaller scale serves both axes, so the whole template shows.
        /// An axis along which the template has no extent takes the other axis' scale.
        /// </summary>
        public TemplateMeta FitTo(int width, int height, bool sameScale)
        {
            if (Points.Count == 0)
            {
                return new TemplateMeta(width / 2f, height / 2f, 1f, 1f);
            }
            // Example: ox in [0, 10], oy in [0, 20] and a 100 × 100 image give scales 10 and 5.
            // With sameScale both are 5, and the offsets are 50 − 5·5 = 25 and 50 − 5·10 = 0.
            float minX = Points.Min(p => p.ox), maxX = Points.Max(p => p.ox);
            float minY = Points.Min(p => p.oy), maxY = Points.Max(p => p.oy);
            float scaleX = width / (maxX - minX);
            float scaleY = height / (maxY - minY);
            if (sameScale)
            {
                scaleX = scaleY = Math.Min(scaleX, scaleY);
            }
            // A zero extent makes a scale infinite. With sameScale, Min has already picked the
            // finite one. A single point makes both infinite, and they fall back to 1.
            if (float.IsInfinity(scaleX))
            {
                scaleX = float.IsInfinity(scaleY) ? 1f : scaleY;
            }
            if (float.IsInfinity(scaleY))
            {
                scaleY = scaleX;
            }
            return new TemplateMeta(width / 2f - scaleX * (minX + maxX) / 2f, height / 2f - scaleY * (minY + maxY) / 2f,
                scaleX, scaleY);
        }

        /// <summary>
        /// The depth of the template's surface at template coordinates (x, y): interpolated between
        /// the corner depths of the triangle that holds the point, or the depth of the nearest
        /// corner outside all triangles; 0 for an empty template.
        /// </summary>
        public float DepthAt(float x, float y)
        {
            // The small tolerance keeps points on a shared side, or just past it because of
            // rounding, from missing every triangle.
            const float Eps = 1e-4f;
            foreach (Triangle t in Triangles)
            {
                // det is zero only for a triangle whose corners lie on one line, and such
                // triangles are skipped. Example: corners (0,0), (1,0), (0,1) with depths 0, 4, 8
                // at (0.25, 0.25) give det 1, a 0.5, b 0.25, c 0.25, so the depth is 0.25·4 +
                // 0.25·8 = 3.
                float det = (t.P2.oy - t.P3.oy) * (t.P1.ox - t.P3.ox) + (t.P3.ox - t.P2.ox) * (t.P1.oy - t.P3.oy);
                if (det == 0) continue;
                float a = ((t.P2.oy - t.P3.oy) * (x - t.P3.ox) + (t.P3.ox - t.P2.ox) * (y - t.P3.oy)) / det;
                float b = ((t.P3.oy - t.P1.oy) * (x - t.P3.ox) + (t.P1.ox - t.P3.ox) * (y - t.P3.oy)) / det;
                float c = 1 - a - b;
                // The first triangle in list order that holds the point decides the depth.
                if (a >= -Eps && b >= -Eps && c >= -Eps)
                {
                    return a * t.P1.Z + b * t.P2.Z + c * t.P3.Z;
                }
            }
            // Every point is sorted by squared distance, and the first one is taken.
            Point? nearest = Points.OrderBy(p => (p.ox - x) * (p.ox - x) + (p.oy - y) * (p.oy - y)).FirstOrDefault();
            return nearest?.Z ?? 0f;
        }

        /// <summary>
        /// Only points and edges that some triangle reaches are copied. IsSet and View in the copy
        /// keep the defaults of a new Template.
        /// </summary>
        public Template Clone()
        {
            var result = new Template();
            //add points, must take care for same references to points
            foreach (Triangle tri in Triangles)
            {
                Point pt1 = new Point(tri.P1.X, tri.P1.Y, true) {Z = tri.P1.Z};
                // An equal point already in the copy is reused, so corners shared in the source
                // stay one shared object in the copy.
                int idx = result.Points.IndexOf(pt1);
                if (idx == -1)
                    result.Points.Add(pt1);
                else
                    pt1 = result.Points[idx];
                Point pt2 = new Point(tri.P2.X, tri.P2.Y, true) {Z = tri.P2.Z};
                idx = result.Points.IndexOf(pt2);
                if (idx == -1)
                    result.Points.Add(pt2);
                else
                    pt2 = result.Points[idx];
                Point pt3 = new Point(tri.P3.X, tri.P3.Y, true) {Z = tri.P3.Z};
                idx = result.Points.IndexOf(pt3);
                if (idx == -1)
                    result.Points.Add(pt3);
                else
                    pt3 = result.Points[idx];

                //add edges
                Edge e1 = null;
                Edge tEdge;   
                // The edge's Left, Right and Hard values are copied from the source. If the source
                // has no edge between these corners, the triangle's edge stays null.
                if (Edges.findEdge(tri.P2, tri.P3, out tEdge) != 0)
                {
                    if (result.Edges.findEdge(pt2, pt3, out e1) == 0)
                    {
                        e1 = new Edge(pt2, pt3, tEdge.Left, tEdge.Right, tEdge.Hard);
                        result.Edges.Add(e1);
                    }
                }

                Edge e2 = null;
                if (Edges.findEdge(tri.P3, tri.P1, out tEdge) != 0)
                {
                    if (result.Edges.findEdge(pt3, pt1, out e2) == 0)
                    {
                        e2 = new Edge(pt3, pt1, tEdge.Left, tEdge.Right, tEdge.Hard);
                        result.Edges.Add(e2);
                    }
                }

                Edge e3 = null;
                if (Edges.findEdge(tri.P1, tri.P2, out tEdge) != 0)
                {
                    if (result.Edges.findEdge(pt1, pt2, out e3) == 0)
                    {
                        e3 = new Edge(pt1, pt2, tEdge.Left, tEdge.Right, tEdge.Hard);
                        result.Edges.Add(e3);
                    }
                }

                //add triangle
                var newTri = new Triangle {P1 = pt1, P2 = pt2, P3 = pt3, E1 = e1, E2 = e2, E3 = e3, T1 = null, T2 = null, T3 = null, Color = tri.Color};
                //add neighbours
                result.SetTriangleNeighboursWithEdges(newTri);
                result.Triangles.Add(newTri);
            }

            return result;
        }

        /// <summary>
        /// Each edge point is scaled and shifted back by half a scale unit. With scale 4, point
        /// (10, 5) is drawn at (38, 18). Hard edges are drawn blue and soft ones purple.
        /// </summary>
        public void Paint(Graphics gr, double scale)
        {
            using var blue = new Pen(Color.Blue);
            using var purple = new Pen(Color.Purple);
            foreach (Edge edge in Edges)
            {
                PointF p1 = new PointF((float) (edge.P1.X*scale - scale/2), (float) (edge.P1.Y*scale - scale/2));
                PointF p2 = new PointF((float) (edge.P2.X*scale - scale/2), (float) (edge.P2.Y*scale - scale/2));
                if (edge.Hard)
                    gr.DrawLine(blue, p1, p2);
                else
                    gr.DrawLine(purple, p1, p2);
            }
        }
    }
}
