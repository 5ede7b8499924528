using System;
using System.Collections.Generic;

namespace Img4Dat
{
    /// <summary>
    /// A simple base class that fits cubic Bezier curves to a collection of points.
    /// It uses a least-squares fit with Newton-Raphson reparameterization and
    /// numerical stability checks.
    /// </summary>
    public abstract class CurveFitBase
    {
        /// <summary>
        /// Threshold below which a length, squared length or determinant counts as zero;
        /// GenerateBezier also scales it by the chord length.
        /// </summary>
        protected const double EPSILON = 1.1999999518369497e-12;

        /// <summary>
        /// FitCurve makes MAX_ITERS + 1 attempts: one on arc-length parameters and up to four after
        /// Newton-Raphson reparameterization.
        /// </summary>
        protected const int MAX_ITERS = 4;
        /// <summary>
        /// End tangents blend the directions to at most this many nearby points; MID_TANGENT_N_PTS
        /// does the same on each side of a split.
        /// </summary>
        protected const int END_TANGENT_N_PTS = 8;
        protected const int MID_TANGENT_N_PTS = 4;

        /// <summary>
        /// Shared buffers: _arclen[i] is the path length from _pts[0] to _pts[i], while _u is
        /// relative to the current range, so _u[i] belongs to _pts[first + i]. _u holds only the
        /// range last passed to ArcLengthParameterize.
        /// </summary>
        protected readonly List<Point> _pts = new List<Point>(256);
        protected readonly List<double> _arclen = new List<double>(256);
        protected readonly List<double> _u = new List<double>(256);
        /// <summary>
        /// A fit is accepted only when its largest squared point error is strictly below this
        /// value.
        /// </summary>
        protected double _squaredError;

