/*
 * Thins polygon paths in place. It repeatedly removes the one point that lies closest to the line
 * through its two neighbours, as long as that distance is at most 0.5. After each removal the path
 * is scanned again from the start. Paths of two or fewer points are left unchanged, and the same
 * collection is returned.
 */
using System;

namespace Img4Dat.PathWorker
{
    public class DouglasPeuckerPathWorker : IPathWorker
    {
        public PolygonPaths DoWork(PolygonPaths polygonPaths)
        {
            for (int pathsCounter = 0; pathsCounter < polygonPaths.Count; pathsCounter++)
            {
                PolygonPath path = polygonPaths[pathsCounter];
                if (path.Count <= 2)
                    continue;
                while (true)
                {
                    int iMin = 1;
                    int iMax = path.Count;
                    if (path.IsClosed)
                    {
                        // For a closed path, i runs over every index and neighbours wrap around
                        // through the modulo, so any point can be the middle one.
                        iMin = 0;
                        iMax = path.Count;
                    }
                    else
                    {
                        // For an open path, the middle points range from index 2 to Count − 3. For
                        // example, Count 6 gives i = 1 and 2, so only points 2 and 3 can be
                        // removed.
                        iMin = 1;
                        iMax = path.Count - 3;
                    }
                    if (path.Count <= 2) break;
                    int removablePointIndex = -1;
                    // Starting minErr at 100 means only distances below 100 can be chosen; the 0.5
                    // test below decides removal.
                    double minErr = 100;
                    for (int i = iMin; i < iMax; i++)
                    {
                        Point a = path[i%path.Count];
                        Point b = path[(i + 1)%path.Count];
                        Point c = path[(i + 2)%path.Count];

                        double dist = linePointDist(a, c, b);
                        if (dist < minErr)
                        {
                            minErr = dist;
                            removablePointIndex = (i + 1)%path.Count;
                        }
                    }
                    if (removablePointIndex == -1 || minErr > 0.5)
                        break;
                    path.RemoveAt(removablePointIndex);
                }
            }
            return polygonPaths;
        }

        /// <summary>
        /// Returns the distance of C from the line through A and B as |cross| / |AB|. When A and B
        /// coincide this is 0/0 = NaN, which fails dist &lt; minErr, so such a point is never
        /// chosen.
        /// </summary>
        private double linePointDist(Point A, Point B, Point C)
        {
            double dist = cross(A, B, C)/distance(A, B);
            return Math.Abs(dist);
        }

        private double cross(Point A, Point B, Point C)
        {
            var AB = new Point(B.X - A.X, B.Y - A.Y);
            var AC = new Point(C.X - A.X, C.Y - A.Y);
            return AB.X*AC.Y - AB.Y*AC.X;
        }

        private double distance(Point A, Point B)
        {
            double d1 = A.X - B.X;
            double d2 = A.Y - B.Y;

            return Math.Sqrt(d1*d1 + d2*d2);
        }
    }
}
