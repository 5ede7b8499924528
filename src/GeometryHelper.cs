/*
 * Plane geometry helpers on Point: a turn test, the sweep between two angles, a circle centre
 * through three points, a mean radius, projection onto a line and line intersection.
 * CalcMiddleOfOuterCircle relies on CutTwoLines, which throws ColinearLinesException when the
 * computed Z is zero.
 */
using System;
using System.Collections.Generic;

namespace Img4Dat
{
    static class GeometryHelper
    {
        /// <summary>
        /// Calculates the angle between 3 points
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <returns></returns>
        public static float CalcAngle(Point A, Point B, Point C)
        {
            var AB = new Point(B.X - A.X, B.Y - A.Y);
            var BC = new Point(C.X - B.X, C.Y - B.Y);

            // Returns the cross product of AB and BC, not an angle: its sign gives the turn
            // direction at B, and zero means the points are collinear. For example, A(0,0),
            // B(1,0), C(1,1) gives 1.
            return AB.X * BC.Y - AB.Y * BC.X;
        }
        
        /// <summary>
        /// Calculates the angles between 2 points
        /// </summary>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <param name="CCW"></param>
        /// <returns></returns>
        public static double CalcTheta(double startAngle, double endAngle, bool CCW)
        {
            // Counterclockwise results are positive and clockwise results negative, assuming both
            // angles lie in [0, 2π). For example, CCW from 3π/2 to π/2 gives 2π - 3π/2 + π/2 = π,
            // and clockwise from 0 to π/2 gives -(0 + 2π - π/2) = -3π/2.
            double theta;
            if (CCW)
            {
                if (startAngle <= endAngle)
                {
                    theta = endAngle - startAngle;
                }
                else
                {
                    theta = (Math.PI * 2) - startAngle + endAngle;
                }
            }
            else
            {
                if (startAngle <= endAngle)
                {
                    theta = -(startAngle + ((Math.PI * 2) - endAngle));
                }
                else
                {
                    theta = -(startAngle - endAngle);
                }
            }
            return theta;
        }
        public static Point CalcMiddleOfOuterCircle(Point P1, Point P2, Point P3)
        {
            var mitte1 = new Point((P2.X + P1.X) / 2, (P2.Y + P1.Y) / 2);
            var mitte2 = new Point((P3.X + P2.X) / 2, (P3.Y + P2.Y) / 2);
            // Turning each edge vector (dx, dy) into (dy, -dx) gives a second point on that edge's
            // perpendicular bisector, and the bisectors meet at the point equidistant from all
            // three inputs. Collinear inputs make the bisectors parallel, so the call throws.
            var p11 = new Point(mitte1.X + (P2.Y - P1.Y), mitte1.Y + -(P2.X - P1.X));
            var p22 = new Point(mitte2.X + (P3.Y - P2.Y), mitte2.Y + -(P3.X - P2.X));
            return GeometryHelper.CutTwoLines(mitte1, p11, mitte2, p22);
        }
        /// <summary>
        /// Calculates the average Radius of a circle given 1 midpoint and multiple points lying on the cicle outline
        /// </summary>
        /// <param name="center"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static float CalcRadius(Point center, IList<Point> ps)
        {
            float res = 0;
            for (int i = 0; i < ps.Count; i++)
            {
                var p = ps[i];
                var X1 = p.X - center.X;
                var Y1 = p.Y - center.Y;
                res += ((float)Math.Sqrt((X1 * X1) + (Y1 * Y1)));
            }
            // With an empty list this divides 0 by 0, so the result is NaN.
            res /= ps.Count;
            return res;
        }
        public static Point ProjectPointOnLine(Point line1, Point line2, Point toProject)
        {
            // get dot product of e1, e2
            var e1 = new Vector2D()
            {
                X = (float)(line2.X - line1.X),
                Y = (float)(line2.Y - line1.Y)
            };
            // This is the length of the line; it is zero when line1 equals line2.
            var valDp = Math.Sqrt((e1.X * e1.X) + (e1.Y * e1.Y));
            var e2 = new Vector2D()
            {
                X = e1.X / valDp,
                Y = e1.Y / valDp
            };
            var v1 = new Vector2D()
            {
                X = (float)(toProject.X - line1.X),
                Y = (float)(toProject.Y - line1.Y)
            };
            var dp = (v1.X * e2.X) + (v1.Y * e2.Y);
            var newX = line1.X + (e2.X * dp);
            var newY = line1.Y + (e2.Y * dp);
            // The foot of the perpendicular is not clamped to the segment: line (0,0)-(2,0)
            // projects (1,5) to (1,0) and (5,3) to (5,0).
            return new Point((float)newX, (float)newY);
        }
        /// <summary>
        /// Calculates the cut of 2 lines
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        public static Point CutTwoLines(Point p1, Point p2, Point p3, Point p4)
        {
            //   p2
            //   *
            //    *
            //     *
            //   a*  *b
            //   *     *
            //  *       p4
            // p1
            var A = new Vector3D(p1);
            var B = new Vector3D(p2);
            var C = new Vector3D(p3);
            var D = new Vector3D(p4);

            var x2 = Vector3D.KreuzProdukt(A, B);
            var x1 = Vector3D.KreuzProdukt(C, D);
            var x = Vector3D.KreuzProdukt(x2, x1);

            // A zero Z is treated as having no single cut point.
            if (x.Z == 0)
            {
                throw new ColinearLinesException("Two Lines are colinear");
            }
            return new Point((float)(x.X / x.Z), (float)(x.Y / x.Z));
        }
    }
}
