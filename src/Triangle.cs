/*
 * Models one triangle by its three corner points, three edges and three neighbouring triangles,
 * with an id taken from a shared static counter. Assigning an edge records this triangle as that
 * edge's left or right triangle, depending on whether the edge runs with the P1→P2→P3 order.
 * PointInTriangle classifies a point as inside the triangle, on a side, or beyond a side using
 * cross products.
 */
namespace Img4Dat
{
    public class Triangle
    {
        int color;
        Point p1;
        Point p2;
        Point p3;
        int id;
        Edge e1, e2, e3;
        Triangle t1, t2, t3;
        /// <summary>
        /// Each constructor call takes the current value of this counter and then increments it, so
        /// ids follow creation order.
        /// </summary>
        public static int TriangleId;

        public int Id { get => id; set => id = value; }
        public Triangle()
        {
            Id = TriangleId++;
        }
        public int Color
        {
            get { return color; }
            set
            {
                if (color != value)
                    color = value;
            }
        }
        public Point P1
        {
            get => p1;
            set => p1 = value;
        }
        public Point P2
        {
            get => p2;
            set => p2 = value;
        }
        public Point P3
        {
            get => p3;
            set => p3 = value;
        }

        /// <summary>
        /// The test reads the current P1–P3, so the corners must be set before the edges. An edge
        /// matching a directed side P1→P2, P2→P3 or P3→P1 gets this triangle as its LeftTriangle;
        /// any other edge, including a reversed side, gets it as its RightTriangle.
        /// </summary>
        public Edge E1
        {
            get { return e1; }
            set
            {
                e1 = value;
                if (e1.P1 == P1 && e1.P2 == P2 ||
                    e1.P1 == P2 && e1.P2 == P3 ||
                    e1.P1 == P3 && e1.P2 == P1)
                    e1.LeftTriangle = this;
                else
                    e1.RightTriangle = this;
            }
        }
        public Edge E2
        {
            get { return e2; }
            set
            {
                e2 = value;
                if (e2.P1 == P1 && e2.P2 == P2 ||
                    e2.P1 == P2 && e2.P2 == P3 ||
                    e2.P1 == P3 && e2.P2 == P1)
                    e2.LeftTriangle = this;
                else
                    e2.RightTriangle = this;
            }
        }
        public Edge E3
        {
            get { return e3; }
            set
            {
                e3 = value;
                if (e3.P1 == P1 && e3.P2 == P2 ||
                    e3.P1 == P2 && e3.P2 == P3 ||
                    e3.P1 == P3 && e3.P2 == P1)
                    e3.LeftTriangle = this;
                else
                    e3.RightTriangle = this;
            }
        }
        public Triangle T1
        {
            get => t1;
            set => t1 = value;
        }
        public Triangle T2
        {
            get => t2;
            set => t2 = value;
        }
        public Triangle T3
        {
            get => t3;
            set => t3 = value;
        }

        public override string ToString()
        {
            return string.Format("3 16 {0} {1} {2}", P1, P2, P3);
        }

        /// <summary>
        /// Returns -3, -1 or -2 when p lies beyond side P1P2, P2P3 or P3P1, and 3, 1 or 2 when p is
        /// within 0.0001 of that side's line; the magnitude names the corner opposite that side. It
        /// returns 0 when all three crosses are below -0.0001. For example, with P1=(0,0),
        /// P2=(0,1), P3=(1,0) and p=(0.2,0.2), the crosses are -0.2, -0.6 and -0.2, giving 0.
        /// </summary>
        public int PointInTriangle(Point p)
        {
            Point v1 = new Point(P2.X - P1.X, P2.Y - P1.Y);
            Point v2 = new Point(p.X - P1.X, p.Y - P1.Y);
            double cross12 = v1.X * v2.Y - v1.Y * v2.X;
            if (cross12 > 0.0001) return -3;

            Point v3 = new Point(P3.X - P2.X, P3.Y - P2.Y);
            Point v4 = new Point(p.X - P2.X, p.Y - P2.Y);
            double cross23 = v3.X * v4.Y - v3.Y * v4.X;
            if (cross23 > 0.0001) return -1;

            Point v5 = new Point(P1.X - P3.X, P1.Y - P3.Y);
            Point v6 = new Point(p.X - P3.X, p.Y - P3.Y);
            double cross31 = v5.X * v6.Y - v5.Y * v6.X;
            if (cross31 > 0.0001) return -2;

            // All outside tests run first, so a point beyond one side and on another side's line
            // counts as outside.
            if (cross12 > -0.0001) return 3;
            if (cross23 > -0.0001) return 1;
            if (cross31 > -0.0001) return 2;

            return 0;
        }

        /// <summary>
        /// Compares signs of three cross products with strict &gt;0 and no tolerance. It returns
        /// true only when the sign pattern places p on the inner side of all three edges.
        /// </summary>
        public bool PointInTriangleOld(Point p)
        {
            double x = p.X - P1.X;
            double y = p.Y - P1.Y;
            //计算p1到p2方向和到p向量的叉乘  
            bool isTriangle = (P2.X - P1.X) * y - (P2.Y - P1.Y) * x > 0;
            if ((P3.X - P1.X) * y - (P3.Y - P1.Y) * x > 0 == isTriangle) return false;
            if ((P3.X - P2.X) * (p.Y - P2.Y) - (P3.Y - P2.Y) * (p.X - P2.X) > 0 !=
                  isTriangle) return false;
            return true;
        }
        /// <summary>
        /// Uses the same layout as ToString(), but puts the given text in the second field where
        /// the default writes 16.
        /// </summary>
        public string ToString(string color)
        {
            return string.Format("3 {3} {0} {1} {2}", P1, P2, P3, color);
        }
    }
}
