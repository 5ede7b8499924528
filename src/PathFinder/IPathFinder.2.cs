/*
 * Contract that turns a ByteMatrix into a set of polygon paths.
 */
namespace Img4Dat.PathFinder {
    public interface IPathFinder {
        PolygonPaths DetectPath(ByteMatrix matrix);
    }
}
