/*
 * Drives the image side of MainForm: opening a picture, building the palette, the quantized byte
 * matrix, pencil, fill and requantize edits, undo, typed palette codes, saving and the status bar.
 * Colours come either from AddColorToQuantisation or from right clicks, and every change is
 * checked through GetByteMatrix and the quantized view. From the asserts, the written picture is
 * 40 by 20, with red at (2, 2), blue at (30, 2) and white at (3, 19).
 */
namespace Img4Dat.Tests;

public class ImageJobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own form and picture file,
    /// both released in Dispose.
    /// </summary>
    private readonly MainForm form = new MainForm();
    private readonly string picture = Private.WritePicture();

    private QuantizationService Service => form.Get<QuantizationService>("_quantizationService");
    private PictureBox Source => form.Get<PictureBox>("pictureBox1");
    private PictureBox Quantized => form.Get<PictureBox>("pictureBox2");

    public void Dispose()
    {
        form.Dispose();
        File.Delete(picture);
    }

    private void OpenWithColors(params Color[] colors)
    {
        Assert.True((bool)form.Call("OpenBitmap", picture)!);
        foreach (Color c in colors)
        {
            // Each colour must be new and accepted, or the test stops here.
            Assert.True(Service.AddColorToQuantisation(c));
        }
        form.Call("updateColors");
    }

    /// <summary>
    /// Reads the bitmap shown in the quantized view, not the byte matrix.
    /// </summary>
    private Color QuantizedPixel(int x, int y) => ((Bitmap)Quantized.Image).GetPixel(x, y);

    [Fact]
    public void OpeningAPictureShowsItAtFullSizeAndDropsThePreviousPalette()
    {
        OpenWithColors(Color.Red, Color.Blue);
        // Scale 2 is set so that the reopen can be seen to reset it to 1.
        form.Set("scale", 2.0);

        Assert.True((bool)form.Call("OpenBitmap", picture)!);

        Assert.Equal(new Size(40, 20), Source.Size);
        Assert.Empty(Service.GetColors());
        Assert.Null(Quantized.Image);
        Assert.Null(Service.GetByteMatrix());
        Assert.Equal(1.0, form.Get<double>("scale"));
    }

    [Fact]
    public void RightClicksOnTheSourceBuildThePaletteAndTheQuantizedView()
    {
        Assert.True((bool)form.Call("OpenBitmap", picture)!);
        form.Call("RightMouseInPictureBox1", Private.Click(MouseButtons.Right, 2, 2), Source);
        form.Call("RightMouseInPictureBox1", Private.Click(MouseButtons.Right, 30, 2), Source);
        // The third click lands on blue again, so it adds neither a colour nor a history step.
        form.Call("RightMouseInPictureBox1", Private.Click(MouseButtons.Right, 31, 3), Source);

        Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, Service.GetColors().Select(c => c.ToArgb()));
        Assert.Equal(2, Service.History.Count);
        Assert.Equal(Color.Red.ToArgb(), QuantizedPixel(2, 2).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), QuantizedPixel(30, 2).ToArgb());
    }

    [Fact]
    public void LonePixelsAreRequantizedAsGapsUpToTheLastColumnAndRow()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        using (var bitmap = new Bitmap(10, 6))
        {
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.White);
            // Single red pixels on a 10 by 6 white picture: one inside, one on the last column (9,
            // 3) and one on the last row (6, 5).
            bitmap.SetPixel(4, 2, Color.Red);
            bitmap.SetPixel(9, 3, Color.Red);
            bitmap.SetPixel(6, 5, Color.Red);
            bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
        }
        Assert.True((bool)form.Call("OpenBitmap", file)!);
        File.Delete(file);
        Service.AddColorToQuantisation(Color.White);
        Service.AddColorToQuantisation(Color.Red);

        // With white at index 0 and red at index 1, each lone red pixel ends up with index 0.
        Assert.All(new[] { (4, 2), (9, 3), (6, 5) }, p => Assert.Equal(0, Service.GetByteMatrix()![p.Item1, p.Item2]));
    }

    [Fact]
    public void TheSeventeenthColourIsRefused()
    {
        // Sixteen shades with red channel 0, 16, …, 240 fill the palette.
        OpenWithColors(Enumerable.Range(0, 16).Select(i => Color.FromArgb(i * 16, 0, 0)).ToArray());

        Assert.False(Service.AddColorToQuantisation(Color.Lime));
        Assert.Equal(16, Service.GetColors().Count);
    }

    [Fact]
    public void RemovingAColourRequantizesAndALockedPaletteIgnoresRightClicks()
    {
        OpenWithColors(Color.Red, Color.Blue, Color.White);
        form.Get<ToolStripButton>("lockPaletteButton").Checked = true;
        // While the lock is on, the right click on the quantized view and the one on palette
        // button 0 both leave all three colours.
        form.Call("RightMouseInPictureBox2", Private.Click(MouseButtons.Right, 30, 2), Quantized);
        form.Call("buttonColor0_MouseClick", form.Get<List<PaletteButton>>("buttonColor")[0], Private.Click(MouseButtons.Right, 1, 1));
        Assert.Equal(3, Service.GetColors().Count);

        form.Get<ToolStripButton>("lockPaletteButton").Checked = false;
        // Unlocked, a right click on the blue pixel (30, 2) removes blue, the colour under the
        // click, and requantizes.
        form.Call("RightMouseInPictureBox2", Private.Click(MouseButtons.Right, 30, 2), Quantized);

        Assert.Equal(new[] { Color.Red.ToArgb(), Color.White.ToArgb() }, Service.GetColors().Select(c => c.ToArgb()));
        // Blue lies as far from red as from white; the lower palette index wins.
        Assert.Equal(0, Service.GetByteMatrix()![30, 2]);
        Assert.Equal(Color.Red.ToArgb(), QuantizedPixel(30, 2).ToArgb());

        // Red is now index 0, so removing it leaves only white.
        form.Call("buttonColor0_MouseClick", form.Get<List<PaletteButton>>("buttonColor")[0], Private.Click(MouseButtons.Right, 1, 1));
        Assert.Equal(new[] { Color.White.ToArgb() }, Service.GetColors().Select(c => c.ToArgb()));
    }

    [Fact]
    public void PencilStrokeIsOneUndoStepAndFillAndRequantizeChangeTheClickedArea()
    {
        OpenWithColors(Color.Red, Color.Blue, Color.White);
        ByteMatrix m = Service.GetByteMatrix()!;

        Service.BeginStroke();
        // Between BeginStroke and EndStroke the recolours form one step. Pixel (2, 1) is painted
        // twice but counted once, giving 3 pixels; history lists the newest step first.
        Service.RecolorPixel(1, 1, 2);
        Service.RecolorPixel(2, 1, 2);
        Service.RecolorPixel(2, 1, 2);
        Service.RecolorPixel(3, 1, 2);
        Service.EndStroke();
        Assert.Equal(new[] { "Pencil: 3 pixels", "Add color #FFFFFF" }, Service.History.Take(2));
        Assert.Equal(2, Service.GetByteMatrix()![3, 1]);

        // Blue lies as far from red as from white; the lower palette index is the next best.
        Service.ReQuantArea(30, 5);
        // Only the area around (30, 5) is requantized: (30, 16) keeps white, index 2.
        Assert.Equal(0, Service.GetByteMatrix()![30, 5]);
        Assert.Equal(2, Service.GetByteMatrix()![30, 16]);

        Service.RecolorArea(5, 5, 1);
        // The fill from (5, 5) reaches (39, 15) but stops at row 16, which keeps index 2.
        Assert.Equal(1, Service.GetByteMatrix()![39, 15]);
        Assert.Equal(2, Service.GetByteMatrix()![39, 16]);

        // At scale 4 a click on the right half of pixel (5, 17) paints that pixel.
        form.Set("scale", 4.0);
        form.Set("drawColorIndex", (byte)0);
        // The click gives 23 / 4 = 5.75 and 71 / 4 = 17.75, truncated to pixel (5, 17), while (6,
        // 17) keeps index 2.
        form.Call("LeftMouseInPictureBox2", Private.Click(MouseButtons.Left, 23, 71), Quantized);
        Assert.Equal((0, 2), (Service.GetByteMatrix()![5, 17], Service.GetByteMatrix()![6, 17]));
    }

    [Fact]
    public void ImageUndoStepsBackAndKeepsTwentySteps()
    {
        OpenWithColors(Color.Red, Color.Blue);
        Service.RecolorArea(30, 5, 0);

        Service.Undo();
        // Undo of the fill brings back blue, index 1, at (30, 5).
        Assert.Equal(1, Service.GetByteMatrix()![30, 5]);
        Assert.Equal(new[] { "Add color #0000FF", "Add color #FF0000" }, Service.History);
        Assert.False(Service.HasDiscardedUndoSteps);

        for (int i = 0; i < 20; i++)
        {
            // Twenty pencil steps on (0, 0), added to the two colour steps, go past the number of
            // steps kept.
            Service.RecolorPixel(0, 0, (byte)(i % 2 + (i == 0 ? 1 : 0)));
        }
        Assert.Equal(QuantizationService.MaxUndoSteps, Service.History.Count);
        Assert.True(Service.HasDiscardedUndoSteps);
        form.Call("RefreshHistories");
        // Item 20, after the kept steps, is the note that older steps were dropped.
        Assert.Equal("… older steps discarded", form.Get<ListBox>("imageHistoryList").Items[20]);
    }

    [Fact]
    public void TypedDigitsSetAPaletteButtonsLDrawCode()
    {
        OpenWithColors(Color.Red, Color.Blue);
        form.Show();
        for (int i = 0; i < 20; i++)
        {
            // The form is shown and messages are pumped so that it can be activated and the button
            // can take keyboard focus.
            Application.DoEvents();
            Thread.Sleep(10);
        }
        form.Activate();
        PaletteButton button = form.Get<List<PaletteButton>>("buttonColor")[1];
        form.Call("buttonColor0_MouseClick", button, Private.Click(MouseButtons.Left, 1, 1));
        button.Focus();
        Application.DoEvents();
        Assert.True(button.Focused);

        // Digits from the top row and from the keypad both append to the code, and the
        // current-colour swatch shows the same text.
        form.Call("buttonColor1_KeyDown", button, new KeyEventArgs(Keys.D7));
        form.Call("buttonColor1_KeyDown", button, new KeyEventArgs(Keys.NumPad2));
        Assert.Equal("172", button.Text);
        Assert.Equal("172", form.Get<PaletteButton>("currentColorSwatch").Text);

        foreach (int _ in Enumerable.Range(0, 4))
        {
            form.Call("buttonColor1_KeyDown", button, new KeyEventArgs(Keys.Back));
        }
        // Four backspaces on "172" still leave "1".
        Assert.Equal("1", button.Text);
    }

    [Fact]
    public void SavedQuantizedImageOpensWithTheSamePixels()
    {
        OpenWithColors(Color.Red, Color.Blue, Color.White);
        string file = Path.ChangeExtension(picture, ".bmp");

        form.Call("SaveBitmap", file);

        using var saved = new Bitmap(file);
        File.Delete(file);
        for (int y = 0; y < 20; y++)
        for (int x = 0; x < 40; x++)
        {
            // The saved .bmp must match the quantized view pixel for pixel.
            Assert.Equal(QuantizedPixel(x, y).ToArgb(), saved.GetPixel(x, y).ToArgb());
        }
    }

    [Fact]
    public void TheStatusBarNamesThePixelUnderTheMouseOnBothViews()
    {
        OpenWithColors(Color.Red, Color.Blue);
        ToolStripStatusLabel status = form.Get<ToolStripStatusLabel>("colorPanel");

        form.Call("UpdatePixelStatus", Source, new System.Drawing.Point(3, 19));
        Assert.Equal("Source  X 3 · Y 19 · RGB 255, 255, 255", status.Text);

        form.Call("UpdatePixelStatus", Quantized, new System.Drawing.Point(30, 4));
        // The quantized view adds the palette code of the pixel to the position and RGB values.
        Assert.Equal("Quantized  X 30 · Y 4 · LDraw 1 · RGB 0, 0, 255", status.Text);
    }
}
