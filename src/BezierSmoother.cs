using System;
using System.Collections.Generic;
using System.Text;

namespace Img4Dat
{
    /// <summary>
    /// Glättung für Spurkonturen.
    /// 
    /// Verfahren:
    /// 1. Kontur als Polygon einlesen.
    /// 2. Kubische Bezier-Kurve per Approximation (ChordLength-Parametrisierung,
    ///    iteratives Reparametrisieren) durch die Punkte anpassen.
    /// 3. Den Eingabepunkten so viele Punkte wie ursprünglich auf der Kurve geben,
    ///    aber entlang der Kurvenlänge statt gleichabständig.
    /// </summary>
    internal static class BezierSmoother
    {
        /// <summary>
        /// Gewicht der Krümmung in der Neuverteilung. 0 = reiner Kurvenabstand,
        /// höhere Werte ziehen die Punkte stärker in die engen Kurven.
        /// </summary>
        public const double CurvatureWeight = 0.35;

        const int Samples = 400;
        /// <summary>
        /// Zahl der Stützstellen, auf die das Eingabepolygon vor dem Fit verdichtet
        /// wird, damit die ausgegebene Kontur nicht davon abhängt, wie dicht das
        /// Eingabepolygon liegt.
        /// </summary>
        const int MaxFitSamples = 400;
        const int Refinements = 8;
        const double Eps = 1e-9;

        /// <summary>Vektor als Werttyp: eine Kurve rechnet mit Hunderten Zwischen-
        /// werten je Glättung, Klassen würden unnötigen GC-Aufwand erzeugen.</summary>
        public readonly record struct Vec(double X, double Y)
        {
            public double Length => Math.Sqrt(X * X + Y * Y);

            /// <summary>
            /// Vectors no longer than Eps come back unchanged rather than being divided by a
            /// near-zero length.
            /// </summary>
            public Vec Normalized => Length > Eps ? new Vec(X / Length, Y / Length) : this;

            public double Dot(Vec o) => X * o.X + Y * o.Y;

            public double Cross(Vec o) => X * o.Y - Y * o.X;

            public static Vec operator +(Vec a, Vec b) => new(a.X + b.X, a.Y + b.Y);

            public static Vec operator -(Vec a, Vec b) => new(a.X - b.X, a.Y - b.Y);

            public static Vec operator -(Vec a) => new(-a.X, -a.Y);

            public static Vec operator *(Vec a, double f) => new(a.X * f, a.Y * f);

            /// <summary>
            /// Replaces the record's generated member list, which would also print the computed
            /// Length and Normalized. Printing Normalized of a unit vector would recurse without
            /// end.
            /// </summary>
            private bool PrintMembers(StringBuilder builder)
            {
                builder.Append("X = ");
                builder.Append(X.ToString());
                builder.Append(", Y = ");
                builder.Append(Y.ToString());
                return true;
            }
        }

        private readonly record struct Bezier(Vec P0, Vec P1, Vec P2, Vec P3)
        {
            public Vec At(double t)
            {
                double u = 1 - t;
                // For finite control points, At(0) gives exactly P0 and At(1) gives exactly P3.
                return P0 * (u * u * u) + P1 * (3 * u * u * t) + P2 * (3 * u * t * t) + P3 * (t * t * t);
            }

            public Vec Derivative(double t)
            {
                double u = 1 - t;
                return (P1 - P0) * (3 * u * u) + (P2 - P1) * (6 * u * t) + (P3 - P2) * (3 * t * t);
            }

            public Vec SecondDerivative(double t)
            {
                double u = 1 - t;
                return (P2 - P1 * 2 + P0) * (6 * u)
                     + (P3 - P2 * 2 + P1) * (6 * t);
            }
        }

