/*
 * Exercises the graph side of the program: tracing palette borders into points and edges, saving
 * and loading them, selecting and moving points, point edits, shape tools, cutting and undo. Most
 * tests build a small graph with Chain and Select and call the graph's Selection, Editor, Shapes
 * and Cutter parts directly. Others drive MainForm through its private handlers and fields by name
 * with Call, Get and Set, so renaming a handler or field breaks them. Points are compared through
 * At, so float results can match exact tuples.
 */
namespace Img4Dat.Tests;

public class GraphJobTests
{
    /// <summary>A chain through the given points, closed when asked; edges have colours 1 and 2.</summary>
    internal static Graph Chain(bool closed, params (float X, float Y)[] corners)
    {
        var graph = new Graph();
        foreach (var (x, y) in corners)
        {
            graph.Points.Add(new Point(x, y));
        }
        // A closed chain gets one edge per corner, the last one joining the final corner back to
        // the first; an open chain gets one fewer. For example, four corners give four edges when
        // closed and three when open.
        int edges = closed ? corners.Length : corners.Length - 1;
        for (int i = 0; i < edges; i++)
        {
            // Edge i always runs from point i to point i + 1, so chain order is also each edge's
            // direction. All edges get Left 1 and Right 2.
            graph.Edges.Add(new Edge(graph.Points[i], graph.Points[(i + 1) % corners.Length], 1, 2, true));
        }
        return graph;
    }

    /// <summary>
    /// Replaces the selection with the points at the given indices, in the given order, which the
    /// order-sensitive asserts rely on.
    /// </summary>
    private static void Select(Graph graph, params int[] indices)
    {
        graph.Selection.SelectedPoints.Clear();
        foreach (int i in indices)
        {
            graph.Selection.SelectedPoints.Add(graph.Points[i]);
        }
    }

    /// <summary>
    /// Rounds both coordinates to three decimals so that computed values such as 10.5 or 20.5
    /// compare equal to exact tuples.
    /// </summary>
    private static (float, float) At(Point p) => ((float)Math.Round(p.X, 3), (float)Math.Round(p.Y, 3));

    [Fact]
    public void FindPathsTracesTheBordersBetweenPaletteColours()
    {
        using var form = new MainForm();
        string picture = Private.WritePicture();
        form.Call("OpenBitmap", picture);
        File.Delete(picture);
        // Adding red, blue and white in that order gives them indices 0, 1 and 2, which are the
        // Left and Right values checked below.
        var service = form.Get<QuantizationService>("_quantizationService");
        foreach (Color c in new[] { Color.Red, Color.Blue, Color.White })
        {
            service.AddColorToQuantisation(c);
        }

        // The click traces the borders, and RefreshHistories fills the history list that the last
        // assert reads.
        form.Call("toolStripButtonFindPaths_Click", form, EventArgs.Empty);
        form.Call("RefreshHistories");

        Graph graph = form.Get<Graph>("graph");
        Assert.Equal(8, graph.Points.Count);
        // Red lies at (2, 2) and blue at (30, 2), so the border at x 20 from the top to y 16 has
        // index 0 on its left and 1 on its right. The edge along y 16 runs leftwards with 1 and 2.
        Assert.Contains(graph.Edges, e => At(e.P1) == (20, 0) && At(e.P2) == (20, 16) && e.Left == 0 && e.Right == 1);
        Assert.Contains(graph.Edges, e => At(e.P1) == (40, 16) && At(e.P2) == (20, 16) && e.Left == 1 && e.Right == 2);
        // Each point's own edge list must agree with the number of graph edges that touch it, so
        // tracing keeps both sides of the link in step.
        Assert.All(graph.Points, p => Assert.Equal(p.Edges.Count, graph.Edges.Count(e => e.P1 == p || e.P2 == p)));
        Assert.Equal("Find paths (3 colors)", form.Get<ListBox>("graphHistoryList").Items[0]);
    }

