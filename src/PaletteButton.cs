/*
 * Draws a flat colour swatch button entirely in OnPaint. A disabled button shows a dashed grey
 * outline and grey text. An enabled one fills with SwatchColor, over a checkerboard when the
 * colour is partly transparent, and picks black or white text for contrast. It then adds a 2-pixel
 * accent frame when Selected, or a 1-pixel frame that is accent when focused and grey otherwise.
 * Changing Selected or SwatchColor, or gaining or losing focus, invalidates the control so the
 * fill and frame repaint.
 */
using System.ComponentModel;

namespace Img4Dat;

/// <summary>
/// Flat swatch button that visualises the selection / focus state itself.
/// </summary>
internal class PaletteButton : Button
{
    private bool selected;

    private static readonly Color Accent = Color.FromArgb(0, 103, 192);
    private static readonly Color Edge = Color.FromArgb(138, 138, 138);
    private static readonly Color EmptyEdge = Color.FromArgb(200, 200, 200);
    private static readonly Color CheckerDark = Color.FromArgb(214, 214, 214);
    private const TextFormatFlags Flags =
        TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter |
        TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;

    public PaletteButton()
    {
        // UserPaint with AllPaintingInWmPaint hands all drawing to OnPaint with no separate
        // background erase, and double buffering keeps repaints from flickering.
        SetStyle(ControlStyles.OptimizedDoubleBuffer |
            ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        FlatStyle = FlatStyle.Flat;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Selected
    {
        get => selected;
        set
        {
            // Setting the current value again returns early, so no repaint is queued.
            if (selected == value)
                return;
            selected = value;
            Invalidate();
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Color SwatchColor
    {
        get => swatchColor;
        set
        {
            if (swatchColor == value)
                return;
            swatchColor = value;
            Invalidate();
        }
    }
    private Color swatchColor = Color.White;

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        var rect = ClientRectangle;

        if (!Enabled)
        {
            g.Clear(Color.White);
            using var dash = new Pen(EmptyEdge)
            {
                DashPattern = [2f, 2f],
            };
            g.DrawRectangle(dash, 0, 0, rect.Width - 1, rect.Height - 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, rect, EmptyEdge, Flags);
            return;
        }

        g.Clear(Color.White);   // the swatch below repaints the interior
        // The checkerboard appears only when alpha is below 255; the partly transparent fill below
        // is blended over it, so the pattern shows through.
        if (swatchColor.A < 255)
            DrawChecker(g, rect);
        using (var brush = new SolidBrush(swatchColor))
            g.FillRectangle(brush, rect);

        // White text is used only when the swatch is at least half opaque (alpha ≥ 128) and dark
        // (brightness < 0.5). A black with alpha 100 still gets black text, because the white
        // background dominates.
        bool darkText = swatchColor.A >= 128 && swatchColor.GetBrightness() < 0.5f;
        TextRenderer.DrawText(e.Graphics, Text, Font, rect, darkText ? Color.White : Color.Black, Flags);

        if (selected)
        {
            using var pen = new Pen(Accent, 2f);
            // A 2-pixel pen straddles its path, so drawing from (1,1) with size Width-2 by
            // Height-2 keeps the thick frame inside the client area.
            g.DrawRectangle(pen, 1, 1, rect.Width - 2, rect.Height - 2);
        }
        else
        {
            using var pen = new Pen(Focused ? Accent : Edge);
            g.DrawRectangle(pen, 0, 0, rect.Width - 1, rect.Height - 1);
        }
    }

    private void DrawChecker(Graphics g, Rectangle rect)
    {
        // Cell size is 4 logical pixels scaled to the screen DPI, e.g. at 144 DPI: round(4 × 144 /
        // 96) = 6 pixels.
        int cell = Extensions.LogicalToDeviceUnits(4);
        using var brush = new SolidBrush(CheckerDark);
        for (int y = 0; y < rect.Height; y += cell)
        {
            // Even rows start at x = 0 and odd rows at one cell, and x steps by two cells, which
            // makes the checkerboard; with cell 4, row y = 4 gives 4/4 % 2 = 1, so it starts at x
            // = 4.
            int start = (y / cell % 2) * cell;
            for (int x = start; x < rect.Width; x += 2 * cell)
                g.FillRectangle(brush, x, y, cell, cell);
        }
        // the colored swatch is painted above this
    }

    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        // Focus decides the colour of the unselected frame, so it must be redrawn.
        Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        Invalidate();
    }
}
