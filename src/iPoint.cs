/*
 * An integer pixel position with a Direction, Down by default; equality compares only x and y and
 * ignores the direction.
 */
namespace Img4Dat;

public class iPoint(int x, int y, Direction d) : IEquatable<iPoint>
{
    public int x = x;
    public int y = y;
    public Direction d = d;

    public iPoint(int x, int y) : this(x, y, Direction.Down)
    {
    }

    public bool Equals(iPoint? other)
    {
        return x == other.x && y == other.y;
    }

    public override string ToString()
    {
        return $"{x,3}:{y,3}";
    }
}