        /// <summary>
        /// Glättet das eingegebene Polygon. Die Ergebnisliste hat genau so viele
        /// Einträge wie die Eingabe und liegt auf der Bezier-Kurve.
        /// </summary>
        public static List<Vec> Smooth(IReadOnlyList<Vec> points)
        {
            int n = points.Count;
            if (n < 3)
            {
                throw new ArgumentException("Mindestens drei Punkte nötig.", nameof(points));
            }

            Vec start = points[0];
            Vec end = points[n - 1];
            double chord = (end - start).Length;
            // When start and end coincide, Limit would clamp both inner control points onto a
            // zero-length chord. The input is therefore returned unchanged as a new list.
            if (chord < Eps)
            {
                return new List<Vec>(points);
            }

            // Kurve durch die verdichteten Punkte, dann neu parametrisieren.
            var fitPoints = Densify(points);
            double[] u = ChordParameters(fitPoints);
            var curve = FitControlPoints(fitPoints, u, start, end, chord);
            // Alternates a Newton correction of the parameters with a refit. Each refit uses the
            // parameters improved in the round before.
            for (int round = 0; round < Refinements; round++)
            {
                Reparameterize(curve, fitPoints, u);
                curve = FitControlPoints(fitPoints, u, start, end, chord);
            }

            // Liegen alle Punkte auf einer Seite der Sehne, die Kontrollpunkte so
            // lange zum jeweiligen Anker ziehen, bis die Kurve keinen Wendepunkt
            // mehr hat.
            if (AllOnOneSide(points))
            {
                int pulls = 0;
                // Each pull shrinks both handles to 85 %. After the cap of 30 pulls they keep
                // 0.85^30 ≈ 0.8 % of their length, and the loop can stop with an inflection still
                // present.
                while (pulls < 30 && HasInflection(curve))
                {
                    curve = curve with
                    {
                        P1 = start + (curve.P1 - start) * 0.85,
                        P2 = end + (curve.P2 - end) * 0.85,
                    };
                    pulls++;
                }
            }

            // Distribute returns exactly n points, so the result has as many entries as the input.
            var result = Distribute(curve, n);

            // Anfang und Ende exakt auf den gegebenen Punkten.
            result[0] = start;
            result[n - 1] = end;
            return result;
        }

        /// <summary>
        /// Strecken länger als die Schrittweite bekommen Punkte dazwischen,
        /// ohne die Kontur zu ändern.
        /// </summary>
        static List<Vec> Densify(IReadOnlyList<Vec> points)
        {
            double total = 0;
            for (int i = 1; i < points.Count; i++)
            {
                total += (points[i] - points[i - 1]).Length;
            }
            // The 0.5 floor keeps short contours from being sampled too finely. A total length of
            // 1000 gives step 2.5; a total of 100 gives 0.5 instead of 0.25.
            double step = Math.Max(total / MaxFitSamples, 0.5);

            var result = new List<Vec> { points[0] };
            for (int i = 1; i < points.Count; i++)
            {
                Vec a = points[i - 1];
                Vec b = points[i];
                // Every original vertex is kept. A segment of length 6 at step 2.5 gets ceil(2.4)
                // = 3 pieces, and a zero-length segment still adds one duplicate point.
                int pieces = Math.Max(1, (int)Math.Ceiling((b - a).Length / step));
                for (int j = 1; j <= pieces; j++)
                {
                    result.Add(a + (b - a) * (j / (double)pieces));
                }
            }
            return result;
        }

        /// <summary>Chord-length Parametrisierung auf [0,1].</summary>
        static double[] ChordParameters(IReadOnlyList<Vec> points)
        {
            var u = new double[points.Count];
            for (int i = 1; i < points.Count; i++)
            {
                u[i] = u[i - 1] + (points[i] - points[i - 1]).Length;
            }
            double total = u[u.Length - 1];
            for (int i = 1; i < u.Length; i++)
            {
                // Falls back to even spacing when all points coincide, so there is no division by
                // zero. u[0] stays 0 and the last value becomes 1.
                u[i] = total > Eps ? u[i] / total : i / (double)(u.Length - 1);
            }
            return u;
        }