    [Fact]
    public void ASavedGraphLoadsBackWithItsPointsEdgesAndSideColours()
    {
        Graph graph = Chain(false, (0, 0), (10.5f, 0), (10.5f, 7));
        graph.Edges[1].Left = 3;
        graph.Edges[1].Right = 15;
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");

        GraphFile.SaveEdges(graph, file);
        string[] lines = File.ReadAllLines(file);
        Graph loaded = GraphFile.LoadEdges(file);
        File.Delete(file);

        // Each edge is one line: after the leading 2 and 24 come the first end's X and Y and the
        // Left colour, then the second end's X and Y and the Right colour. Edge 1 therefore writes
        // 10.5 0 3 10.5 7 15.
        Assert.Contains("2 24 10.5 0 3 10.5 7 15", lines);
        Assert.Equal(graph.Points.Select(At), loaded.Points.Select(At));
        Assert.Equal(graph.Edges.Select(e => (At(e.P1), At(e.P2), e.Left, e.Right)),
            loaded.Edges.Select(e => (At(e.P1), At(e.P2), e.Left, e.Right)));
        // Loading must rebuild the links between points and edges, not just the coordinates: the
        // middle point is shared by both edges.
        Assert.Equal(2, loaded.Points[1].Degree);
    }

    [Fact]
    public void ClicksAndRectanglesSelectPointsAndArrowStepsMoveThem()
    {
        Graph graph = Chain(false, (10, 10), (20, 10), (30, 10));

        // At scale 2 a point is drawn at 2 * X - 1.
        graph.Selection.SetSelectedPointByKoor(19, 20, Keys.None, 2);
        // Point 0 is drawn at (19, 19) and point 1 at (39, 19), so the click at (41, 18) hits
        // point 1. Control adds it to the selection, while the plain click after it replaces the
        // selection.
        graph.Selection.SetSelectedPointByKoor(41, 18, Keys.Control, 2);
        Assert.Equal(new[] { graph.Points[0], graph.Points[1] }, graph.Selection.SelectedPoints);
        graph.Selection.SetSelectedPointByKoor(41, 18, Keys.None, 2);
        Assert.Equal(new[] { graph.Points[1] }, graph.Selection.SelectedPoints);

        // At scale 2 the rectangle covers drawn x 30 to 70 and y 10 to 30. It holds points 1 and
        // 2, drawn at x 39 and 59, but not point 0 at x 19.
        graph.Selection.SetSelectedPointByRect(new Rectangle(30, 10, 40, 20), Keys.None, 2);
        Assert.Equal(new[] { graph.Points[1], graph.Points[2] }, graph.Selection.SelectedPoints);

        // Only the selected points move, half a unit in X and minus one in Y.
        graph.Selection.MoveSelectionHorizontal(0.5);
        graph.Selection.MoveSelectionVertical(-1);
        Assert.Equal(new[] { (10f, 10f), (20.5f, 9f), (30.5f, 9f) }, graph.Points.Select(At));

        // A ladder of ten rungs: the path from one corner to the opposite one has eleven points.
        graph = new Graph();
        // Point 2i sits at (i, 0) and point 2i + 1 at (i, 1). Each pass adds a rung, and from the
        // second pass on it also adds the two rail edges back to the previous rung.
        for (int i = 0; i < 10; i++)
        {
            graph.Points.Add(new Point(i, 0));
            graph.Points.Add(new Point(i, 1));
            graph.Edges.Add(new Edge(graph.Points[2 * i], graph.Points[2 * i + 1], 1, 2, true));
            if (i > 0)
            {
                graph.Edges.Add(new Edge(graph.Points[2 * i - 2], graph.Points[2 * i], 1, 2, true));
                graph.Edges.Add(new Edge(graph.Points[2 * i - 1], graph.Points[2 * i + 1], 1, 2, true));
            }
        }
        // Points 0 and 19 are (0, 0) and (9, 1), the opposite corners.
        Select(graph, 0, 19);
        graph.Selection.SelectAllPointsBetweenTwoPoints();
        Assert.Equal(11, graph.Selection.SelectedPoints.Count);
    }

