/*
 * Holds the state of reducing the source image to a palette of at most 16 colours: the palette,
 * the per-pixel index matrix from SimpleQuantizer, and a map of areas marked for re-quantization.
 * Each edit first pushes an undo snapshot and changes this state. It then rebuilds the 8-bit
 * indexed image shown in the destination PictureBox. Palette changes quantize the whole source
 * again and drop the marked areas, while fills and pencil edits change the existing matrix. Pencil
 * pixels between BeginStroke and EndStroke share one undo entry.
 */
namespace Img4Dat;

public class QuantizationService
{
    /// <summary>
    /// A snapshot of the three mutable pieces of state, plus the label shown in History.
    /// </summary>
    private sealed record UndoState(
        ByteMatrix? Matrix,
        List<Color> Colors,
        Dictionary<int, List<byte>> RqAreas,
        string Description);

    protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private ByteMatrix? byteMatrix;
    private List<Color> colors = new();
    private Dictionary<int, List<byte>> rqAreas = new();
    private readonly List<UndoState> undoStates = new();
    private PictureBox pictureBoxSource;
    private PictureBox pictureBoxDestination;

    /// <summary>
    /// Past 20 snapshots the oldest is dropped, and HasDiscardedUndoSteps stays true until Clear.
    /// </summary>
    public const int MaxUndoSteps = 20;
    internal bool HasDiscardedUndoSteps { get; private set; }
    private bool inStroke;
    private int strokePixels;

    public QuantizationService(PictureBox source, PictureBox destination)
    {
        pictureBoxSource = source;
        pictureBoxDestination = destination;
    }

    /// <summary>The systems maximum number of colors in the palette.</summary>
    public const int MaxColors = 16;

    /// <returns>True if the color was added or is already present.</returns>
    public bool AddColorToQuantisation(Color color)
    {
        // A colour already in the palette returns true with no undo entry and no re-quantization.
        if (colors.Contains(color))
            return true;
        if (colors.Count >= MaxColors)
        {
            log.WarnFormat("Palette voll ({0} Farben), {1} wird nicht hinzugefügt", MaxColors, color);
            return false;
        }
        // The snapshot is taken before the change, so Undo brings back the palette without this
        // colour; marked areas are dropped because quantization starts over.
        CreateUndo("Add color " + ColorText(color));
        rqAreas.Clear();
        log.DebugFormat("Add color ({0})", color);
        colors.Add(color);
        QuantizeImage();
        return true;
    }

    /// <summary>
    /// Removes the color at the given palette position from the palette and
    /// re-quantizes the image. No-op if the position is out of range.
    /// </summary>
    public void RemoveColorFromQuantisation(byte index)
    {
        // The index is a byte, so only the upper end needs checking.
        if (index >= colors.Count)
            return;
        CreateUndo("Remove color " + ColorText(colors[index]));
        log.DebugFormat("Remove color ({0})", colors[index]);
        rqAreas.Clear();
        colors.RemoveAt(index);
        QuantizeImage();
    }

    /// <summary>
    /// Removes the color at the given image pixel from the palette and
    /// re-quantizes the image. No-op if the pixel is outside the image.
    /// </summary>
    internal void RemoveColorFromQuantisation(int x, int y)
    {
        if (!IsInsideMatrix(x, y))
            return;
        // A pixel's matrix value is its palette position, so this removes the colour that pixel
        // was assigned.
        byte index = byteMatrix[x, y];
        RemoveColorFromQuantisation(index);
    }

    private bool IsInsideMatrix(int x, int y)
    {
        return byteMatrix != null && x >= 0 && y >= 0 && x < byteMatrix.Width && y < byteMatrix.Height;
    }

    private void QuantizeImage()
    {
        // Each run starts from the source image, so earlier fills and pencil edits in the matrix
        // are replaced.
        var simpleQuantizer = new SimpleQuantizer(pictureBoxSource.Image);
        simpleQuantizer.Palette = this.colors;
        simpleQuantizer.Quantize();
        byteMatrix = simpleQuantizer.DestMatrix;

        var gapFinder = new GapHandler.SimpleGapFinder();
        // Gap finding and re-quantizing run at most once per palette colour and stop as soon as
        // FindGaps returns 0 or less; with 5 colours there are at most 5 passes.
        for (int i = 0; i < colors.Count; i++)
        {
            if (gapFinder.FindGaps(byteMatrix) <= 0)
                break;
            simpleQuantizer.ReQuantize(gapFinder.GapList);
        }
        CreateDestImage();
    }

