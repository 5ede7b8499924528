/*
 * Models a straight edge between two Point objects, with two byte side values, triangle links and
 * a hard flag, and tests how it meets another edge. Cut classifies the meeting from cross-product
 * signs, CalcCutPoint computes where the two lines meet, and Equals ignores direction.
 */
using log4net;
using System;
using System.Reflection;

namespace Img4Dat
{
    public class Edge : IEquatable<Edge>
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public int Id { get; set; }
        public Point P1 { get; set; }
        public Point P2 { get; set; }
        public Triangle LeftTriangle { get; set; }
        public Triangle RightTriangle { get; set; }
        public byte Left { get; set; }
        public byte Right { get; set; }
        public bool Hard { get; set; }
        /// <summary>
        /// Shared by every Edge: each constructor call takes the current value as its Id and then
        /// increments it.
        /// </summary>
        public static int EdgeId = 0;
        public Edge(Point p1, Point p2, byte l, byte r, bool hard)
        {
            Id = EdgeId++;
            P1 = p1;
            P2 = p2;
            Left = l;
            Right = r;
            Hard = hard;
        }
        public override string ToString()
        {
            return string.Format("2 24 {0} {1}", P1, P2);
        }
        /// <summary>
        /// Direction does not count, so A-B equals B-A under Point.Equals.
        /// </summary>
        public bool Equals(Edge other)
        {
            return (P1.Equals(other.P1) && P2.Equals(other.P2)) ||
                (P1.Equals(other.P2) && P2.Equals(other.P1));
        }
        /// <summary>
        /// Returns 0 for null, for no crossing, or when both ends of one edge lie on the same side
        /// of the other. It returns 11, 12, 21 or 22 when the edges share an endpoint object (first
        /// digit is this edge's end, second the other's). It returns 132, 142, 314 or 324 when k1,
        /// k2, k4 or k5 is zero. Otherwise it returns the sign of k1. For example, (0,0)-(2,0)
        /// against (1,-1)-(1,1) gives k1 = -2, k2 = 2, k4 = 2, k5 = -2, so the result is -1.
        /// </summary>
        public int Cut(Edge other)
        {
            try
            {
                if (other == null)
                    return 0;
                if (ReferenceEquals(P1, other.P1))
                    return 11;
                if (ReferenceEquals(P1, other.P2))
                    return 12;
                if (ReferenceEquals(P2, other.P1))
                    return 21;
                if (ReferenceEquals(P2, other.P2))
                    return 22;
                var D1 = new Point(P2.X - P1.X, P2.Y - P1.Y);
                var D2 = new Point(other.P1.X - P1.X, other.P1.Y - P1.Y);

                var k1 = D1.X * D2.Y - D1.Y * D2.X;

                var D3 = new Point(other.P2.X - P1.X, other.P2.Y - P1.Y);

                var k2 = D1.X * D3.Y - D1.Y * D3.X;

                if (Math.Sign(k1) == Math.Sign(k2))
                    return 0;

                D1 = new Point(other.P2.X - other.P1.X, other.P2.Y - other.P1.Y);
                D2 = new Point(this.P1.X - other.P1.X, this.P1.Y - other.P1.Y);

                var k4 = D1.X * D2.Y - D1.Y * D2.X;

                D3 = new Point(this.P2.X - other.P1.X, this.P2.Y - other.P1.Y);

                var k5 = D1.X * D3.Y - D1.Y * D3.X;

                if (Math.Sign(k4) == Math.Sign(k5))
                    return 0;

                if (k1 == 0)
                    return 132;
                if (k2 == 0)
                    return 142;
                if (k4 == 0)
                    return 314;
                if (k5 == 0)
                    return 324;

                return k1 > 0 ? 1 : -1;
            }
            catch (Exception)
            {
                // The exception is logged together with both edges and then rethrown unchanged.
                log.ErrorFormat("Cut {0} with {1}", this, other);
                throw;
            }
        }
        public Point CalcCutPoint(Edge other)
        {
            var A = new Vector3D(P1);
            var B = new Vector3D(P2);
            var C = new Vector3D(other.P1);
            var D = new Vector3D(other.P2);

            var x2 = Vector3D.KreuzProdukt(A, B);
            var x1 = Vector3D.KreuzProdukt(C, D);
            var x = Vector3D.KreuzProdukt(x2, x1);
            // A zero Z is returned as null here, whereas GeometryHelper.CutTwoLines throws in that
            // case.
            return x.Z == 0 ? null : new Point((float)(x.X / x.Z), (float)(x.Y / x.Z));
        }
        public Point findOtherPoint(Point actual)
        {
            // Compares by reference, so an argument that is neither endpoint yields P1.
            return ReferenceEquals(P1, actual) ? P2 : P1;
        }
        public string ToString(string color)
        {
            return string.Format("2 {2} {0} {1}", P1, P2, color);
        }
    }
}
