/*
 * Removes points from each path, in place, wherever the step to the next point exactly repeats the
 * step before it, so a run of equal steps shrinks to its two ends. For example,
 * (0,0),(1,0),(2,0),(3,0) becomes (0,0),(3,0).
 */
using System;
using System.Linq;
namespace Img4Dat.PathWorker
{
    public class UniteSameDirectionPathWorker : IPathWorker
    {
        public PolygonPaths DoWork(PolygonPaths paths)
        {
            int i = 0;
            while (i < paths.Count)
            {
                PolygonPath path = paths[i];
                if (path.Count == 0)
                {
                    i++;
                    continue;
                }
                double xh, xh1, yh, yh1;
                int j;
                if (path.IsClosed)
                {
                    // A closed path takes the closing step, from the last point back to the first,
                    // as the previous step, so point 0 can be removed too.
                    xh = path[path.Count - 1].X - path[0].X;
                    yh = path[path.Count - 1].Y - path[0].Y;
                    j = 0;
                }
                else
                {
                    xh = path[0].X - path[1].X;
                    yh = path[0].Y - path[1].Y;
                    j = 1;
                }
                while (j < path.Count-1)
                {
                    xh1 = path[j].X - path[j + 1].X;
                    yh1 = path[j].Y - path[j + 1].Y;
                    // Zero-length steps between repeated points are kept. They never become the
                    // previous step.
                    if (xh1 == 0 && yh1 == 0)
                    {
                        j++;
                        continue;
                    }
                    if (xh1 == xh && yh1 == yh)
                    {
                        path.RemoveAt(j);
		                // After a removal, j and the previous step stay the same, so the following
		                // step is compared with that same step.
		                continue;
	                }
	                xh=xh1;
	                yh=yh1;
                    j++;
                }
                i++;
            }
            return paths;
        }
    }
}
