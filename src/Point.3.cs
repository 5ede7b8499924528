/*
 * Represents a 2D graph vertex whose coordinates live in a System.Windows.Vector, together with
 * the edges that touch it, a visited flag and per-side byte values that default to 16. The
 * arithmetic operators build new points from the coordinates, but Normalize changes the given
 * point itself. IsInside first checks the graph's bounds, then counts signed crossings between a
 * helper edge and the graph's edges.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Img4Dat
{
    public class Point : IEquatable<Point>
    {
        private Vector v = new Vector();
        public byte right = 16,
                    left = 16;
        public double X { get { return v.X; } set { v.X = value; } }
        public double Y { get { return v.Y; } set { v.Y = value; } }
        /// <summary>
        /// ox and oy are set only by the three-argument constructor, which stores the starting
        /// coordinates there.
        /// </summary>
        public double ox, oy, Z;
        bool ad;
        public bool Visited { get => ad; set => ad = value; }
        /// <summary>
        /// Degree counts the entries in Edges, so it follows any list assigned through the setter.
        /// </summary>
        public int Degree => edges.Count;
        private List<Edge> edges = new List<Edge>();
        public List<Edge> Edges { get => edges; set => edges = value; }
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
        public Point(double x, double y, bool o)
        {
            X = x;
            Y = y;
            ox = x;
            oy = y;
        }
        public override string ToString()
        {
            // Writes X, Y and a zero third value, separated by spaces; replacing commas turns a
            // decimal comma into a dot, so 1,5 becomes 1.5.
            return String.Format("{0} {1} 0 ", X, Y).Replace(',', '.');
        }
        public bool Equals(Point other)
        {
            if (other == null)
                return false;
            return X.Equals(other.X) && Y.Equals(other.Y);
        }
        public bool IsInside(Graph graph)
        {
            if (X < graph.Bounds.Left)
                return false;
            if (X > graph.Bounds.Right)
                return false;
            if (Y > graph.Bounds.Top)
                return false;
            if (Y < graph.Bounds.Bottom)
                return false;
            // R sums the signed crossings: a Cut result of -1 or 1 changes it, 0 is ignored, and
            // any other value returns true at once.
            int R = 0;
            Edge engselin = new Edge(this, graph.CalcMin(), 16, 16, true);
            foreach (Edge e in graph.Edges)
            {
                int K = e.Cut(engselin);
                if (K != 0)
                {
                    if (K == -1)
                        R--;
                    else if (K == 1)
                        R++;
                    else
                        return true;
                }
            }
            // Opposite crossings cancel, so one +1 and one -1 give 0 and the point counts as
            // outside.
            return R != 0;
        }
        public double Dist(Point other)
        {
            double dx = X - other.X;
            double dy = Y - other.Y;
            // Gives the squared distance with no square root, unlike Distance: for (0,0) and (3,4)
            // it is 25, not 5.
            return dx * dx + dy * dy;
        }
        public static Point operator +(Point a, Point b)
        {
            Point point = new Point(a.X + b.X, a.Y + b.Y);
            return point;
        }
        public static Point operator -(Point a, Point b)
        {
            Point point = new Point(a.X - b.X, a.Y - b.Y);
            return point;
        }
        public static Point operator *(Point a, double b)
        {
            Point point = new Point(a.X * b, a.Y * b);
            return point;
        }
        public static Point operator /(Point a, double b)
        {
            Point point = new Point(a.X / b, a.Y / b);
            return point;
        }
        public static Point operator -(Point a)
        {
            Vector vector = -a.v;
            Point point = new Point(vector.X, vector.Y);
            return point;
        }
        public static double Distance(Point a, Point b)
        {
            return (a.v - b.v).Length;
        }
        public static Point Normalize(Point point)
        {
            // Normalizes the argument's own vector in place, so the caller's point changes and the
            // same instance is returned.
            point.v.Normalize();
            return point;
        }
        public static double Length(Point point)
        {
            return point.v.Length;
        }
        public static double LengthSquared(Point point)
        {
            return point.v.LengthSquared;
        }
        public static double Dot(Point a, Point b)
        {
            return (a.X * b.X) +
                   (a.Y * b.Y);
        }
        public static double DistanceSquared(Point a, Point b)
        {
            return (a - b).v.LengthSquared;
        }
    }
}
