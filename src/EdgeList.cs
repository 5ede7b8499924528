/*
 * Keeps a list of edges in step with each endpoint's own Edges list, with Add, Insert and Remove
 * updating both sides. The lookups scan the whole list and return the first match along with a
 * code telling which end matched. These members hide the List methods with new rather than
 * overriding them, so calls made through a List<Edge> or interface reference skip this
 * bookkeeping.
 */
using System.Collections.Generic;

namespace Img4Dat
{
    public class EdgeList : List<Edge>
    {
        public new void Add(Edge edge)
        {
            // Eine bereits vorhandene Kante wird nicht erneut aufgenommen.
            if (findEdge(edge.P1, edge.P2, out var existing) != 0)
            {
                return;
            }
            if (!edge.P1.Edges.Contains(edge))
            {
                edge.P1.Edges.Add(edge);
            }
            if (!edge.P2.Edges.Contains(edge))
            {
                edge.P2.Edges.Add(edge);
            }
            base.Add(edge);
        }

        /// <summary>
        /// Unlike Add, this method does no duplicate check.
        /// </summary>
        public new void Insert(int idx, Edge edge)
        {
            if (!edge.P1.Edges.Contains(edge))
            {
                edge.P1.Edges.Add(edge);
            }
            if (!edge.P2.Edges.Contains(edge))
            {
                edge.P2.Edges.Add(edge);
            }
            base.Insert(idx, edge);
        }

        public new void Remove(Edge edge)
        {
            edge.P1.Edges.Remove(edge);
            edge.P2.Edges.Remove(edge);
            base.Remove(edge);
        }
        /// <summary>
        /// Find edges to this point
        /// </summary>
        /// <param name="p1"></param>
        /// <returns></returns>
        public int findEdge(Point p1, out Edge res)
        {
            // Returns 1 if the first edge touching p1 has it as P1, and 2 if it has it as P2.
            foreach (var edge in this)
            {
                if (edge.P1.Equals(p1))
                {
                    res = edge;
                    return 1;
                }
                if (edge.P2.Equals(p1))
                {
                    res = edge;
                    return 2;
                }
            }
            res = null;
            return 0;
        }
        /// <summary>
        /// Find an edge to this points
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns>0=not found, 1=same direction, 2=other direction</returns>
        public int findEdge(Point p1, Point p2, out Edge res)
        {

            foreach (var edge in this)
            {
                if (edge.P1.Equals(p1) && edge.P2.Equals(p2))
                {
                    res = edge;
                    return 1;
                }
                else if (edge.P1.Equals(p2) && edge.P2.Equals(p1))
                {
                    res = edge;
                    return 2;
                }
            }
            res = null;
            return 0;
        }
        /// <summary>
        /// find another edges to this points
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public int findOtherEdge(Point p1, Point p2, out Edge res)
        {
            // Returns the first edge at p1 whose other end is not p2, with 1 or 2 telling whether
            // p1 is that edge's P1 or P2.
            foreach (var edge in this)
            {
                if (edge.P1.Equals(p1) && !edge.P2.Equals(p2))
                {
                    res = edge;
                    return 1;
                }
                else if (edge.P2.Equals(p1) && !edge.P1.Equals(p2))
                {
                    res = edge;
                    return 2;
                }
            }
            res = null;
            return 0;
        }


    }

}
