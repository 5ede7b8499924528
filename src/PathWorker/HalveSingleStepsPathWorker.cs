/*
 * Builds a new PolygonPaths in which each path is rewritten point by point by looking at the step
 * to the next point. A step of exactly one unit in X (or, with equal X, in Y) becomes its
 * midpoint. A longer step keeps its start point unless it directly follows a unit step, in which
 * case it also becomes its midpoint. Closed paths wrap around with modulo indexing, while open
 * paths keep their first and last points unchanged. The input is only read.
 */
namespace Img4Dat.PathWorker {
    public class HalveSingleStepsPathWorker : IPathWorker {
        public PolygonPaths DoWork(PolygonPaths paths) {
            PolygonPaths result = new PolygonPaths();
            for(int j = 0; j < paths.Count; j++) {
                PolygonPath path = paths[j];
                PolygonPath resultPolygon = new PolygonPath() { IsClosed = path.IsClosed };
                int i = 0;
                int max = path.Count;
                // Starts true, turns false after a unit-step midpoint and true again after a
                // longer step; it decides whether a longer step keeps its start point or is
                // replaced by its midpoint.
                bool outerVertex = true;
                // Open paths leave their endpoints out of the loop, so no step wraps from the last
                // point back to the first; the endpoints are copied unchanged before and after.
                if(!path.IsClosed) {
                    resultPolygon.Add(new Point(path[0].X, path[0].Y));
                    i = 1;
                    max = path.Count - 1;
                }


                for(; i < max; i++) {
                    // With current X 4 and next X 3, vX is 1 and the emitted X is 3.5; Y stays
                    // that of the current point even when it changes too.
                    double vX = path[i % path.Count].X - path[(i + 1) % path.Count].X;
                    if(vX == 1) {
                        resultPolygon.Add(new Point(path[i % path.Count].X - 0.5, path[i % path.Count].Y));
                        outerVertex = false;
                    } else if(vX == -1) {
                        resultPolygon.Add(new Point(path[i % path.Count].X + 0.5, path[i % path.Count].Y));
                        outerVertex = false;
                    } else if(vX == 0) {
                        // The same halving is done in Y when X is equal; a repeated point (both
                        // deltas zero) emits nothing and leaves outerVertex as it was.
                        double vY = path[i % path.Count].Y - path[(i + 1) % path.Count].Y;
                        if(vY == 1) {
                            resultPolygon.Add(new Point(path[i % path.Count].X, path[i % path.Count].Y - 0.5));
                            outerVertex = false;
                        } else if(vY == -1) {
                            resultPolygon.Add(new Point(path[i % path.Count].X, path[i % path.Count].Y + 0.5));
                            outerVertex = false;
                        } else if(vY != 0) {
                            // After a unit step, the long step is replaced by its midpoint: with
                            // current Y 8 and next Y 2, vY is 6 and the emitted Y is 2 + 3 = 5.
                            if(outerVertex) {
                                resultPolygon.Add(new Point(path[i % path.Count].X, path[i % path.Count].Y));
                            } else {
                                resultPolygon.Add(new Point(path[(i + 1) % path.Count].X, path[(i + 1) % path.Count].Y + vY / 2));
                            }
                            outerVertex = true;
                        }
                    } else {
                        // Any X delta other than 0 or ±1 is handled like the long Y case, halved
                        // along X instead.
                        if(outerVertex) {
                            resultPolygon.Add(new Point(path[i % path.Count].X, path[i % path.Count].Y));
                        } else {
                            resultPolygon.Add(new Point(path[(i + 1) % path.Count].X + vX / 2, path[(i + 1) % path.Count].Y));
                        }
                        outerVertex = true;
                    }

                }

                if(!path.IsClosed) {
                    resultPolygon.Add(new Point(path[path.Count - 1].X, path[path.Count - 1].Y));
                }


                result.Add(resultPolygon);
            }

            return result;
        }
    }
}
