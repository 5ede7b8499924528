using System;
using System.Collections.Generic;
using System.IO;

namespace Img4Dat
{
    /// <summary>
    /// Text-format strings: the numbers go out in the invariant culture, so the file reads the
    /// same everywhere. Outside of here they are built with
    /// <c>string.Format(LDrawFormat.Culture, ...)</c>.
    /// </summary>
    internal static class LDrawFormat
    {
        /// <summary>The licence line written into every output file.</summary>
        public const string LicenseLine = "0 !LICENSE Licensed under CC BY 4.0 : see CAreadme.txt";

        /// <summary>The format requires a literal period and no digit grouping whatever culture this runs in.</summary>
        public static readonly System.Globalization.CultureInfo Culture =
            System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// With the invariant culture, 1.5 is always written "1.5", never "1,5", and large numbers
        /// get no group separators.
        /// </summary>
        public static string Line(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }
    }

    /// <summary>
    /// Writes triangles out as an LDraw pattern file: a header, then one type-3 line per
    /// triangle with its colour and its three corners in LDraw coordinates.
    /// </summary>
    public static class LDrawWriter
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Writes the triangles to a file.
        /// </summary>
        /// <param name="fileName">Output path.</param>
        /// <param name="triangles">Triangles from the triangulation step.</param>
        /// <param name="colorName">Maps an LDraw color code to its palette name; names are
        /// written when the palette knows one, numbers otherwise.</param>
        /// <param name="offsetX">Horizontal offset from screen to image coordinates.</param>
        /// <param name="offsetY">Vertical offset from screen to image coordinates.</param>
        /// <param name="scaleX">Horizontal scale from screen to image coordinates.</param>
        /// <param name="scaleY">Vertical scale from screen to image coordinates.</param>
        /// <param name="template">The template supplying the depth and the view
        /// direction; null writes the front view with no depth.</param>
        public static void WriteTriangles(string fileName, IEnumerable<Triangle> triangles,
            Func<int, string> colorName, float offsetX, float offsetY, float scaleX, float scaleY,
            Template template = null)
        {
            // Without a template, the front view is written with zero depth.
            ViewDirection view = template?.View ?? ViewDirection.Front;

            string Coords(Point p)
            {
                // Screen → image pixels → LDraw coordinates.
                float ix = (p.X - offsetX) / scaleX;
                float iy = (p.Y - offsetY) / scaleY;
                // ix and iy undo the screen mapping. With offset 10 and scale 2, screen x 30
                // becomes image x 10. Depth is read at those image pixels.
                float depth = template?.DepthAt(ix, iy) ?? 0f;
                var (xp, downward, depthOut) = view.ToLDraw(ix, iy, depth);
                return LDrawFormat.Line("{0} {1} {2}", xp, downward, depthOut);
            }

            log.DebugFormat("Write paths ({0})", fileName);
            // StreamWriter overwrites an existing file.
            using (StreamWriter file = new StreamWriter(fileName))
            {
                file.WriteLine("0 Pattern " + Path.GetFileNameWithoutExtension(fileName));
                file.WriteLine("0 Name: " + Path.GetFileName(fileName));
                file.WriteLine("0 Author: Img4Dat [Img4Dat]");
                file.WriteLine("0 !LDRAW_ORG Unofficial_Pattern");
                file.WriteLine(LDrawFormat.LicenseLine);
                // With BFC certified CCW, each triangle's corners count in the order P1, P2, P3,
                // so that order decides which side faces out.
                file.WriteLine("0 BFC CERTIFY CCW");
                file.WriteLine("");
                foreach (Triangle t in triangles)
                {
                    // In LDraw, 16 is the inherit-from-parent colour. It is written as 0 instead,
                    // and the triangle is changed too, so the caller sees 0 afterwards.
                    if (t.Color == 16)
                    {
                        t.Color = 0;
                    }

                    // A palette name when the palette has one for this colour code, the number
                    // otherwise.
                    string name = colorName(t.Color);
                    // A null or empty name falls back to the numeric code.
                    string color = string.IsNullOrEmpty(name)
                        ? t.Color.ToString(LDrawFormat.Culture)
                        : name;
                    file.WriteLine("3 " + color + " " + Coords(t.P1) + " " + Coords(t.P2) + " " + Coords(t.P3));
                }
            }
        }
    }
}
