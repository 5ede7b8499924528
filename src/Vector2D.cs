/*
 * A plain mutable pair of double components, X and Y.
 */
namespace Img4Dat
{
    class Vector2D
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