        /// <summary>
        /// Least-squares Fit der inneren Kontrollpunkte (Endpunkte fest). Der Abstand
        /// jedes inneren Kontrollpunkts zu seinem Endpunkt wird auf die Sehnenlänge
        /// begrenzt.
        /// </summary>
        static Bezier FitControlPoints(IReadOnlyList<Vec> data, double[] u,
            Vec p0, Vec p3, double chord)
        {
            double c00 = 0, c01 = 0, c11 = 0;
            Vec x0 = new(0, 0), x1 = new(0, 0);

            for (int i = 0; i < data.Count; i++)
            {
                double t = u[i];
                double s = 1 - t;
                double b0 = s * s * s;
                double b1 = 3 * s * s * t;
                double b2 = 3 * s * t * t;
                double b3 = t * t * t;

                // Subtracts the fixed end-point terms so that only P1 and P2 remain unknown in the
                // least-squares system.
                Vec tmp = data[i] - p0 * b0 - p3 * b3;
                c00 += b1 * b1;
                c01 += b1 * b2;
                c11 += b2 * b2;
                x0 += tmp * b1;
                x1 += tmp * b2;
            }

            // The 2x2 normal equations are solved by Cramer's rule. det comes near zero when
            // almost every parameter sits at 0 or 1.
            double det = c00 * c11 - c01 * c01;
            Vec c1, c2;
            if (Math.Abs(det) > Eps)
            {
                c1 = (x0 * c11 - x1 * c01) * (1 / det);
                c2 = (x1 * c00 - x0 * c01) * (1 / det);
            }
            else
            {
                // Kollinear: Drittel-Regel.
                c1 = p0 + (p3 - p0) * (1.0 / 3);
                c2 = p0 + (p3 - p0) * (2.0 / 3);
            }

            // Each inner control point stays at most one chord length from its own anchor, which
            // keeps the curve from overshooting.
            return new Bezier(
                p0,
                Limit(p0, c1, chord),
                Limit(p3, c2, chord),
                p3);
        }

        /// <summary>Begrenzt den Abstand des Kontrollpunkts zum Anker auf <paramref name="maxDistance"/>.</summary>
        static Vec Limit(Vec anchor, Vec control, double maxDistance)
        {
            Vec d = control - anchor;
            double dist = d.Length;
            // NaN coordinates in the control point fall back to the anchor instead of spreading
            // through the curve.
            if (double.IsNaN(dist))
            {
                return anchor;
            }
            if (dist <= maxDistance)
            {
                return control;
            }
            // Scales the point onto the circle of radius maxDistance. Anchor (0,0), control
            // (30,40) and limit 10 give (6,8).
            return anchor + d * (maxDistance / dist);
        }

        /// <summary>
        /// Iteratives Reparametrisieren (Newton-Schritt):
        /// u_i -= (Q(u)-d).Q'(u) / (Q'(u).Q'(u) + (Q(u)-d).Q''(u))
        /// </summary>
        static void Reparameterize(Bezier curve, IReadOnlyList<Vec> data, double[] u)
        {
            // The first and last parameters stay at 0 and 1, so the curve ends remain tied to the
            // data ends.
            for (int i = 1; i < data.Count - 1; i++)
            {
                Vec q = curve.At(u[i]) - data[i];
                Vec q1 = curve.Derivative(u[i]);
                Vec q2 = curve.SecondDerivative(u[i]);

                double numerator = q.Dot(q1);
                double denominator = q1.Dot(q1) + q.Dot(q2);

                if (Math.Abs(denominator) > Eps)
                {
                    // Clamped so that a large Newton step cannot leave the parameter range of the
                    // curve.
                    u[i] = Math.Min(Math.Max(u[i] - numerator / denominator, 0), 1);
                }
            }
        }

