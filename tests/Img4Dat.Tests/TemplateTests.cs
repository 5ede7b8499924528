/*
 * Loads small LDraw templates from temporary files, then checks which view each is seen from, how
 * it is fitted into an area, and that its corners map back to LDraw coordinates.
 */
namespace Img4Dat.Tests;

public class TemplateTests
{
    internal static Template Load(params string[] lines)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
        File.WriteAllLines(file, lines);
        var template = new Template();
        template.OpenTemplate(file);
        File.Delete(file);
        return template;
    }

    [Fact]
    public void FitToFillsAndCentresWithAndWithoutSameScale()
    {
        Template template = Load("3 16 0 0 0 0 10 0 10 0 0");
        Assert.True(template.View.IsFront);

        // The triangle spans 10 by 10. Filling 100 by 50 scales each axis on its own, to 10 and 5.
        // With the same scale, the smaller factor 5 is used and the 50-wide result is centred at
        // (100 - 50) / 2 = 25.
        Assert.Equal(new TemplateMeta(0, 0, 10, 5), template.FitTo(100, 50, false));
        Assert.Equal(new TemplateMeta(25, 0, 5, 5), template.FitTo(100, 50, true));
    }

    [Fact]
    public void ATemplateSeenFromAboveGetsThatViewAndGivesItsCornersBack()
    {
        var corners = new[] { (0f, -8f, 0f), (20f, -8f, 0f), (20f, -8f, 10f), (0f, -8f, 10f) };
        // Both triangles lie in the plane y = -8, so the template is seen from above. Their shared
        // corners make four points in all.
        Template template = Load("0 a part top", "3 16 0 -8 0 20 -8 0 20 -8 10", "3 16 20 -8 10 0 -8 10 0 -8 0");

        Assert.Same(ViewDirection.Top, template.View);
        Assert.Equal("top", template.View.Describe());
        Assert.Equal(4, template.Points.Count);
        foreach (Point p in template.Points)
        {
            Assert.Contains(template.View.ToLDraw(p.ox, p.oy, template.DepthAt(p.ox, p.oy)), corners);
        }
    }
}
