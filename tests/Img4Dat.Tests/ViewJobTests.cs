/*
 * Drives the main form with a 1200 by 900 picture. It checks that zooming by wheel, status-bar
 * buttons, slider and label keeps the chosen image pixel in place. It also checks that the source
 * and quantized views stay matched in size and scroll, and that the last folder survives a
 * restart.
 */
namespace Img4Dat.Tests;

public class ViewJobTests : IDisposable
{
    private readonly MainForm form = new MainForm();

    public ViewJobTests()
    {
        string picture = Private.WritePicture(1200, 900);
        form.Show();
        form.Call("OpenBitmap", picture);
        File.Delete(picture);
        // Pumps pending messages so the loaded picture is laid out before any test measures it.
        Application.DoEvents();
    }

    public void Dispose() => form.Dispose();

    private PictureBox Source => form.Get<PictureBox>("pictureBox1");
    private PictureBox Quantized => form.Get<PictureBox>("pictureBox2");
    private Panel GraphView => form.Get<Panel>("graphViewPanel");
    private Panel ImageView => form.Get<Panel>("imageViewPanel");
    private double Scale => form.Get<double>("scale");
    private string ZoomLabel => form.Get<ToolStripStatusLabel>("zoomLabel").Text;

    /// <summary>The image position under a point of a view, at the current zoom and scroll.</summary>
    private (double X, double Y) PixelAt(Panel view, System.Drawing.Point p)
    {
        PictureBox picture = view == GraphView ? Source : Quantized;
        // The picture box's position goes negative as the view scrolls, so subtracting it and
        // dividing by the zoom gives image coordinates.
        return ((p.X - picture.Left) / Scale, (p.Y - picture.Top) / Scale);
    }

    /// <summary>Scroll positions are whole screen pixels, so the position may move by less than one.</summary>
    private static void AssertSamePixel((double X, double Y) expected, (double X, double Y) actual)
    {
        Assert.InRange(actual.X, expected.X - 1, expected.X + 1);
        Assert.InRange(actual.Y, expected.Y - 1, expected.Y + 1);
    }

    private void AssertViewsAlike()
    {
        Assert.Equal(Source.Bounds, Quantized.Bounds);
        Assert.Equal(GraphView.AutoScrollPosition, ImageView.AutoScrollPosition);
    }

    [Fact]
    public void TheWheelOverEitherViewZoomsInStepsAndKeepsThePixelUnderTheMouse()
    {
        // 0x020A is WM_MOUSEWHEEL, and the high word of WParam carries a delta of 120, one notch
        // forward.
        var wheel = new Message { Msg = 0x020A, WParam = new IntPtr(120 << 16) };
        form.Activate();
        Application.DoEvents();
        var underMouse = new System.Drawing.Point(300, 200);
        var before = PixelAt(ImageView, underMouse);

        foreach (int _ in Enumerable.Range(0, 3))
        {
            // The cursor is placed over the same point before every message so that each step
            // zooms about it.
            Cursor.Position = ImageView.PointToScreen(underMouse);
            // True means the form took the message as a zoom step.
            Assert.True(form.PreFilterMessage(ref wheel));
        }

        // Three steps of 0.1 from 1.0 give 1.3.
        Assert.Equal(1.3, Scale);
        Assert.Equal("130 %", ZoomLabel);
        AssertSamePixel(before, PixelAt(ImageView, underMouse));
        AssertViewsAlike();

        // A picture box reports the wheel relative to itself.
        var onView = new System.Drawing.Point(Source.Left + 500, Source.Top + 400);
        before = PixelAt(GraphView, onView);
        // Delta -120 is one notch back, which takes 1.3 to 1.2. The values 500 and 400 are the
        // same spot as onView, given relative to the box.
        form.Call("WorkArea_MouseWheel", Source, new MouseEventArgs(MouseButtons.None, 0, 500, 400, -120));
        Assert.Equal(1.2, Scale);
        AssertSamePixel(before, PixelAt(GraphView, onView));
        AssertViewsAlike();
    }

    [Fact]
    public void StatusBarButtonsSliderAndLabelZoomAboutTheCentre()
    {
        var centre = new System.Drawing.Point(GraphView.ClientSize.Width / 2, GraphView.ClientSize.Height / 2);
        var pixel = PixelAt(GraphView, centre);

        form.Get<ToolStripButton>("zoomInStatusButton").PerformClick();
        Assert.Equal(1.1, Scale);
        AssertSamePixel(pixel, PixelAt(GraphView, centre));

        // The slider value is a percentage, so 250 means 2.5.
        form.Get<TrackBar>("zoomTrackBar").Value = 250;
        Assert.Equal(2.5, Scale);
        AssertSamePixel(pixel, PixelAt(GraphView, centre));
        AssertViewsAlike();

        form.Call("SetZoom", 9.0, (System.Drawing.Point?)centre);
        Assert.Equal("900 %", ZoomLabel);
        // The slider stops at 800 even though the zoom itself reaches 9.0 and the label shows it.
        Assert.Equal(800, form.Get<TrackBar>("zoomTrackBar").Value);

        form.Get<ToolStripButton>("zoomOutStatusButton").PerformClick();
        Assert.Equal(8.9, Scale);

        // Clicking the label resets the zoom to 1.0, where the box is exactly the picture size.
        form.Get<ToolStripStatusLabel>("zoomLabel").PerformClick();
        Assert.Equal(1.0, Scale);
        Assert.Equal(new Size(1200, 900), Source.Size);
    }

    [Fact]
    public void ScrollingOneViewScrollsTheOther()
    {
        // Set with positive offsets, AutoScrollPosition reads back negated, so the other view is
        // expected at (-150, -80).
        GraphView.AutoScrollPosition = new System.Drawing.Point(150, 80);
        form.Call("Panel1_Scroll", GraphView, new ScrollEventArgs(ScrollEventType.EndScroll, 150));
        Assert.Equal(new System.Drawing.Point(-150, -80), ImageView.AutoScrollPosition);

        ImageView.AutoScrollPosition = new System.Drawing.Point(20, 40);
        form.Call("Panel2_Scroll", ImageView, new ScrollEventArgs(ScrollEventType.EndScroll, 20));
        Assert.Equal(new System.Drawing.Point(-20, -40), GraphView.AutoScrollPosition);
    }

    [Fact]
    public void TheFolderOfTheLastImageIsOfferedAgainAfterARestart()
    {
        string folder = Path.Combine(Path.GetTempPath(), "remembered");
        form.Get<Settings>("settings").oldPath = folder;
        // Closing the form is what stores the path, and a fresh form must read it back.
        form.Close();

        using var next = new MainForm();

        Assert.Equal(folder, next.Get<Settings>("settings").oldPath);
    }
}
