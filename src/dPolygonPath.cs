/*
 * A list of double-precision points with a public flag marking the path as closed.
 */
namespace Img4Dat;

public class dPolygonPath : List<dPoint>
{
    public bool Closed;
}
