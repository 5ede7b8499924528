/*
 * Represents a cubic Bézier curve by its start point, two control points and end point. It can
 * evaluate the curve at a parameter t and flatten it into a polyline. Flattening halves the curve
 * recursively at de Casteljau midpoints until each piece is flat enough or ten levels deep. Each
 * final piece adds one point between the two end points.
 */
using System;
using System.Text;

namespace Img4Dat
{
    public class CubicBezier
    {
        public Point P0 { get; set; } //start
        public Point P1 { get; set; } //ctrl1
        public Point P2 { get; set; } //ctrl2
        public Point P3 { get; set; } //end
        public CubicBezier(Point p0, Point p1, Point p2, Point p3)
        {
            this.P0 = p0;
            this.P1 = p1;
            this.P2 = p2;
            this.P3 = p3;
        }
        /// <summary>
        /// Uses the Bernstein weights (1−t)³, 3(1−t)²t, 3(1−t)t² and t³, which always sum to 1. At
        /// t = 0.5 they are 0.125, 0.375, 0.375 and 0.125; t = 0 gives P0 and t = 1 gives P3. t is
        /// not clamped.
        /// </summary>
        public Point Sample(double t)
        {
            double tr = 1 - t; //reverse t;
            double ttr = tr*tr*tr;
            double ttrr = 3*tr*tr*t;
            double tttr = 3*tr*t*t;
            double ttt = t*t*t;
            return P0*ttr + P1*ttrr + P2*tttr + P3*ttt;
        }

        /// <summary>
        /// Coordinates are written with the invariant culture and at most three decimals, so 2.5
        /// becomes "2.5", 3 becomes "3" and 1/3 becomes "0.333", whatever the machine's locale.
        /// </summary>
        public override string ToString()
        {
            var stb = new StringBuilder();
            stb.Append("CubicBezier: (<");
            stb.Append(P0.X.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append(", ");
            stb.Append(P0.Y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append("> ");

            stb.Append("<");

            stb.Append(P1.X.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append(", ");
            stb.Append(P1.Y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append("> ");

            stb.Append("<");

            stb.Append(P2.X.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append(", ");
            stb.Append(P2.Y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append("> ");

            stb.Append("<");

            stb.Append(P3.X.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append(", ");
            stb.Append(P3.Y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            stb.Append(">)");

            return stb.ToString();
        }

        /// <summary>
        /// The list starts with P0, then holds one midpoint per final piece in order of t, and ends
        /// with P3, so it always has at least three points.
        /// </summary>
        public PointList ToPoints()
        {
            var pointList = new PointList();
            pointList.Add(new Point(P0.X, P0.Y));
            recursive_bezier(0, P0.X, P0.Y, P1.X, P1.Y, P2.X, P2.Y, P3.X, P3.Y, pointList);
            pointList.Add(new Point(P3.X, P3.Y));
            return pointList;
        }

        private void recursive_bezier(int depth, double x1, double y1,
                                      double x2, double y2,
                                      double x3, double y3,
                                      double x4, double y4, PointList l)
        {
            // These midpoints split the piece at t = 0.5. (x1234, y1234) is the curve point there.
            // The left half has control points 1, 12, 123 and 1234; the right half has 1234, 234,
            // 34 and 4.
            double x12 = (x1 + x2)/2;
            double y12 = (y1 + y2)/2;
            double x23 = (x2 + x3)/2;
            double y23 = (y2 + y3)/2;
            double x34 = (x3 + x4)/2;
            double y34 = (y3 + y4)/2;
            double x123 = (x12 + x23)/2;
            double y123 = (y12 + y23)/2;
            double x234 = (x23 + x34)/2;
            double y234 = (y23 + y34)/2;
            double x1234 = (x123 + x234)/2;
            double y1234 = (y123 + y234)/2;

            // dx and dy span the chord from the piece's first to its last control point.
            double dx = x4 - x1;
            double dy = y4 - y1;
            // d2 and d3 are the control points' distances from the chord times its length L, so
            // (d2 + d3)² < 0.25·L² means the two distances sum to under 0.5. A curve whose points
            // all coincide never passes that test, so the depth ends the split after 1024 pieces.
            double d2 = Math.Abs((x2 - x4) * dy - (y2 - y4) * dx);
            double d3 = Math.Abs((x3 - x4) * dy - (y3 - y4) * dx);
            if (depth >= 10 || (d2 + d3) * (d2 + d3) < 0.25 * (dx * dx + dy * dy))
            {
                // A final piece adds only its midpoint. Its ends come from the neighbouring pieces
                // or from ToPoints.
                l.Add(new Point(x1234, y1234));
                return;
            }
            // The left half is recursed first so that points are appended in increasing t.
            recursive_bezier(depth + 1, x1, y1, x12, y12, x123, y123, x1234, y1234, l);
            recursive_bezier(depth + 1, x1234, y1234, x234, y234, x34, y34, x4, y4, l);
        }
    }
}
