namespace Img4Dat.PathWorker {
    public interface IPathWorker {
        /// <summary>
        /// HalveSingleStepsPathWorker returns a new collection and leaves its input unchanged.
        /// </summary>
        PolygonPaths DoWork(PolygonPaths polygonPath);
    }
}