    [Fact]
    public void PointToolsAddDeleteMergeAndMakeAPeak()
    {
        Graph graph = Chain(false, (0, 0), (4, 0), (4, 6));
        Select(graph, 0, 1);
        Assert.True(graph.Editor.CanAddPointBetweenTwoSelectedPoints);
        // The new point lands halfway, at (2, 0), and splits the edge, so two edges become three;
        // it is appended as point 3.
        graph.Editor.AddPointBetweenTwoSelectedPoints();
        Assert.Contains((2f, 0f), graph.Points.Select(At));
        Assert.Equal(3, graph.Edges.Count);

        Select(graph, 3);
        // Deleting point 3 must join its two neighbours again with a single edge.
        graph.Editor.DeleteSelectedPoints();
        Assert.Equal(new[] { (0f, 0f), (4f, 0f), (4f, 6f) }, graph.Points.Select(At));
        Assert.True(graph.Points[0].IsConnectedTo(graph.Points[1]));

        graph = Chain(false, (-5, 0), (3, 0), (4, 1), (4, 5));
        Select(graph, 1, 2);
        Assert.True(graph.Editor.CanMakePike);
        // The two selected points (3, 0) and (4, 1) become one point at (4, 0), where the lines of
        // the outer edges, y 0 and x 4, meet.
        graph.Editor.MakePike();
        Assert.Equal(new[] { (-5f, 0f), (4f, 0f), (4f, 5f) }, graph.Points.Select(At));
        Assert.True(graph.Points[1].IsConnectedTo(graph.Points[0]) && graph.Points[1].IsConnectedTo(graph.Points[2]));

        graph = Chain(false, (0, 0), (4, 2), (8, 0), (12, 0));
        Select(graph, 1, 2);
        // Merging (4, 2) and (8, 0) leaves one point at their midpoint (6, 1) and records exactly
        // one history step.
        graph.Editor.MergeSelectedPoints();
        Assert.Equal(new[] { (0f, 0f), (6f, 1f), (12f, 0f) }, graph.Points.Select(At));
        Assert.Equal(new[] { "Merge 2 points" }, graph.History);
    }

    /// <summary>Each point has two edges, by its own count and by the graph's, and each edge ends at points of the graph.</summary>
    private static void AssertClosedOutline(Graph graph)
    {
        Assert.All(graph.Points, p => Assert.Equal((2, 2), (p.Degree, graph.Edges.Count(e => e.P1 == p || e.P2 == p))));
        Assert.All(graph.Edges, e => Assert.True(graph.Points.Any(p => p == e.P1) && graph.Points.Any(p => p == e.P2)));
    }

    [Fact]
    public void PeakArcAndCircleLeaveNoRemovedPointSelected()
    {
        using var form = new MainForm();
        // Calls a private click handler with the form as sender.
        void Run(string handler) => form.Call(handler, form, EventArgs.Empty);
        Graph graph = Chain(true, (-5, 0), (3, 0), (4, 1), (4, 5), (-5, 5));
        form.Set("graph", graph);
        Select(graph, 1, 2);
        Run("toolStripButtonMakePike_Click");
        // After the peak replaces points 1 and 2, only the new point (4, 0) is selected, so the
        // delete that follows removes it and not a point that is already gone.
        Assert.Equal(new[] { (4f, 0f) }, graph.Selection.SelectedPoints.Select(At));
        Run("DeletePointButton_Click");
        // Five corners, with two turned into one peak and that peak then deleted, leave three
        // points.
        Assert.Equal(3, graph.Points.Count);
        AssertClosedOutline(graph);

        graph = Chain(true, (0, 0), (3, 4), (7, 5), (10, 0), (8, -6), (2, -6));
        form.Set("graph", graph);
        Select(graph, 0, 1, 2, 3);
        form.Get<CheckBox>("autoSegmentsCheckBox").Checked = false;
        // With automatic segments off, the arc uses the fixed count of 3.
        form.Get<NumericUpDown>("segmentsUpDown").Value = 3;
        Run("toolStripButtonCreateCircle_Click");
        // Only the arc's ends (0, 0) and (10, 0) stay selected; the inner points that were removed
        // are dropped from the selection.
        Assert.Equal(new[] { (0f, 0f), (10f, 0f) }, graph.Selection.SelectedPoints.Select(At));
        Run("DeletePointButton_Click");
        Assert.Equal(3, graph.Points.Count);
        AssertClosedOutline(graph);

        graph = Chain(true, (10, 0), (0, 10), (-10, 0), (0, -10));
        form.Set("graph", graph);
        Select(graph, 0);
        form.Get<CheckBox>("autoSegmentsCheckBox").Checked = true;
        Run("toolStripButtonCreateCircle_Click");
        // With one point selected, the whole outline becomes a circle and the selection ends up
        // empty. The delete then removes nothing and adds no step, so history holds one entry.
        Assert.Empty(graph.Selection.SelectedPoints);
        Run("DeletePointButton_Click");
        Assert.Equal(new[] { "Replace with circle" }, graph.History);
    }