        /// <summary>
        /// Recursive function that performs that fitting algorithm. Given a set of
        /// points, this simply tries to fit a single curve to the points. If that
        /// fails, then it subdivides the points and tries to fit subsets of the points. 
        /// The idea is to continue until there is a single curve that is a "good" fit
        /// for each subset of points.
        /// </summary>
        protected bool FitCurve(int first, int last, Point tanL, Point tanR, out CubicBezier curve, out int split)
        {
            // tanL points from the start into the curve and tanR from the end back into it; each
            // is added to its endpoint. On failure curve holds the last attempt and split the
            // worst point, always strictly between first and last.
            var pts = _pts;
            // Use heuristic if region only has two points in it
            int nPts = last - first + 1;
            if (nPts < 2)
                throw new InvalidOperationException("INTERNAL ERROR: Should always have at least 2 points here");
            // Two points: each control point sits a third of the chord along its tangent, e.g. p0
            // (0,0) and p3 (3,0) give dist 1, so p1 = p0 + tanL.
            if (nPts == 2)
            {
                Point p0 = pts[first];
                Point p3 = pts[last];
                double dist = Point.Distance(p0, p3) / 3.0;
                Point p1 = tanL * dist + p0;
                Point p2 = tanR * dist + p3;
                curve = new CubicBezier(p0, p1, p2, p3);
                split = 0;
                return true;
            }
            // _u must be rebuilt for this range before the loop, since GenerateBezier,
            // Reparameterize and FindMaxSquaredError all read it.
            split = 0;
            // Parameterize points, and attempt to fit curve
            ArcLengthParameterize(first, last);
            curve = null;
            for (int i = 0; i <= MAX_ITERS; ++i)
            {
                // The first attempt uses plain arc-length parameters; later ones refine _u against
                // the previous curve, which is why curve is never null there.
                if (i != 0)
                    Reparameterize(first, last, curve);
                // Generate a curve using least-squared error method
                curve = GenerateBezier(first, last, tanL, tanR);
                // Evaluate the resulting curve, looking for the maximum error
                double sqError = FindMaxSquaredError(first, last, curve, out split);
                // If the max error is small, the curve is good and we're done;
                // otherwise reparameterize and continue
                if (sqError < _squaredError)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Start tangent of the whole point list, always measured from _pts[0] whatever range is
        /// fitted. Directions to later points are averaged with weight (1 - arclen/total)^3, so
        /// nearer points count more; _pts[1] weighs 1.
        /// </summary>
        protected Point GetLeftTangent(int last)
        {
            var pts = _pts;
            var arclen = _arclen;
            double totalLen = arclen[arclen.Count - 1];
            Point ptP0 = pts[0];
            Point tangent = Point.Normalize(pts[1] - ptP0);
            Point vecAccum = tangent;
            double tSum = 1;
            // Limits the blend to points 2..min(8, last - 1), e.g. last = 20 uses points 2 to 8.
            last = Math.Min(END_TANGENT_N_PTS, last - 1);
            for (int i = 2; i <= last; ++i)
            {
                double t = 1 - arclen[i] / totalLen;
                double t3 = t*t*t;
                Point vecCur = Point.Normalize(pts[i] - ptP0);
                vecAccum += vecCur * t3;
                tSum += t3;
            }
            // If the directions cancel out, the plain direction to _pts[1] is kept.
            if (Point.Length(vecAccum) > EPSILON)
                tangent = Point.Normalize(vecAccum / tSum);
            return tangent;
        }

        /// <summary>
        /// Mirror of GetLeftTangent for the end of the list: points from the last point back
        /// inward, weight (arclen/total)^3. With 20 points and first = 0 the loop visits indices 17
        /// down to 11.
        /// </summary>
        protected Point GetRightTangent(int first)
        {
            var pts = _pts;
            var arclen = _arclen;
            double totalLen = arclen[arclen.Count - 1];
            Point ptP3 = pts[pts.Count - 1];
            Point tangent = Point.Normalize(pts[pts.Count - 2] - ptP3);
            Point vecAccum = tangent;
            double tSum = 1;
            first = Math.Max(pts.Count - END_TANGENT_N_PTS - 1, first + 1);
            for (int i = pts.Count - 3; i >= first; --i)
            {
                double t = arclen[i]/totalLen;
                double t3 = t*t*t;
                Point vecCur = Point.Normalize(pts[i] - ptP3);
                vecAccum += vecCur * t3;
                tSum += t3;
            }
            if (Point.Length(vecAccum) > EPSILON)
                tangent = Point.Normalize(vecAccum / tSum);
            return tangent;
        }

        /// <summary>
        /// Tangent at split where two sub-curves join; needs first &lt; split &lt; last. Both
        /// halves measure directions pointing back toward the earlier points, so adding them
        /// averages the two sides. On both sides the weights grow toward split.
        /// </summary>
        protected Point GetCenterTangent(int first, int last, int split)
        {
            var pts = _pts;
            var arclen = _arclen;
            System.Diagnostics.Debug.Assert(first < split && split < last);

            /* Measure in the left direction */
            double totalLeftLen = arclen[split];
            Point ptCenter = pts[split];
            double minLeftArcLen = arclen[first];
            double spanLeftArcLen = totalLeftLen - minLeftArcLen;

            Point vecLeftAccum = new Point(0, 0);
            double tLeftSum = 0;
            int en = Math.Max(first, split - MID_TANGENT_N_PTS);
            for (; en < split; ++en)
            {
                double t = (arclen[en] - minLeftArcLen) / spanLeftArcLen;
                double t3 = t * t * t;
                Point vecCur = Point.Normalize(pts[en] - ptCenter);
                vecLeftAccum += vecCur * t3;
                tLeftSum += t3;
            }
            Point centerTangent1 = Point.Length(vecLeftAccum) > EPSILON && tLeftSum > EPSILON
                                       ? Point.Normalize(vecLeftAccum / tLeftSum)
                                       : Point.Normalize(pts[split - 1] - ptCenter);

            /* Measure in the right direction */
            double totalRightLen = arclen[last] - totalLeftLen;
            int n = Math.Min(last, split + MID_TANGENT_N_PTS);
            Point vecRightAccum = new Point(0, 0);
            double tRightSum = 0;
            en = split + 1;
            for (; en <= n; ++en)
            {
                double t = 1 - (arclen[en] - totalLeftLen) / totalRightLen;
                double t3 = t * t * t;
                Point vecCur = Point.Normalize(ptCenter - pts[en]);
                vecRightAccum += vecCur * t3;
                tRightSum += t3;
            }
            Point centerTangent2 = Point.Length(vecRightAccum) > EPSILON && tRightSum > EPSILON
                                       ? Point.Normalize(vecRightAccum / tRightSum)
                                       : Point.Normalize(ptCenter - pts[split + 1]);
            Point centerTangent = centerTangent1 + centerTangent2;
            // The sides cancel at a sharp reversal; retry with only the immediate neighbours, and
            // if those cancel too return the left direction alone.
            if (Point.LengthSquared(centerTangent) < EPSILON)
            {
                centerTangent1 = Point.Normalize(pts[split - 1] - ptCenter);
                centerTangent2 = Point.Normalize(ptCenter - pts[split + 1]);
                centerTangent = centerTangent1 + centerTangent2;
                if (Point.LengthSquared(centerTangent) < EPSILON)
                    return centerTangent1;
                return Point.Normalize(centerTangent / 2);
            }
            return Point.Normalize(centerTangent / 2);
        }

        /// <summary>
        /// Must run once per new point list with _arclen empty; e.g. points (0,0), (3,4), (3,7)
        /// give 0, 5, 8. A repeated point repeats the previous value.
        /// </summary>
        protected void InitializeArcLengths()
        {
            var pts = _pts;
            var arclen = _arclen;
            int nPts = pts.Count;
            System.Diagnostics.Debug.Assert(arclen.Count == 0);
            arclen.Add(0);
            double dist = 0;
            Point ptPrev = pts[0];
            for (int i = 1; i < nPts; i++)
            {
                Point pt = pts[i];
                dist += Point.Distance(ptPrev, pt);
                arclen.Add(dist);
                ptPrev = pt;
            }
        }

        /// <summary>
        /// Computes the paramater 'u' for a subset of points. This is essentially just
        /// normalizing the arclengths to the range [0..1].
        /// </summary>
        protected void ArcLengthParameterize(int first, int last)
        {
            var arclen = _arclen;
            var u = _u;
            u.Clear();
            double totalLen = arclen[last] - arclen[first];
            double leftLen = arclen[first];
            int nPts = last - first;
            // Both ends are set exactly to 0 and 1; arclen 0, 5, 8 with first 0 and last 2 gives u
            // 0, 0.625, 1.
            u.Add(0);
            for (int i = 1; i < nPts; i++)
                u.Add((arclen[first + i] - leftLen) / totalLen);
            u.Add(1);
        }

        /// <summary>
        /// Use least-squares method to find Bezier control points for region.
        /// </summary>
        protected CubicBezier GenerateBezier(int first, int last, Point tanL, Point tanR)
        {
            // The endpoints stay fixed; only the distances alpha0 and alpha1 along tanL and tanR
            // are solved for, from the 2x2 normal equations of the least-squares error.
            var pts = _pts;
            var u = _u;
            int nPts = last - first + 1;
            Point ptL = pts[first];  // Left endpoint
            Point ptR = pts[last];  // Right endpoint
            double C00 = 0;
            double C01 = 0; // Same thing as C10
            double C11 = 0;
            double X0 = 0;
            double X1 = 0;
            // Point 0 is skipped; at t = 0 and t = 1 A0 and A1 vanish, so the endpoints add
            // nothing to the sums.
            for (int i = 1; i < nPts; ++i)
            {
                double t = u[i];
                double t2 = 1 - t;
                double B0 = t2*t2*t2;
                double B1 = 3*t2*t2*t;
                double B2 = 3*t2*t*t;
                double B3 = t*t*t;
                // The curve with both control points on their endpoints, i.e. alpha0 = alpha1 = 0.
                Point ptInterp = ptL * B0 + ptL * B1 + ptR * B2 + ptR * B3;
                Point vecXInterp = pts[first + i] - ptInterp;  // X - (V0*B0 + V0*B1 + V3*B2 + V3*B3)

                Point A0 = tanL * B1;  // V1 = V0 + A0*t1
                Point A1 = tanR * B2;  // V2 = V3 + A1*t2

                C00 += Point.Dot(A0, A0);
                C01 += Point.Dot(A0, A1);
                C11 += Point.Dot(A1, A1);
                X0 += Point.Dot(A0, vecXInterp);
                X1 += Point.Dot(A1, vecXInterp);
            }
            // Cramer's rule on [C00 C01; C01 C11] * [alpha0 alpha1] = [X0 X1].
            double det = C00*C11 - C01*C01;
            double alpha0, alpha1;
            if (Math.Abs(det) >= EPSILON)
            {
                double detA = X0*C11 - C01*X1;
                double detB = C00*X1 - C01*X0;
                alpha0 = detA / det;
                alpha1 = detB / det;
            }
            else
            {
                alpha0 = alpha1 = 0;
            }
            double len = Point.Distance(ptL, ptR);
            // Scaled by the chord length so the near-zero test for alpha is relative to the curve
            // size.
            double epsilon = EPSILON * len;

            /* If alpha negative or near zero, heuristically set alpha-s equal to 1/3 straight-line length */
            if (Math.Abs(det) < EPSILON || alpha0 < epsilon || alpha1 < epsilon)
            {
                double dist = len / 3.0;
                Point ptC0 = tanL * dist + ptL;
                Point ptC1 = tanR * dist + ptR;
                return new CubicBezier(ptL, ptC0, ptC1, ptR);
            }
            /* Standard algorithm for alpha-s that isn't oscillating */
            else
            {
                Point ptC0 = tanL * alpha0 + ptL;
                Point ptC1 = tanR * alpha1 + ptR;
                return new CubicBezier(ptL, ptC0, ptC1, ptR);
            }
        } 

        /// <summary>
        /// Given set of points and their paramaterization, try to find a better one by
        /// moving the points closer to the curve using the Newton-Raphson method.
        /// </summary>
        //  Assume: (curve != null)
        //  Assume: (last - first + 1 > 2)
        protected void Reparameterize(int first, int last, CubicBezier curve)
        {
            // Newton step on f(t) = (Q(t) - P)·Q'(t), which is zero at the closest curve point;
            // f'(t) = |Q'|² + (Q - P)·Q''. The first and last parameters are never changed, and a
            // step leaving [0, 1] keeps the old value.
            var pts = _pts;
            var u = _u;
            int nPts = last - first;
            for (int i = 1; i < nPts; i++)
            {
                //  Original XY-point
                Point ptOriginal = pts[first + i];
                double t = u[i];

                double t2 = 1 - t;
                // q2_* are the control points of the quadratic Q', q1_* those of the linear Q''.
                Point q2_0 = (curve.P1 - curve.P0) * 3;
                Point q2_1 = (curve.P2 - curve.P1) * 3;
                Point q2_2 = (curve.P3 - curve.P2) * 3;

                Point q1_0 = (q2_1 - q2_0) * 2;
                Point q1_1 = (q2_2 - q2_1) * 2;

                //  Candidate XY-point
                Point ptQ = curve.Sample(t); // Compute Q(t)

                //  Tangent vector
                Point ptTangent = q2_0 * (t2*t2) + q2_1 * (2 * t2 * t) + q2_2 * (t*t);

                //  2nd-end part tangent vector
                Point ptTangent2 = q1_0 * t2 + q1_1 * t;

                //  Attempt an Newton-Raphson method step
                double num = (ptQ.X - ptOriginal.X)*ptTangent.X + (ptQ.Y - ptOriginal.Y)*ptTangent.Y;
                double den = ptTangent.X * ptTangent.X + ptTangent.Y * ptTangent.Y +
                             (ptQ.X - ptOriginal.X) * ptTangent2.X + (ptQ.Y - ptOriginal.Y) * ptTangent2.Y;
                double tNew = t - num / den;

                //  Failed convergence, no further progress possible
                if (Math.Abs(den) <= EPSILON || tNew < 0 || tNew > 1) continue;

                u[i] = tNew;
            }
        }

        /// <summary>
        /// Search through the points in the given region, looking for the point that
        /// has the maximum squared distance between itself and its parametric position
        /// on the curve.
        /// </summary>
        protected double FindMaxSquaredError(int first, int last, CubicBezier curve, out int split)
        {
            // u is relative, so _pts[first + i] is compared with the curve at u[i]. With no error
            // above 0 the split stays at the middle, e.g. first 10, last 20 gives 15.
            var pts = _pts;
            var u = _u;
            int nPts = last - first + 1;
            int currSplit = nPts / 2;
            int nInnerPts = last - first + 1;
            double sqMaxError = 0;

            for (int i = 1; i < nInnerPts; ++i)
            {
                Point ptOriginal = pts[first + i];
                Point ptCurve = curve.Sample(u[i]);
                double sqError = Point.DistanceSquared(ptOriginal, ptCurve);
                if (sqError > sqMaxError)
                {
                    sqMaxError = sqError;
                    currSplit = i;
                }
            }
            split = currSplit + first;
            // Clamping into [first + 1, last - 1] keeps both halves of a subdivision at two points
            // or more.
            if (split <= first) split = first + 1;
            if (split >= last) split = last - 1;
            return sqMaxError;
        }
    }
}
