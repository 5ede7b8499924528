/*
 * Keeps a list of edges in step with each endpoint's own Edges collection: adding, inserting or
 * removing an edge here also links or unlinks it at both of its points. Linear searches return the
 * first edge touching given points and report which end matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Img4Dat
{
    public class EdgeList : List<Edge>
    {
        /// <summary>
        /// These are declared without override, so they hide the List methods. A call through a
        /// List&lt;Edge&gt; reference skips the endpoint bookkeeping.
        /// </summary>
        public void Add(Edge edge)
        {
            if (!edge.P1.Edges.Contains(edge)) edge.P1.Edges.Add(edge);
            if (!edge.P2.Edges.Contains(edge)) edge.P2.Edges.Add(edge);
            base.Add(edge);
        }

        public void Insert(int idx, Edge edge)
        {
            if (!edge.P1.Edges.Contains(edge)) edge.P1.Edges.Add(edge);
            if (!edge.P2.Edges.Contains(edge)) edge.P2.Edges.Add(edge);
            base.Insert(idx, edge);
        }
        public void Remove(Edge edge)
        {
            edge.P1.Edges.Remove(edge);
            edge.P2.Edges.Remove(edge);
            base.Remove(edge);
        }
        /// <summary>
        /// Scans in list order and stops at the first edge with p1 at either end. It returns 1 when
        /// p1 is that edge's P1, 2 when it is P2, and 0 with res null when no edge matches.
        /// </summary>
        public int findEdge(Point p1, out Edge res)
        {

            foreach (Edge e in this)
            {
                if (e.P1.Equals(p1))
                {
                    res = e;
                    return 1;
                }
                else if (e.P2.Equals(p1))
                {
                    res = e;
                    return 2;
                }
            }
            res = null;
            return 0;
        }
        /// <summary>
        /// Either direction matches. It returns 1 for an edge stored as p1→p2 and 2 for one stored
        /// as p2→p1.
        /// </summary>
        public int findEdge(Point p1, Point p2, out Edge res)
        {
            foreach (Edge e in this)
            {
                if (e.P1.Equals(p1) && e.P2.Equals(p2))
                {
                    res = e;
                    return 1;
                }
                else if (e.P1.Equals(p2) && e.P2.Equals(p1))
                {
                    res = e;
                    return 2;
                }
            }
            res = null;
            return 0;
        }
        /// <summary>
        /// Returns the first edge that has p1 at one end and an endpoint other than p2 at the
        /// other. The code 1 or 2 tells whether p1 is its P1 or its P2.
        /// </summary>
        public int findOtherEdge(Point p1, Point p2, out Edge res)
        {
            foreach (Edge e in this)
            {
                if (e.P1.Equals(p1) && !e.P2.Equals(p2))
                {
                    res = e;
                    return 1;
                }
                else if (e.P2.Equals(p1) && !e.P1.Equals(p2))
                {
                    res = e;
                    return 2;
                }
            }
            res = null;
            return 0;
        }
    }
}
