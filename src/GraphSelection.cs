using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Img4Dat
{
	/// <summary>
	/// The user's current selection of points within a <see cref="Graph"/>, and the commands
	/// that manipulate it.
	/// </summary>
	public class GraphSelection
	{
		private readonly Graph graph;
		private readonly PointList selectedPoints = new PointList();

		internal GraphSelection(Graph graph)
		{
			this.graph = graph;
		}

		/// <summary>The points the user has selected, in no particular order.</summary>
		public PointList SelectedPoints
		{
			get { return selectedPoints; }
		}

		/// <summary>The points the selection may be drawn from.</summary>
		private PointList Points
		{
			get { return graph.Points; }
		}

		/// <summary>
		/// Replaces every selected point with the point given back for it, dropping any result
		/// that is already selected. <c>null</c> removes the point from the selection outright.
		/// </summary>
		internal void ReplaceSelection(Func<Point, Point> replacement)
		{
			// The selection is cleared and rebuilt while being walked, so the loop runs over a
			// snapshot.
			List<Point> oldPoints = selectedPoints.ToList();
			selectedPoints.Clear();
			foreach (Point oldPoint in oldPoints)
			{
				Point newPoint = replacement(oldPoint);
				if (newPoint != null && !selectedPoints.Contains(newPoint))
				{
					selectedPoints.Add(newPoint);
				}
			}
		}
		
		public void SetSelectedPointByKoor(int x, int y, Keys ModifierKeys, double scale)
		{
			// Only Control on its own keeps the existing selection. Control+Shift, or no modifier,
			// starts a new one.
			if (ModifierKeys != Keys.Control)
			{
				selectedPoints.Clear();
			}

			foreach (Point p in Points)
			{
				// A point is drawn at p * scale - scale / 2. A click selects it when it lands
				// within 3 pixels on both axes. With scale 4 and X = 10 the point is at 38, so
				// clicks from 36 through 40 hit it. Each hit toggles the point.
				if (Math.Abs((float)(p.X * scale - scale / 2) - x) < 3 && Math.Abs((float)(p.Y * scale - scale / 2) - y) < 3) {
					if (selectedPoints.Contains(p))
					{
						selectedPoints.Remove(p);
					}
					else
					{
						selectedPoints.Add(p);
					}
				}
			}
		}

		public void SetSelectedPointByRect(Rectangle rect, Keys ModifierKeys, double scale)
		{
			if (ModifierKeys != Keys.Control)
			{
				selectedPoints.Clear();
			}

			foreach (Point p in Points)
			{
				// The bounds are strict, so a point exactly on the rectangle's edge is not
				// selected. Dragging only adds points and never toggles them off.
				if (p.X * scale - scale / 2 > rect.Left && p.X * scale - scale / 2 < rect.Right
					&& p.Y * scale - scale / 2 < rect.Bottom && p.Y * scale - scale / 2 > rect.Top)
				{
					if (!selectedPoints.Contains(p)) {
						selectedPoints.Add(p);
					}
				}
			}
		}

		/// <summary>
		/// Move the selected points horizontally to the left (for a negative value) or the right (for a positive value)
		/// </summary>
		/// <param name="d">The distance in units</param>
		public void MoveSelectionHorizontal(double d)
		{
			foreach (Point p in selectedPoints)
			{
				p.X += (float)d;
			}
		}

		/// <summary>
		/// Move the selected points vertically to the top (for a negative value) or the bottom (for a positive value)
		/// </summary>
		/// <param name="d">The distance in units</param>
		public void MoveSelectionVertical(double d)
		{
			foreach (Point p in selectedPoints)
			{
				p.Y += (float)d;
			}
		}

		/// <summary>
		/// Whether exactly two points are selected, so the points on the shortest path between them can be selected.
		/// </summary>
		public bool CanSelectAllPointsBetweenTwoPoints
		{
			get { return selectedPoints.Count == 2; }
		}

		public void SelectAllPointsBetweenTwoPoints()
		{
			if (selectedPoints.Count != 2)
			{
				return;
			}

			Point start = selectedPoints[0];
			Point end = selectedPoints[1];
			Dictionary<Point, Point> pred = FindShortestPath();
			if (pred != null)
			{
				selectedPoints.Clear();
				selectedPoints.Add(start);
				// The search runs outward from end, so each predecessor is one step closer to end.
				// Following them from start always arrives at end.
				Point p = pred[start];
				while (!ReferenceEquals(p, end))
				{
					selectedPoints.Add(p);
					p = pred[p];
				}

				selectedPoints.Add(end);
			}
		}

		/// <summary>
		/// Breadth-first search from the second selected point to the first. It returns as soon as
		/// start is reached, and returns null when it cannot be. The Visited flags on every point
		/// are reset first, because they are shared graph state.
		/// </summary>
		private Dictionary<Point, Point> FindShortestPath()
		{
			foreach (Point p in Points)
			{
				p.Visited = false;
			}

			if (selectedPoints.Count == 2) {
				Dictionary<Point, Point> predecessors = new Dictionary<Point, Point>();
				Point start = selectedPoints[0];
				Point end = selectedPoints[1];
				
				System.Collections.Generic.Queue<Point> queue = new System.Collections.Generic.Queue<Point>();
				queue.Enqueue(end);
				for (int i = 0; i < Points.Count; i++) {
					Point p = queue.Dequeue();
					if (!p.Visited) {
						p.Visited = true;
						foreach (Edge edge in p.Edges)
						{
							Point neighbour = edge.findOtherPoint(p);
							if (!neighbour.Visited && !predecessors.ContainsKey(neighbour)) {
								predecessors[neighbour] = p;
								if (ReferenceEquals(neighbour, start)) {
									return predecessors;
								}
								else {
									queue.Enqueue(neighbour);
								}
							}
						}
					}

					// An empty queue means every point reachable from end has been visited without
					// meeting start.
					if (queue.Count == 0) {
						return null;
					}
				}
			}

			return null;
		}
	}
}
