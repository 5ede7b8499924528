/*
 * Defines plain point and path containers: a double-precision point, and an integer grid point
 * that also carries a Direction. It also defines list-based paths of each with a Closed flag, and
 * a four-value Direction enum.
 */
using System;

namespace Img4Dat {
    public struct dPoint {

        public double X;
        public double Y;

        public dPoint(double x, double y) {
            X = x;
            Y = y;
        }

        public override string ToString() {
            // Each coordinate is printed at least three characters wide with one decimal.
            return string.Format("{0,3:0.0}:{1,3:0.0}", X, Y);
        }
    }

    public class iPoint : IEquatable<iPoint> {
        public int x;
        public int y;
        public Direction d;

        public iPoint(int x, int y, Direction d) {
            this.x = x;
            this.y = y;
            this.d = d;
        }

        public iPoint(int x, int y) {
            this.x = x;
            this.y = y;
            // Without a given direction, a point defaults to Down.
            d = Direction.Down;
        }

        /// <summary>
        /// Equality compares only x and y, so two points with different directions count as equal.
        /// </summary>
        public bool Equals(iPoint other) {
            if(x == other.x && y == other.y)
                return true;

            return false;
        }

        public override string ToString() {
            return string.Format("{0,3}:{1,3}", x, y);
        }
    }

    public class iPolygonPath : System.Collections.Generic.List<iPoint> {
        public bool Closed;
    }

    public class dPolygonPath : System.Collections.Generic.List<dPoint> {
        public bool Closed;
    }

    public enum Direction {
        Up,
        Right,
        Down,
        Left
    };
}
