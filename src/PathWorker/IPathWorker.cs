/*
 * Contract for a step that takes polygon paths and returns transformed ones.
 */
namespace Img4Dat.PathWorker;

public interface IPathWorker
{
    PolygonPaths DoWork(PolygonPaths polygonPath);
}