    private void CreateDestImage()
    {
        if (byteMatrix == null)
        {
            pictureBoxDestination.Image = null;
            pictureBoxDestination.Invalidate();
            return;
        }
        // Size is taken from the source image, so the matrix must cover Width × Height of it; each
        // pixel is one palette-index byte.
        var destinationImage = new Bitmap(pictureBoxSource.Image.Width, pictureBoxSource.Image.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
        var data = destinationImage.LockBits(new Rectangle(0, 0, pictureBoxSource.Image.Width, pictureBoxSource.Image.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

        var scan0 = data.Scan0;
        for (int y = 0; y < pictureBoxSource.Image.Height; y++)
        {
            for (int x = 0; x < pictureBoxSource.Image.Width; x++)
            {
                // Rows may be padded, so the offset uses Stride, not Width: with width 10 and
                // stride 12, pixel (3,2) goes to byte 27.
                System.Runtime.InteropServices.Marshal.WriteByte(scan0, (y * data.Stride) + x, byteMatrix[x, y]);
            }
        }
        destinationImage.UnlockBits(data);

        var palette = destinationImage.Palette;
        // Only the first colors.Count entries are set; the others keep the bitmap's default
        // palette.
        for (int i = 0; i < colors.Count; i++)
        {
            palette.Entries[i] = (colors[i]);
        }
        destinationImage.Palette = palette;

        // The previous bitmap is disposed before it is replaced.
        pictureBoxDestination.Image?.Dispose();
        pictureBoxDestination.Image = destinationImage;
        pictureBoxDestination.Refresh();
        pictureBoxDestination.Invalidate();
    }

    internal void Clear()
    {
        colors.Clear();
        byteMatrix = null;
        rqAreas.Clear();
        undoStates.Clear();
        HasDiscardedUndoSteps = false;
        inStroke = false;
    }

    internal void ReQuantArea(int x, int y)
    {
        if (!IsInsideMatrix(x, y))
            return;
        CreateUndo("Re-quantize area");
        var simpleQuantizer = new SimpleQuantizer(pictureBoxSource.Image);
        simpleQuantizer.Palette = colors;
        simpleQuantizer.DestMatrix = byteMatrix;

        // Adds the area's key/value pairs to rqAreas, appending to the list of a key already
        // present, so marks build up over calls until a palette change or Clear.
        foreach (var item in byteMatrix.GetAreaAsList(x, y))
        {
            if (rqAreas.ContainsKey(item.Key))
            {
                rqAreas[item.Key].Add(item.Value);
            }
            else
            {
                rqAreas.Add(item.Key, new List<byte> { item.Value });
            }
        }
        simpleQuantizer.ReQuantize(rqAreas);
        byteMatrix = simpleQuantizer.DestMatrix;

        var gapFinder = new GapHandler.SimpleGapFinder();
        // The gap finder starts from the built-up marks, so its passes extend them.
        gapFinder.GapList = rqAreas;
        for (int i = 0; i < colors.Count; i++)
        {
            if (gapFinder.FindGaps(byteMatrix) <= 0)
                break;
            simpleQuantizer.ReQuantize(gapFinder.GapList);
        }
        CreateDestImage();
    }

    internal void RecolorArea(int x, int y, byte drawColorIndex)
    {
        if (!IsInsideMatrix(x, y))
            return;
        CreateUndo("Fill area");
        byteMatrix.RecolorArea(x, y, drawColorIndex);
        CreateDestImage();
    }

    /// <summary>
    /// Marks the beginning of a pencil stroke — so that all pixels of that stroke
    /// land in a single undo entry (until <see cref="EndStroke"/> is called).
    /// </summary>
    internal void BeginStroke()
    {
        inStroke = true;
        strokePixels = 0;
    }

    /// <summary>Marks the end of the current pencil stroke.</summary>
    internal void EndStroke()
    {
        inStroke = false;
    }

    internal void RecolorPixel(int x, int y, byte drawColorIndex)
    {
        if (!IsInsideMatrix(x, y))
            return;
        if (byteMatrix[x, y] == drawColorIndex)
            return;
        // A new undo entry is made for the first changed pixel of a stroke, and for every pixel
        // outside a stroke. Later pixels in the stroke only relabel that entry, e.g. the third
        // becomes "Pencil: 3 pixels"; pixels already in the target colour returned earlier and are
        // not counted.
        if (!inStroke || strokePixels == 0)
        {
            CreateUndo("Pencil: 1 pixel");
        }
        else
        {
            undoStates[^1] = undoStates[^1] with { Description = $"Pencil: {strokePixels + 1} pixels" };
        }
        strokePixels++;
        byteMatrix.RecolorPixel(x, y, drawColorIndex);
        CreateDestImage();
    }

    internal List<Color> GetColors()
    {
        // Returns the live palette list, so changes made by a caller change the service's palette
        // with no undo entry.
        return colors;
    }

    /// <summary>
    /// Newest first.
    /// </summary>
    internal IReadOnlyList<string> History => undoStates.Select(s => s.Description).Reverse().ToList();

    private static string ColorText(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";

    private void CreateUndo(string description)
    {
        var areas = new Dictionary<int, List<byte>>();
        foreach (var item in rqAreas)
        {
            areas.Add(item.Key, new List<byte>(item.Value));
        }
        // The matrix goes through Clone and the palette and each area list are copied into new
        // lists, so later edits to the live lists do not reach the snapshot.
        undoStates.Add(new UndoState(byteMatrix?.Clone(), new List<Color>(colors), areas, description));
        if (undoStates.Count > MaxUndoSteps)
        {
            undoStates.RemoveAt(0);
            HasDiscardedUndoSteps = true;
        }
    }

    internal void Undo()
    {
        // Does nothing while there is no matrix, even if snapshots exist.
        if (byteMatrix == null || undoStates.Count == 0)
            return;
        var state = undoStates[^1];
        undoStates.RemoveAt(undoStates.Count - 1);
        // The snapshot's objects become the live state; they are no longer shared, because the
        // snapshot has just been removed. A null matrix clears the destination image. Resetting
        // inStroke makes each later pencil pixel its own entry until BeginStroke is called again.
        byteMatrix = state.Matrix;
        colors = state.Colors;
        rqAreas = state.RqAreas;
        inStroke = false;
        CreateDestImage();
    }

    internal ByteMatrix? GetByteMatrix()
    {
        return byteMatrix;
    }
}
