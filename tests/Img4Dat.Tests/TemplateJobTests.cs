/*
 * Covers templates: listing the Templates folder next to the test binary, loading and fitting a
 * template to the picture, and keeping the loaded one when a file fails. It also checks the
 * placement fields, the view named in the graph header, and triangulating a graph onto the
 * template into saved LDraw triangle lines. FrontFace lies in the plane z -10, spanning x -40 to
 * 40 and y 0 to 24; PartTop lies in y 0, spanning x -40 to 40 and z -20 to 20. Every file written
 * is recorded in files and deleted in Dispose.
 */
using Img4Dat.Triangulator;

namespace Img4Dat.Tests;

public class TemplateJobTests : IDisposable
{
    private const string FrontFace = "3 16 -40 0 -10 -40 24 -10 40 24 -10\n3 16 40 24 -10 40 0 -10 -40 0 -10";
    private const string PartTop = "3 16 -40 0 20 -40 0 -20 40 0 -20\n3 16 40 0 -20 40 0 20 -40 0 20";

    private readonly MainForm form = new MainForm();
    private readonly List<string> files = new List<string>();

    public void Dispose()
    {
        form.Dispose();
        files.ForEach(File.Delete);
    }

    private Template Template => form.Get<Template>("template");

    private string Write(string folder, string name, string content)
    {
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, name);
        File.WriteAllText(file, content);
        files.Add(file);
        return file;
    }

    private void OpenPicture(int width, int height)
    {
        string picture = Private.WritePicture(width, height);
        form.Call("OpenBitmap", picture);
        File.Delete(picture);
    }

    private decimal Field(string name) => form.Get<NumericUpDown>(name).Value;

    [Fact]
    public void TheListOffersTheTemplatesFolderAndChoosingOneLoadsAndFitsIt()
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Templates");
        string name = "list-" + Guid.NewGuid().ToString("N");
        Write(folder, name + ".dat", FrontFace);
        OpenPicture(200, 150);

        form.Call("RefreshTemplateList");
        ComboBox combo = form.Get<ToolStripComboBox>("templateComboItem").ComboBox;
        Assert.Equal("(None)", combo.Items[0]);
        // The list starts with "(None)" and names each .dat file without its extension.
        Assert.Contains(name, combo.Items.Cast<string>());

        form.Call("SelectTemplate", name);
        Assert.True(Template.IsSet);
        Assert.Equal(name, combo.SelectedItem);
        // The 200-wide picture over the 80-wide face gives scale 2.5 and posX 100, its middle.
        // posY is 45 = 75 - 12 × 2.5, which puts the face's mid-height 12 at the picture's middle
        // 75.
        Assert.Equal((100m, 45m, 2.5m, 2.5m), (Field("templatePosX"), Field("templatePosY"), Field("templateScaleXUpDown"), Field("templateScaleYUpDown")));
        // Corner (-40, 0) maps to 100 - 40 × 2.5 = 0 across and 45 down.
        Assert.Contains(Template.Points, p => p.X == 0 && p.Y == 45);

        form.Call("SelectTemplate", "(None)");
        Assert.False(Template.IsSet);
    }

    [Fact]
    public void ATemplateThatCannotBeParsedLeavesTheLoadedOneInPlace()
    {
        Template template = TemplateTests.Load(FrontFace.Split('\n'));
        string folder = Path.GetTempPath();

        // Each failure surfaces as an exception from OpenTemplate: a coordinate that is not a
        // number, a "2 24 1 2 3" line too short for its fields, and a missing file.
        Assert.Throws<FormatException>(() => template.OpenTemplate(Write(folder, Guid.NewGuid() + ".dat", "3 16 a b c 1 2 3 4 5 6")));
        Assert.Throws<IndexOutOfRangeException>(() => template.OpenTemplate(Write(folder, Guid.NewGuid() + ".dat", PartTop + "\n2 24 1 2 3")));
        Assert.Throws<FileNotFoundException>(() => template.OpenTemplate(Path.Combine(folder, Guid.NewGuid() + ".dat")));

        Assert.True(template.IsSet);
        Assert.Equal(4, template.Points.Count);
        Assert.True(template.View.IsFront);

        // Chosen from the list, a file that fails leaves the list naming the loaded template.
        string templates = Path.Combine(AppContext.BaseDirectory, "Templates");
        string name = "good-" + Guid.NewGuid().ToString("N"), failing = "bad-" + Guid.NewGuid().ToString("N");
        Write(templates, name + ".dat", FrontFace);
        // The last line of the failing file holds a coordinate that is not a number.
        Write(templates, failing + ".dat", PartTop + "\n2 24 1O 0 0 5 0 0");
        OpenPicture(200, 150);
        form.Call("RefreshTemplateList");
        form.Call("SelectTemplate", name);
        ComboBox combo = form.Get<ToolStripComboBox>("templateComboItem").ComboBox;
        combo.SelectedItem = failing;
        using var closeMessage = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
        // A failed choice shows a message box, so the timer closes every form other than the main
        // one and the call can return.
        closeMessage.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
        form.Call("SelectTemplate", failing);
        Assert.Equal(name, combo.SelectedItem);
        Assert.True(Template.View.IsFront);
    }

    [Fact]
    public void PlacementFieldsMoveAndScaleTheTemplateAndClearPutsItBack()
    {
        OpenPicture(200, 150);
        form.Call("LoadTemplateFile", Write(Path.GetTempPath(), Guid.NewGuid() + ".dat", PartTop));
        // PartTop is 80 by 40, so the scale is the smaller of 200 / 80 and 150 / 40, that is 2.5,
        // centred at (100, 75).
        Assert.Equal((100m, 75m, 2.5m, 2.5m), (Field("templatePosX"), Field("templatePosY"), Field("templateScaleXUpDown"), Field("templateScaleYUpDown")));

        form.Get<CheckBox>("templateLockRatio").Checked = false;
        form.Call("FitTemplateToImage");
        // With the ratio unlocked, each axis fits on its own: 150 / 40 = 3.75.
        Assert.Equal(3.75m, Field("templateScaleYUpDown"));

        form.Get<NumericUpDown>("templatePosX").Value = 50;
        form.Get<NumericUpDown>("templateScaleXUpDown").Value = 2;
        Point corner = Template.Points.First(p => p.ox == 40 && p.oy == 20);
        // A point is placed at position + offset × scale: corner (40, 20) goes to 50 + 40 × 2 =
        // 130 and 75 + 20 × 3.75 = 150.
        Assert.Equal((130f, 150f), (corner.X, corner.Y));

        form.Call("clearTemplateToolStripMenuItem_Click", form, EventArgs.Empty);
        Assert.False(Template.IsSet);
        Assert.Equal((100m, 75m, 1m, 1m), (Field("templatePosX"), Field("templatePosY"), Field("templateScaleXUpDown"), Field("templateScaleYUpDown")));
    }

    [Fact]
    public void TheGraphHeaderNamesAViewOtherThanTheFront()
    {
        OpenPicture(200, 150);
        ToolStripLabel header = form.Get<ToolStripLabel>("graphInfoLabel");

        form.Call("LoadTemplateFile", Write(Path.GetTempPath(), Guid.NewGuid() + ".dat", PartTop));
        // The header is refreshed in the idle handler, which is called here directly.
        form.Call("OnApplicationIdle", form, EventArgs.Empty);
        Assert.Equal("no graph yet · template view: top", header.Text);

        form.Call("LoadTemplateFile", Write(Path.GetTempPath(), Guid.NewGuid() + ".dat", FrontFace));
        form.Call("OnApplicationIdle", form, EventArgs.Empty);
        Assert.Equal("no graph yet", header.Text);
    }

    /// <summary>Triangulates a square between two colours on the template and reads the file.</summary>
    private List<string[]> TriangulateAndSave(string template)
    {
        OpenPicture(200, 150);
        // A null template means the default template made from the picture size.
        if (template != null)
        {
            form.Call("LoadTemplateFile", Write(Path.GetTempPath(), Guid.NewGuid() + ".dat", template));
        }
        else
        {
            Template.CreateDefaultTemplate(200, 150);
        }
        // Chain gives the square's edges Left 1 and Right 2, so the codes written come from
        // buttons 1 and 2, set to 15 and 4.
        Graph graph = GraphJobTests.Chain(true, (60, 50), (60, 100), (140, 100), (140, 50));
        form.Set("graph", graph);
        form.Get<List<PaletteButton>>("buttonColor")[2].Text = "4";
        form.Get<List<PaletteButton>>("buttonColor")[1].Text = "15";
        string file = Write(Path.GetTempPath(), Guid.NewGuid() + ".dat", "");

        ITriangulator triangulator = new SimpleTriangulator { Template = Template, Graph = graph };
        form.Call("SaveTriangles", file, triangulator.Triangulate(200, 150));

        string[] lines = File.ReadAllLines(file);
        Assert.Equal("0 Pattern " + Path.GetFileNameWithoutExtension(file), lines[0]);
        Assert.Contains("0 BFC CERTIFY CCW", lines);
        // Only lines starting with 3, the triangles, are kept as tokens: token 1 is the code and
        // tokens 2 to 10 are the three corners.
        return lines.Select(l => l.Split(' ')).Where(t => t[0] == "3").ToList();
    }

    /// <summary>
    /// Joins each triangle's three corners as "x y z" strings.
    /// </summary>
    private static IEnumerable<string> Corners(List<string[]> triangles) =>
        triangles.SelectMany(t => new[] { string.Join(" ", t, 2, 3), string.Join(" ", t, 5, 3), string.Join(" ", t, 8, 3) });

    [Fact]
    public void TriangulateAndSaveWritesEachTriangleInItsCodeOnTheTemplatesCorners()
    {
        List<string[]> triangles = TriangulateAndSave(PartTop);

        Assert.Equal(new[] { "15", "4" }, triangles.Select(t => t[1]).Distinct().OrderBy(c => c));
        IEnumerable<string> corners = Corners(triangles);
        Assert.Contains("-40 0 20", corners);
        Assert.Contains("40 0 -20", corners);
        // On the top view every corner has y 0.
        Assert.All(triangles, t => Assert.True(t[3] == "0" && t[6] == "0" && t[9] == "0"));
        // The square spans image x 60 to 140 and y 50 to 100, placed at 100, 75 with scale 2.5.
        Assert.Contains("-16 0 10", corners);
        // Corner (60, 100) gives x (60 - 100) / 2.5 = -16 and z (100 - 75) / 2.5 = 10, and corner
        // (140, 50) gives 16 and -10.
        Assert.Contains("16 0 -10", corners);
    }

    [Fact]
    public void ABackFaceGetsThePatternOnItselfFacingBackAndNotMirrored()
    {
        List<string[]> triangles = TriangulateAndSave("3 16 20 10 10 -20 10 10 -20 -10 10\n3 16 -20 -10 10 20 -10 10 20 10 10");

        Assert.Equal(new[] { "15", "4" }, triangles.Select(t => t[1]).Distinct().OrderBy(c => c));
        // Every corner stays on the face's plane, z 10.
        Assert.All(triangles, t => Assert.True(t[4] == "10" && t[7] == "10" && t[10] == "10"));
        // Twice each triangle's area along +Z, the side it faces: together the 40 x 20 face.
        float[] Corner(string[] t, int i) => new[] { float.Parse(t[i], LDrawFormat.Culture), float.Parse(t[i + 1], LDrawFormat.Culture) };
        // The Z part of the cross product of the triangle's two edges from its first corner, in X
        // and Y.
        float[] normalZ = triangles.Select(t => (Corner(t, 5)[0] - Corner(t, 2)[0]) * (Corner(t, 8)[1] - Corner(t, 2)[1])
            - (Corner(t, 5)[1] - Corner(t, 2)[1]) * (Corner(t, 8)[0] - Corner(t, 2)[0])).ToArray();
        Assert.All(normalZ, n => Assert.True(n > 0));
        Assert.Equal(1600, normalZ.Sum(), 2);
        // The square's top left corner, image 60, 50, lies at the face's right as seen from the front.
        Assert.Contains("8 -5 10", Corners(triangles));
    }

    [Fact]
    public void APointOnASideOfTheMeshLeavesNoNeighbourInsideATrianglesCircle()
    {
        var graph = new Graph();
        // The three points all lie on x 30, and (30, 40) sits between the other two, on the side
        // that joins them.
        foreach (var (x, y) in new[] { (30f, 30f), (30f, 90f), (30f, 40f) })
        {
            graph.Points.Add(new Point(x, y));
        }
        var template = new Template();
        template.CreateDefaultTemplate(100, 100);

        List<Triangle> triangles = new SimpleTriangulator { Template = template, Graph = graph }.Triangulate(100, 100);

        foreach (Triangle t in triangles)
        {
            Point centre = GeometryHelper.CalcMiddleOfOuterCircle(t.P1, t.P2, t.P3);
            foreach (Triangle n in new[] { t.T1, t.T2, t.T3 }.Where(n => n != null))
            {
                Point opposite = new[] { n.P1, n.P2, n.P3 }.First(q => q != t.P1 && q != t.P2 && q != t.P3);
                // The empty-circle check: across each side, the neighbour's far corner must lie
                // outside the triangle's circumcircle, with 0.01 allowed for rounding.
                Assert.True(Point.Distance(opposite, centre) > Point.Distance(t.P1, centre) - 0.01);
            }
        }
    }

    [Fact]
    public void WithoutATemplateImagePixelsAreWrittenAsTheyAre()
    {
        List<string[]> triangles = TriangulateAndSave(null!);

        IEnumerable<string> corners = Corners(triangles);
        // The default template passes image coordinates straight through with z 0: the picture
        // corner (200, 150) and the square's corners appear as they are.
        Assert.Contains("200 150 0", corners);
        Assert.Contains("60 50 0", corners);
        Assert.Contains("140 100 0", corners);
    }
}