    [Fact]
    public void DeletingAPointThatStartsBothItsEdgesJoinsItsNeighbours()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
        // Point (10, 10) is the first end of both of the first two lines, so it starts both of its
        // edges. Deleting it must join (30, 10) and (10, 30) with one edge, giving three edges.
        File.WriteAllLines(file, new[] { "2 24 10 10 0 30 10 2", "2 24 10 10 2 10 30 0", "2 24 30 10 0 30 30 2", "2 24 30 30 0 10 30 2" });
        using var form = new MainForm();
        Graph graph = GraphFile.LoadEdges(file);
        File.Delete(file);
        form.Set("graph", graph);

        Select(graph, 0);
        form.Call("DeletePointButton_Click", form, EventArgs.Empty);
        Assert.Equal(3, graph.Edges.Count);
        AssertClosedOutline(graph);
    }

    [Fact]
    public void ShapeToolsPutTheSelectedPathOnALineACircleAnArcOrACurve()
    {
        Graph graph = Chain(false, (0, 0), (3, 2), (6, -1), (9, 1), (12, 0));
        Select(graph, 0, 4);
        // Selecting the two ends and asking for the path between them selects all five points of
        // the open chain.
        graph.Selection.SelectAllPointsBetweenTwoPoints();
        Assert.Equal(graph.Points, graph.Selection.SelectedPoints);

        // The ends lie on y 0, so every point is moved onto that line.
        graph.Shapes.PutPointsOnLine();
        Assert.All(graph.Points, p => Assert.Equal(0, p.Y, 3));

        graph = Chain(true, (10, 0), (0, 10), (-10, 0), (0, -12));
        Select(graph, 0, 1, 2, 3);
        // The fourth point starts at (0, -12), off the circle through the other three. Afterwards
        // all four are checked against one radius around the centre computed from the first three.
        graph.Shapes.PutPointsOnCircle();
        Point centre = GeometryHelper.CalcMiddleOfOuterCircle(graph.Points[0], graph.Points[1], graph.Points[2]);
        Assert.All(graph.Points, p => Assert.Equal(Point.Distance(graph.Points[0], centre), Point.Distance(p, centre), 2));

        graph = Chain(false, (0, 0), (3, 4), (7, 5), (10, 0));
        Select(graph, 0, 1, 2, 3);
        Assert.True(graph.Shapes.CanCreateCircle && graph.Shapes.CanFit);
        // The count takes in both ends of the arc.
        graph.Shapes.CreateCircle(6);
        // Six points, ends included, on an open chain give five edges.
        Assert.Equal(6, graph.Points.Count);
        Assert.Equal(5, graph.Edges.Count);
        Assert.Contains((0f, 0f), graph.Points.Select(At));
        Assert.Contains((10f, 0f), graph.Points.Select(At));

        // Points on one line give no arc; nothing changes and no step is kept.
        graph = Chain(false, (0, 0), (5, 0), (10, 0));
        Select(graph, 0, 1, 2);
        graph.Shapes.CreateCircle(-1);
        Assert.Equal(new[] { (0f, 0f), (5f, 0f), (10f, 0f) }, graph.Points.Select(At));
        Assert.Empty(graph.History);

        graph = Chain(false, (0, 0), (2, 3), (5, 4), (8, 3), (10, 0));
        Select(graph, 0, 1, 2, 3, 4);
        // The curve keeps its first point at (0, 0) and passes (10, 0); every other point lies
        // above y 0, on the same side as the input.
        graph.Shapes.Fit();
        Assert.Equal(new[] { "Fit Bézier curve" }, graph.History);
        Assert.Equal((0f, 0f), At(graph.Points.First()));
        Assert.Contains((10f, 0f), graph.Points.Select(At));
        Assert.All(graph.Points.Skip(1).Where(p => At(p) != (10, 0)), p => Assert.True(p.Y > 0));
    }

    [Fact]
    public void CuttingDropsThePiecesThatGetOneColourOnBothSides()
    {
        // A line across a square keeps its two parts outside, whichever way it runs.
        foreach (bool down in new[] { false, true })
        {
            Graph square = Chain(true, (0, 0), (10, 0), (10, 10), (0, 10));
            Graph line = down ? Chain(false, (5, 15), (5, 5), (5, -5), (5, -15)) : Chain(false, (5, -15), (5, -5), (5, 5), (5, 15));
            // The part of the line inside the square, between y 0 and y 10, is dropped, and three
            // edges remain, all of them outside.
            square.Cutter.CutBest(line);
            Assert.Equal(3, line.Edges.Count);
            Assert.All(line.Edges, e => Assert.True(Math.Min(e.P1.Y, e.P2.Y) >= 10 || Math.Max(e.P1.Y, e.P2.Y) <= 0));
        }

        // The first edge's piece up to its first cut has the inside colour on both sides.
        Graph a = Chain(true, (0, 0), (10, 0), (10, 10), (0, 10));
        Graph b = Chain(true, (5, -5), (5, 5), (15, 5), (15, -5));
        // Every edge of a gets Left 3 and Right 16, and every edge of b gets Left 7 and Right 16.
        foreach (Edge e in a.Edges)
        {
            (e.Left, e.Right) = ((byte)3, (byte)16);
        }
        foreach (Edge e in b.Edges)
        {
            (e.Left, e.Right) = ((byte)7, (byte)16);
        }
        a.Cutter.Cut(b);
        Assert.DoesNotContain(a.Edges, e => At(e.P1) == (0, 0));
    }

    [Fact]
    public void PointListsTakeAnyCollectionAndACurveOfOnePointFlattens()
    {
        var list = new PointList();
        // Where yields a lazy sequence, so AddRange must accept any IEnumerable and not only a
        // list.
        list.AddRange(new[] { new Point(2, -3), new Point(-1, 4) }.Where(p => true));
        // Top is the larger Y (4) and Bottom the smaller (-3).
        Assert.Equal((-1f, 2f, 4f, -3f), (list.Bounds.Left, list.Bounds.Right, list.Bounds.Top, list.Bounds.Bottom));

        var p = new Point(1, 1);
        // With all four control points equal, every point of the curve collapses onto that point.
        Assert.All(new CubicBezier(p, p, p, p).ToPoints(), q => Assert.Equal((1f, 1f), At(q)));
    }

    [Fact]
    public void GraphUndoStepsBackAndKeepsTwentySteps()
    {
        using var form = new MainForm();
        Graph graph = Chain(false, (0, 0), (5, 3), (10, 0));
        form.Set("graph", graph);
        Select(graph, 0, 1, 2);
        // Each pass moves the middle point to Y i + 1 and flattens it again as one undo step, so
        // 21 passes exceed the kept steps.
        for (int i = 0; i < 21; i++)
        {
            graph.Points[1].Y = i + 1;
            graph.Shapes.PutPointsOnLine();
        }
        Assert.Equal(Graph.MaxUndoSteps, graph.UndoCount);

        // Undoing the last pass restores Y 21, the value set just before the final flattening.
        form.Call("UndoGraph");

        Assert.Equal(21, graph.Points[1].Y);
        Assert.Equal(3, graph.Selection.SelectedPoints.Count);
        // The selection must refer to the restored point objects, not to the ones they replaced.
        Assert.All(graph.Selection.SelectedPoints, p => Assert.Contains(graph.Points, q => ReferenceEquals(p, q)));
        ListBox history = form.Get<ListBox>("graphHistoryList");
        // The 19 remaining steps fill indices 0 to 18, then come the discard note and the first
        // entry.
        Assert.Equal(21, history.Items.Count);
        Assert.Equal("… older steps discarded", history.Items[19]);
        Assert.Equal("Graph created", history.Items[20]);
    }
}
