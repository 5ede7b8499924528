/*
 * A list of integer points with a public flag marking the path as closed.
 */
namespace Img4Dat;

public class iPolygonPath : List<iPoint>
{
    public bool Closed;
}
