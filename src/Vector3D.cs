/*
 * Lifts a 2D point to homogeneous coordinates with Z = 1 and forms cross products of such vectors.
 * The cross product of two lifted points gives the line through them.
 */
namespace Img4Dat
{
    public class Vector3D
    {
        public Vector3D(Point point)
        {
            X = point.X;
            Y = point.Y;
            Z = 1;
        }
        private Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public static Vector3D KreuzProdukt(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.Y*b.Z - a.Z*b.Y,
                                a.Z*b.X - a.X*b.Z,
                                a.X*b.Y - a.Y*b.X);
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