        /// <summary>Alle inneren Punkte liegen auf einer Seite der Sehne.</summary>
        static bool AllOnOneSide(IReadOnlyList<Vec> points)
        {
            Vec a = points[0];
            Vec chord = (points[points.Count - 1] - a).Normalized;

            bool pos = false, neg = false;
            for (int i = 1; i < points.Count - 1; i++)
            {
                // The cross product with the unit chord is the signed distance from the chord
                // line. Points within 0.5 of the line count for neither side.
                double side = chord.Cross(points[i] - a);
                if (side > 0.5)
                {
                    pos = true;
                }
                if (side < -0.5)
                {
                    neg = true;
                }
            }
            return !(pos && neg);
        }

        /// <summary>
        /// Prüft an den inneren Stützstellen, ob das Vorzeichen der Krümmung wechselt.
        /// </summary>
        static bool HasInflection(Bezier curve)
        {
            const int checks = 64;
            double sign = 0;
            bool changed = false;

            for (int i = 1; i < checks; i++)
            {
                double t = i / (double)checks;
                double c = curve.Derivative(t).Cross(curve.SecondDerivative(t));
                // Values under 1e-6 count as straight and do not reset the remembered sign, so a
                // flip across a straight stretch is still detected.
                double s = Math.Abs(c) < 1e-6 ? 0 : Math.Sign(c);

                if (s != 0)
                {
                    if (sign != 0 && s != sign)
                    {
                        changed = true;
                    }
                    sign = s;
                }
            }
            return changed;
        }

        /// <summary>
        /// Verteilt genau <paramref name="count"/> Punkte entlang der Kurve. Die
        /// Schrittweite richtet sich nach dem Kurvenabstand; eng gewundene Stücke
        /// werden über <see cref="CurvatureWeight"/> verstärkt besetzt.
        /// </summary>
        static List<Vec> Distribute(Bezier curve, int count)
        {
            const int grid = 400;

            var pos = new Vec[grid + 1];
            var seglen = new double[grid];
            var curvature = new double[grid];
            for (int i = 0; i <= grid; i++)
            {
                pos[i] = curve.At(i / (double)grid);
            }
            double total = 0;
            for (int i = 0; i < grid; i++)
            {
                seglen[i] = (pos[i + 1] - pos[i]).Length;
                total += seglen[i];

                double t = (i + 0.5) / grid;
                var d1 = curve.Derivative(t);
                double spd = d1.Length;
                // Curvature |B'×B''|/|B'|³ at the middle of the segment; it is zero where the
                // curve has no speed.
                curvature[i] = spd > Eps
                    ? Math.Abs(d1.Cross(curve.SecondDerivative(t))) / (spd * spd * spd)
                    : 0;
            }

            // Gewicht je Segment: Kurvenabstand plus Anteil der Krümmung.
            var cum = new double[grid + 1];
            for (int i = 0; i < grid; i++)
            {
                // curvature*total has no unit, so the weighting does not depend on image scale. A
                // segment with curvature*total = 2 weighs 1 + 0.35*2 = 1.7 times its length.
                cum[i + 1] = cum[i] + seglen[i] * (1 + CurvatureWeight * curvature[i] * total);
            }

            var result = new List<Vec> { pos[0] };
            int j = 0;
            for (int k = 1; k < count - 1; k++)
            {
                // Targets are evenly spaced in weight and rise with k, so j only moves forward. j
                // stops at grid-1 to keep cum[j + 1] in range.
                double target = cum[grid] * k / (count - 1);
                while (j < grid - 1 && cum[j + 1] < target)
                {
                    j++;
                }
                double w = cum[j + 1] - cum[j];
                double f = w > Eps ? (target - cum[j]) / w : 0;
                // Interpolates t linearly inside the grid cell.
                result.Add(curve.At((j + f) / grid));
            }
            result.Add(pos[grid]);
            return result;
        }
    }
}
