/*
 * Holds one drawing as a PointList and an EdgeList, and builds four helpers that all work on this
 * same instance. A helper that reads graph.Points or graph.Edges therefore sees whichever lists
 * Undo has put in place. The editor's edits call PushUndo before they change the lists. Undo later
 * puts that entry's point and edge lists back and remaps the selection through the entry's
 * FindCopy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Dynamic;
using System.Reflection;
using log4net;

namespace Img4Dat
{
    public class Graph
    {
	    /// <summary>
	    /// Cap on stored entries: pushing the 21st drops the oldest, so UndoCount never goes above
	    /// 20 once an entry has been discarded.
	    /// </summary>
	    public const int MaxUndoSteps = 20;
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public PointList Points = new PointList();
        public EdgeList Edges = new EdgeList();
        private readonly List<Undo> undo = new();

        public Graph()
        {
            // Selection is built first because Editor and Shapes take it in their constructors.
            Selection = new GraphSelection(this);
            Editor = new GraphEditor(this, Selection);
            Shapes = new GraphShapes(this, Selection, Editor);
            Cutter = new GraphCutter(this);
        }

        public GraphSelection Selection { get; }

        public GraphEditor Editor { get; }

        public GraphShapes Shapes { get; }

        public GraphCutter Cutter { get; }

        public Bounds Bounds
        {
            get { return Points.Bounds; }
        }

        internal void PushUndo(string description)
        {
	        undo.Add(new Undo(description, Points, Edges));
	        if (undo.Count > MaxUndoSteps)
	        {
		        undo.RemoveAt(0);
		        HasDiscardedUndoSteps = true;
	        }
        }

        public bool HasDiscardedUndoSteps { get; private set; }

        public int UndoCount => undo.Count;

        /// <summary>
        /// Newest entry first, the reverse of the order in which PushUndo added them.
        /// </summary>
        public IReadOnlyList<string> History => undo.Select(u => u.Description).Reverse().ToList();

        /// <summary>
        /// Expects at least one stored entry, since Last() throws InvalidOperationException on an
        /// empty list.
        /// </summary>
        internal void DropLastUndo()
        {
	        undo.Remove(undo.Last());
        }

        /// <summary>
        /// Swaps the graph's list references for those of the last entry and removes that entry;
        /// with no entry stored nothing happens.
        /// </summary>
        public void Undo()
        {
            if (undo.Count > 0)
            {
                log.DebugFormat("Undo");
                var lastUndo = undo[undo.Count - 1];
                Points = lastUndo.AllPoints;
                Edges = lastUndo.AllEdges;
                undo.RemoveAt(undo.Count - 1);
				Selection.ReplaceSelection(p => lastUndo.FindCopy(p));
            }
        }

        /// <summary>
        /// Plain mean of all point positions, e.g. (0,0) and (4,2) give (2,1); with no points both
        /// sums stay 0 and 0f/0 gives NaN.
        /// </summary>
        public Point CalcCenter()
        {
            float x = 0;
            float y = 0;
            foreach (Point p in Points)
            {
                x += p.X;
                y += p.Y;
            }

            x /= Points.Count;
            y /= Points.Count;
            return new Point(x, y);
        }

        /// <summary>
        /// One unit outside the bounds: Left 2 and Bottom 5 give (1,4), and CalcMax steps one unit
        /// outward on Right and Top in the same way.
        /// </summary>
        public Point CalcMin()
        {
            return new Point((Bounds.Left - 1), (Bounds.Bottom - 1));
        }

        public Point CalcMax()
        {
            return new Point((Bounds.Right + 1), (Bounds.Top + 1));
        }
    }
}
