/*
 * Draws a graph into a GDI+ Graphics at a given scale. First every point is drawn as an 8-unit
 * disc coloured by its number of edges, with selected points in green. Then every edge is drawn as
 * a line on top of the discs. The brushes are static and shared by all calls, while the two pens
 * are created and disposed within each call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Img4Dat
{
    public static class GraphRenderer
    {
        /// <summary>
        /// Brushes by edge count: one edge blue, two red, three purple, four dark red, and five or
        /// more blue again through bMulti; green for selected points.
        /// </summary>
        private static readonly Brush bSingle = new SolidBrush(System.Drawing.Color.Blue);
        private static readonly Brush bDouble = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
        private static readonly Brush bTriple = new System.Drawing.SolidBrush(System.Drawing.Color.Purple);
        private static readonly Brush bQuad = new System.Drawing.SolidBrush(System.Drawing.Color.DarkRed);
        private static readonly Brush bMulti = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
        private static readonly Brush bSelected = new System.Drawing.SolidBrush(System.Drawing.Color.Green);
        public static void Paint(Graphics gr, Graph graph, double scale)
        {
            float ballSize = 8;
            foreach (Point p in graph.Points)
            {
                // Points without edges are drawn before the selection test, so they stay blue even
                // when selected.
                if (p.Degree < 1)
                {
                    // The corner is offset by (scale + ballSize)/2, which centres the disc at
                    // X*scale - scale/2, the same spot the edge ends use. E.g. scale 4 and X 10:
                    // corner 40 - 6 = 34, centre 38, edge end 40 - 2 = 38.
                    gr.FillEllipse(bSingle,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                    continue;
                }

                if (graph.Selection.SelectedPoints.Contains(p))
                {
                    gr.FillEllipse(bSelected,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                    continue;
                }

                if (p.Degree == 1)
                {
                    gr.FillEllipse(bSingle,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                }
                else if (p.Degree == 2)
                {
                    gr.FillEllipse(bDouble,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                }
                else if (p.Degree == 3)
                {
                    gr.FillEllipse(bTriple,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                }
                else if (p.Degree == 4)
                {
                    gr.FillEllipse(bQuad,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                }
                else
                {
                    gr.FillEllipse(bMulti,
                        (float)((p.X) * scale - (scale + ballSize) / 2.0),
                        (float)((p.Y) * scale - (scale + ballSize) / 2.0),
                        ballSize, ballSize);
                }
            }


            using Pen pYellow = new Pen(System.Drawing.Color.Red);
            using Pen pBlue = new Pen(System.Drawing.Color.Yellow);
            pYellow.Width = 1;
            // pYellow holds red and draws hard edges; pBlue holds yellow and draws the others.
            foreach (Edge e in graph.Edges)
            {
                // Shifted by half a scale step like the discs, so the lines meet the disc centres.
                PointF P1 = new PointF((float)(e.P1.X * scale - scale / 2), (float)(e.P1.Y * scale - scale / 2));
                PointF P2 = new PointF((float)(e.P2.X * scale - scale / 2), (float)(e.P2.Y * scale - scale / 2));
                if (e.Hard)
                {
                    gr.DrawLine(pYellow, P1, P2);
                }
                else
                {
                    gr.DrawLine(pBlue, P1, P2);
                }
            }
    
        }
    }
}
