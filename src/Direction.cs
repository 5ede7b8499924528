/*
 * The four axis-aligned headings the path finder's border walk can take.
 */
namespace Img4Dat;

public enum Direction
{
    Up,
    Right,
    Down,
    Left
}
