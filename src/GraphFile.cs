/*
 * Reads and writes a graph as text lines in LDraw format. Each edge becomes one type-2 line with
 * colour 24, and the third coordinate of each end carries the edge's Left or Right value.
 * SaveEdges writes a fixed header and then the edges in list order. LoadEdges builds a new Graph
 * from the lines whose first token is 2 and ignores all other lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using log4net;

namespace Img4Dat
{
    static public class GraphFile
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void SaveEdges(Graph graph, string fileName)
        {
            log.DebugFormat("SaveEdges({0})", fileName);
            // A StreamWriter opened on a path overwrites any existing file.
            using (System.IO.StreamWriter sr = new System.IO.StreamWriter(fileName))
            {
                sr.WriteLine("0 Pattern Edges for " + Path.GetFileName(fileName));
                sr.WriteLine("0 Name: " + Path.GetFileName(fileName));
                sr.WriteLine("0 Author: Img4Dat [Img4Dat]");
                sr.WriteLine("0 !LDRAW_ORG Unofficial_Pattern_Edges");
                sr.WriteLine(LDrawFormat.LicenseLine);
                sr.WriteLine("");
                sr.WriteLine("0 BFC CERTIFY CCW");
                sr.WriteLine("");
                foreach (Edge edge in graph.Edges)
                {
                    // Token order is type, colour, P1.X, P1.Y, Left, P2.X, P2.Y, Right;
                    // ParseLineLine reads tokens back at these positions.
                    sr.WriteLine(LDrawFormat.Line("2 24 {0} {1} {2} {3} {4} {5}", edge.P1.X, edge.P1.Y, edge.Left, edge.P2.X, edge.P2.Y, edge.Right));
                }
                sr.WriteLine("");
            }
        }

        public static Graph LoadEdges(string fileName)
        {
            log.DebugFormat("LoadEdges({0})", fileName);

            Graph graph = new Graph();

            foreach (string line in File.ReadAllLines(fileName))
            {
                // Splitting on spaces with RemoveEmptyEntries lets runs of blanks through, but
                // tabs are not treated as separators.
                string[] tokens = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0) continue;
                if (tokens[0] != "2") continue;
                ParseLineLine(graph, tokens);
            }

            return graph;
        }

        private static void ParseLineLine(Graph graph, string[] tokens)
        {
            // Needs at least eight tokens, else IndexOutOfRangeException. Tokens 2 to 4 go to P1,
            // and token 4 is also its Left; tokens 5 to 7 go to P2, and token 7 is its Right. The
            // side values must parse as byte, 0 to 255, or byte.Parse throws.
            byte left = byte.Parse(tokens[4], CultureInfo.InvariantCulture);
            Point p1 = graph.Points.ParsePointAndGetIndex(tokens[2], tokens[3], tokens[4]);
            byte right = byte.Parse(tokens[7], CultureInfo.InvariantCulture);
            Point p2 = graph.Points.ParsePointAndGetIndex(tokens[5], tokens[6], tokens[7]);
            // Every loaded edge is marked Hard.
            graph.Edges.Add(new Edge(p1, p2, left, right, true));
        }
    }
}
