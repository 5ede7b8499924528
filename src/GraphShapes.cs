using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Img4Dat
{
	/// <summary>
	/// The transformations that change the shape of the selected points: straightening them onto
	/// a line, putting them on a circle, replacing a closed path with a circle, turning an arc into
	/// a circular arc, or smoothing a chain to a Bézier curve. Belongs to one graph.
	/// </summary>
	public class GraphShapes
	{
		protected static readonly log4net.ILog log =
			log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private readonly Graph graph;
		private readonly GraphSelection selection;
		private readonly GraphEditor editor;

		internal GraphShapes(Graph graph, GraphSelection selection, GraphEditor editor)
		{
			this.graph = graph;
			this.selection = selection;
			this.editor = editor;
		}

		private PointList Points
		{
			get { return graph.Points; }
		}

		private EdgeList Edges
		{
			get { return graph.Edges; }
		}

		private PointList selectedPoints
		{
			get { return selection.SelectedPoints; }
		}

		public bool CanPutPointsOnLine
		{
			get { return selectedPoints.Count > 2; }
		}

		public bool CanPutPointsOnCircle
		{
			get { return selectedPoints.Count > 2; }
		}

		/// <summary>A single peak may be turned into a circle, or a chain into an arc.</summary>
		public bool CanCreateCircle
		{
			get
			{
				List<Point> ordered;
				return (selectedPoints.Count == 1 && selectedPoints[0].Degree == 2) ||
					(selectedPoints.Count > 2 && IsSelectionAChain(out ordered));
			}
		}

		/// <summary>A chain of at least three points that is open.</summary>
		public bool CanFit
		{
			get
			{
				List<Point> ordered;
				// Both ends are connected in a closed loop, which has no fixed ends to keep, so
				// closed loops are excluded.
				return selectedPoints.Count >= 3 && IsSelectionAChain(out ordered) &&
					!ordered[0].IsConnectedTo(ordered[ordered.Count - 1]);
			}
		}

		/// <summary>
		/// Whether the selection forms one unbroken chain between its two ends. <paramref name="ordered"/>
		/// is the selection in order; it is a chain only if it has as many points as the selection does.
		/// </summary>
		private bool IsSelectionAChain(out List<Point> ordered)
		{
			// Order() is not called on an empty selection. The selection counts as a chain only
			// when ordering keeps every selected point.
			ordered = selectedPoints.Count > 0 ? selectedPoints.Order() : new List<Point>();
			return ordered.Count == selectedPoints.Count && ordered.Count > 0;
		}

		/// <summary>
		///  Create lines from the selection.
		///  
		///  If the selection is a Peak, the Peak will be replaced with a circle.
		///  If the selection is an arc between two points, the arc will be transformed to a circular arc.
		/// </summary>
		/// <param name="elements">Number of resulting lines (for a circle) or circle segments (for a circular arc)</param>
		public void CreateCircle(int elements)
		{
			if (selectedPoints.Count == 1)
			{
				replaceCircle(elements);
			}
			else if (selectedPoints.Count > 2)
			{
				IList<Point> points = selectedPoints.Order();

				if (points.Count != selectedPoints.Count)
				{
					return;
				}

				// -1 keeps the current point count, so the points are moved instead of replaced.
				if (elements == -1)
				{
					elements = selectedPoints.Count;
				}

				graph.PushUndo("Circular arc, " + elements + " segments");
				try
				{
					createCircleSegment(points, elements);
				}
				catch (ColinearLinesException)
				{
					// An inner point on the line through the ends gives no circle; nothing was changed.
					graph.DropLastUndo();
				}
			}
		}
		
		private void createCircleSegment(IList<Point> currentPoints, int elements) {
			int length = currentPoints.Count;
			
			float mx = 0, my = 0;
			int cnt = 0;
			Point p1 = currentPoints[0];
			Point p2 = currentPoints[1];
			Point p3 = currentPoints[2];
			
			// A positive sum means most turns along the chain go one way, and that decides the
			// arc's direction. A tie of zero counts as not counterclockwise.
			float counterclockwise = 0;

			for (int i = 0; i < length - 2; i++)
			{
				float angle = GeometryHelper.CalcAngle(currentPoints[i], currentPoints[i + 1], currentPoints[i + 2]);
				if (angle < 0)
				{
					counterclockwise--;
				}
				else if (angle > 0)
				{
					counterclockwise++;
				}
			}

			bool ccw = counterclockwise > 0;
			
			p3 = currentPoints.Last<Point>();

			// The centre is the average of the circumcentres of first, each interior point, and
			// last. Five points give three circles.
			for (int i = 1; i < length - 1; i++)
			{
				p2 = currentPoints[i];
				Point p = GeometryHelper.CalcMiddleOfOuterCircle(p1, p2, p3);
				mx += p.X;
				my += p.Y;
				cnt++;
			}

			Point mid = new Point(mx / cnt, my / cnt);

			float radius = GeometryHelper.CalcRadius(mid, currentPoints);

			double angleStart = Math.Atan2(p1.Y - mid.Y, p1.X - mid.X);
			double angleEnd = Math.Atan2(p3.Y - mid.Y, p3.X - mid.X);
			log.DebugFormat("CCW {0} start {1} end {2}", ccw, angleStart, angleEnd);

			// Atan2 returns angles in (-π, π]. Shifting the negative ones into [0, 2π) lets both
			// angles be compared on one scale.
			if (angleStart < 0)
			{
				angleStart += 2 * Math.PI;
			}

			if (angleEnd < 0)
			{
				angleEnd += 2 * Math.PI;
			}

			double theta = GeometryHelper.CalcTheta(angleStart, angleEnd, ccw);
			log.DebugFormat("theta {0}", theta);
			// elements counts both ends, so the arc is split into elements - 1 steps. For example,
			// a sweep of π/2 with 4 elements gives steps of π/6.
			theta /= elements - 1;

			double current_angle = angleStart + theta;

			// For a different count, the interior points are deleted and new ones are inserted one
			// by one between the two ends. The ends themselves stay fixed.
			if (elements != length)
			{
				IList<Point> removepoints = new List<Point>();

				for (int i = 1; i < length - 1; i++)
				{
					removepoints.Add(currentPoints[i]);
				}

				editor.DeletePoints(removepoints);
				foreach (Point p in removepoints)
				{
					selectedPoints.Remove(p);
				}

				Edge current_edge = null;
				int ret = Edges.findEdge(currentPoints[0], currentPoints[length - 1], out current_edge);

				for (int i = 1; i < elements - 1; i++)
				{
					if (ret == 1)
					{
						editor.AddPointBetweenTwoConnectedPoints(current_edge, new Point(mid.X + radius * (float)Math.Cos(current_angle), mid.Y + radius * (float)Math.Sin(current_angle)));
					}
					else
					{
						current_edge = editor.AddPointBetweenTwoConnectedPoints(current_edge, new Point(mid.X + radius * (float)Math.Cos(current_angle), mid.Y + radius * (float)Math.Sin(current_angle)));
					}

					current_angle += theta;
				}
			}
			else
			{
				// For the same count, the interior points move in place and keep their edges.
				for (int i = 1; i < length - 1; i++)
				{
					currentPoints[i].X = mid.X + radius * (float)Math.Cos(current_angle);
					currentPoints[i].Y = mid.Y + radius * (float)Math.Sin(current_angle);
					current_angle += theta;
				}
			}
		}

		/// <summary>
		/// Replaces a peak (one point with two connected edges) with a circle of the same size and number of elements.
		/// Useful to clean-up wobbly/uneven circles.
		/// </summary>
		/// <param name="elements"></param>
		private void replaceCircle(int elements)
		{
			if (selectedPoints[0].Degree == 2)
			{
				// Undo is pushed before the search, so it has to be dropped again when no closed
				// path is found.
				graph.PushUndo(elements == -1 ? "Replace with circle" : "Replace with circle, " + elements + " segments");

				List<Point> sortedPoints = editor.FindClosedPathFromPoint(selectedPoints[0]);
				if (sortedPoints == null)
				{
					// The selected point does not lie on a closed path, so there is no circle to replace.
					graph.DropLastUndo();
					return;
				}
				int length = sortedPoints.Count;
				float mx = 0;
				float my = 0;
				int cnt = 0;
				// Every triple contributes a circumcentre. Ten points give 120 triples, so the
				// cost grows with the cube of the path length.
				for (int i = 0; i < length - 2; i++)
				{
					for (int j = i + 1; j < length - 1; j++)
					{
						for (int k = j + 1; k < length; k++)
						{
							Point p1 = sortedPoints[i];
							Point p2 = sortedPoints[j];
							Point p3 = sortedPoints[k];
							try {
								Point p = GeometryHelper.CalcMiddleOfOuterCircle(p1, p2, p3);
								mx += p.X;
								my += p.Y;
								cnt++;
							}
							catch (ColinearLinesException){
								// Colinear points define no circle; skip this triple.
							}
						}
					}
				}

				Point mid = new Point(mx / cnt, my / cnt);

				float radius = GeometryHelper.CalcRadius(mid, sortedPoints);

				// The colours are read before the old edges are removed, and every new edge gets
				// them.
				byte left = sortedPoints[0].Edges[0].Left;
				byte right = sortedPoints[0].Edges[0].Right;

				for (int i = 0; i < length; i++)
				{
					Points.Remove(sortedPoints[i]);
					Edges.Remove(sortedPoints[i].Edges[0]);
					selectedPoints.Remove(sortedPoints[i]);
				}

				if (elements != -1)
				{
					length = elements;
				}

				// For example, 12 points give steps of π/6. The first point always sits at angle
				// 0, to the right of the centre.
				double theta = 2 * Math.PI / length;
				double current_angle = 0;
				Point first = null;

				Point prev = null;
				for (int i = 0; i < length; i++)
				{
					Point current = new Point(mid.X + radius * (float)Math.Cos(current_angle), mid.Y + radius * (float)Math.Sin(current_angle));
					Points.Add(current);
					if (i == 0)
					{
						first = current;
					}
					else
					{
						Edges.Add(new Edge(prev, current, left, right, true));
					}
					prev = current;
					current_angle += theta;
				}

				// This edge joins the last point back to the first and closes the circle.
				Edges.Add(new Edge(prev, first, left, right, true));
			}
		}
		
		public void PutPointsOnCircle()
		{
			if (selectedPoints.Count > 2)
			{
				graph.PushUndo("Points on circle (" + selectedPoints.Count + ")");
				int length = selectedPoints.Count;
				float mx = 0;
				float my = 0;
				int cnt = 0;
				for (int i = 0; i < length - 2; i++)
				{
					for (int j = i + 1; j < length - 1; j++)
					{
						for (int k = j + 1; k < length; k++)
						{
							Point p1 = selectedPoints[i];
							Point p2 = selectedPoints[j];
							Point p3 = selectedPoints[k];
							try {
								Point p = GeometryHelper.CalcMiddleOfOuterCircle(p1, p2, p3);
								mx += p.X;
								my += p.Y;
								cnt++;
							}
							catch (ColinearLinesException){
								// Colinear points define no circle; skip this triple.
							}
						}
					}
				}

				Point mid = new Point(mx / cnt, my / cnt);
				
				float radius = GeometryHelper.CalcRadius(mid, selectedPoints);

				// Each point moves along the line from the centre through itself until it lies at
				// the radius, so the points keep their order around the circle.
				for (int i = 0; i < length; i++)
				{
					Point current = selectedPoints[i];
					float dx = current.X - mid.X;
					float dy = current.Y - mid.Y;
					float dis = (float)Math.Sqrt(dx * dx + dy * dy);
					current.X = radius / dis * dx + mid.X;
					current.Y = radius / dis * dy + mid.Y;
				}
			}
		}

		public void PutPointsOnLine()
		{
			if (selectedPoints.Count > 2)
			{
				graph.PushUndo("Points on line (" + selectedPoints.Count + ")");
				// The line runs through the first and last entries of the selection list. Those
				// two stay put, and the rest are projected onto that line.
				Point first = selectedPoints.First<Point>();
				Point last = selectedPoints.Last<Point>();

				for (int i = 1; i < selectedPoints.Count - 1; i++)
				{
					Point point = GeometryHelper.ProjectPointOnLine(last, first, selectedPoints[i]);
					selectedPoints[i].X = point.X;
					selectedPoints[i].Y = point.Y;
				}
			}
		}

		/// <summary>
		/// Fits the selected chain to a Bézier curve: both end points stay where they are, and the
		/// points between them are reshaped.
		/// </summary>
		public void Fit()
		{
			if (!CanFit)
			{
				return;
			}

			List<Point> points = selectedPoints.Order();
			// The curve is computed before the undo is pushed, so a failing Smooth leaves no undo
			// entry. Smooth must return one vector per point, because curve[i] is read for each
			// interior index.
			List<BezierSmoother.Vec> curve = BezierSmoother.Smooth(
				points.Select(p => new BezierSmoother.Vec(p.X, p.Y)).ToList());

			graph.PushUndo("Fit Bézier curve");

			// The ends stay where they are, so the curve always starts and ends at the points
			// the user selected.
			for (int i = 1; i < points.Count - 1; i++)
			{
				points[i].X = (float)curve[i].X;
				points[i].Y = (float)curve[i].Y;
			}
		}
	}
}
