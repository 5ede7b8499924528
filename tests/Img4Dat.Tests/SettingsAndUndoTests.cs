/*
 * Checks two round trips: the settings file carries the last folder from one Settings object to
 * the next, and Graph.Undo brings back points, edges and selection after a shape edit.
 */
namespace Img4Dat.Tests;

public class SettingsAndUndoTests
{
    [Fact]
    public void SettingsKeepTheLastFolderAcrossAWriteAndARead()
    {
        // The file is deleted first so that the first read finds none and leaves oldPath null.
        File.Delete(Settings.FileName);
        var first = new Settings();
        first.ReadSettingsFile();
        Assert.Null(first.oldPath);

        first.oldPath = Path.Combine(Path.GetTempPath(), "pictures");
        first.WriteSettingsFile();
        var next = new Settings();
        next.ReadSettingsFile();

        Assert.Equal(first.oldPath, next.oldPath);
    }

    [Fact]
    public void GraphUndoRestoresPointsAndEdgesAndMapsTheSelection()
    {
        var graph = new Graph();
        var a = new Point(0, 0);
        var b = new Point(5, 3);
        var c = new Point(10, 0);
        // The same three point objects go into Points, the edges and the selection.
        graph.Points.AddRange(new PointList { a, b, c });
        graph.Edges.Add(new Edge(a, b, 1, 2, true));
        graph.Edges.Add(new Edge(b, c, 1, 2, true));
        graph.Selection.SelectedPoints.AddRange(new PointList { a, b, c });

        graph.Shapes.PutPointsOnLine();
        Assert.Equal(0, b.Y);
        Assert.Equal(new[] { "Points on line (3)" }, graph.History);

        graph.Undo();

        Assert.Equal(0, graph.UndoCount);
        // Undo restores b to (5, 3), keeps both edges on points of the list with the middle
        // point's degree intact, and maps the selection onto the restored point objects.
        Assert.Equal(new[] { (0f, 0f), (5f, 3f), (10f, 0f) }, graph.Points.Select(p => (p.X, p.Y)));
        Assert.Equal(2, graph.Edges.Count);
        Assert.All(graph.Edges, e => Assert.Contains(e.P1, graph.Points));
        Assert.Equal(2, graph.Points[1].Degree);
        Assert.Equal(graph.Points, graph.Selection.SelectedPoints);
        Assert.All(graph.Selection.SelectedPoints, p => Assert.Contains(graph.Points, q => ReferenceEquals(p, q)));
    }
}
