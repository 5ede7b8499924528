/*
 * A value-type pair of double coordinates whose ToString shows each to one decimal.
 */
namespace Img4Dat;

public struct dPoint(double x, double y)
{
    public double X = x;
    public double Y = y;

    public override string ToString()
    {
        return $"{X,3:0.0}:{Y,3:0.0}";
    }
}
