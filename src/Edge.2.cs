using System;
using log4net;
using System.Reflection;

namespace Img4Dat {
    /// <summary>
    /// Line segment with a byte value for each side and an optional triangle on each side.
    /// </summary>
    public class Edge : IEquatable<Edge> {
        /// <summary>
        /// Shared by all edges; each constructor takes the current value as Id and then increments
        /// it.
        /// </summary>
        public static int EdgeId = 0;
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public int Id {
            get;
            set;
        }

        public Point P1 {
            get;
            set;
        }

        public Point P2 {
            get;
            set;
        }

        public Triangle LeftTriangle {
            get;
            set;
        }

        public Triangle RightTriangle {
            get;
            set;
        }

        public byte Left {
            get;
            set;
        }

        public byte Right {
            get;
            set;
        }

        public bool Hard {
            get;
            set;
        }

        public Edge(Point p1, Point p2, byte l, byte r, bool hard) {
            Id = EdgeId++;
            P1 = p1;
            P2 = p2;
            Left = l;
            Right = r;
            Hard = hard;
        }

        /// <summary>
        /// return 0 = no 
        /// return 11 = equal on p1 of this
        /// return 12 = equal on p1 of this
        /// return 21 = equal on p2 of this
        /// return 22 = equal on p2 of this
        /// returnd 132 = point p1 of other lies on the line of this
        /// returnd 142 = point p2 of other lies on the line of this
        /// returnd 314 = point p1 of this lies on the line of other
        /// returnd 324 = point p2 of this lies on the line of other
        ///   
        /// returnd  1 = there is a cut and p1 of other is on the positive side of this
        /// returnd -1 = there is a cut and p1 of other is on the negative side of this
        /// </summary>
        public int Cut(Edge other) {
            try {
                if(other == null)
                    return 0;
                
                // Shared endpoints are reported before any crossing test, so edges that meet at a
                // vertex never return 1 or -1.
                if(P1 == other.P1) return 11;
                if(P1 == other.P2) return 12;
                if(P2 == other.P1) return 21;
                if(P2 == other.P2) return 22;

                // Vektor params
                Point v1 = new Point(P2.X - P1.X, P2.Y - P1.Y);
                
                // I. cut for this
                
                Point u = new Point(other.P1.X - P1.X, other.P1.Y - P1.Y);
                // Cross product of this edge's direction with the vector to other.P1; its sign
                // gives the side. Example: this (0,0)-(2,0) and other.P1 (1,1) give 2*1-0*1 = 2.
                double cu = v1.X * u.Y - v1.Y * u.X;

                Point w1 = new Point(other.P2.X - P1.X, other.P2.Y - P1.Y);
                double cw1 = v1.X * w1.Y - v1.Y * w1.X;

                // Both endpoints on one side means no crossing; collinear edges, where both
                // products are zero, also return 0 here.
                if(Math.Sign(cu) == Math.Sign(cw1))
                    return 0; // no cut at all

                // II. Cut for other
                Point v2 = new Point(other.P2.X - other.P1.X, other.P2.Y - other.P1.Y);

                Point u2 = new Point(this.P1.X - other.P1.X, this.P1.Y - other.P1.Y);
                double cu2 = v2.X * u2.Y - v2.Y * u2.X;

                Point w2 = new Point(this.P2.X - other.P1.X, this.P2.Y - other.P1.Y);
                double cw2 = v2.X * w2.Y - v2.Y * w2.X;

                if(Math.Sign(cu2) == Math.Sign(cw2))
                    return 0; // no cut at all

                // finish
                if(cu == 0.0)
                    return 132;

                if(cw1 == 0.0)
                    return 142;

                if(cu2 == 0.0)
                    return 314;

                if(cw2 == 0.0)
                    return 324;



                // Proper crossing: the sign of cu gives the side of other.P1.
                if(cu > 0.0)
                    return 1;
                return -1;
            } catch (Exception) {
                // Rethrows, so the caller still gets the original exception.
                log.ErrorFormat("Cut {0} with {1}", this, other);
                throw;
            }

        }

        /// <summary>
        /// Intersects the infinite lines through both edges, not the segments; a zero Z has no
        /// finite point and gives null.
        /// </summary>
        public Point CalcCutPoint(Edge other) {
            Vector3D v11 = new Vector3D(P1);
            Vector3D v12 = new Vector3D(P2);
            Vector3D l1 = Vector3D.KreuzProdukt(v11, v12);

            Vector3D v21 = new Vector3D(other.P1);
            Vector3D v22 = new Vector3D(other.P2);
            Vector3D l2 = Vector3D.KreuzProdukt(v21, v22);

            Vector3D cut = Vector3D.KreuzProdukt(l1, l2);
            
            if(cut.Z == 0.0)
                return null;
            
            return new Point(cut.X / cut.Z, cut.Y / cut.Z);
        }

        /// <summary>
        /// find the other point of the edge which is not the actual point
        /// </summary>
        public Point findOtherPoint(Point actual) {
            // If actual is neither endpoint, P1 is returned.
            if(P1 == actual)
                return P2;

            return P1;
        }

        public bool Equals(Edge other) {
            // Direction is ignored: (a,b) equals (b,a).
            if(P1.Equals(other.P1) && P2.Equals(other.P2) 
                || (P1.Equals(other.P2) && P2.Equals(other.P1)))
                return true;

            return false;
        }

        public string ToString(string color) {
            return string.Format("2 {2} {0} {1}", P1, P2, color);
        }

        public override string ToString() {
            return string.Format("2 24 {0} {1}", P1, P2);
        }

    }
}
