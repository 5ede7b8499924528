/*
 * Drives the main window of a tool that turns an image into LDraw triangles. The opened bitmap is
 * shown in pictureBox1, and QuantizationService, which is handed both picture boxes, owns the
 * palette and the quantized view in pictureBox2. A path finder builds a point graph from the
 * quantized byte matrix; the graph is edited with buttons, keys and the mouse, then triangulated
 * and written as a .dat file placed through the template transform. Both views share one zoom
 * factor, scale, and scroll together, so every mouse position is divided by scale before it
 * becomes an image pixel. Handlers only change state and invalidate; Application.Idle then
 * recomputes every enabled state, label and history list.
 */
using Img4Dat.Triangulator;
using log4net;
using System.Reflection;

namespace Img4Dat
{

  public partial class MainForm : Form, IMessageFilter
  {
    /// <summary>
    /// The logger is named after the declaring type, MainForm, so every entry from this form
    /// carries that name.
    /// </summary>
    protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #region fields
    /// <summary>
    /// Layout sizes in logical units; the layout code passes them through Scaled to get device
    /// pixels, so one palette tool row is 2 × (20 + 2) = 44 logical units high. SetupZoomControls
    /// reuses some of them unscaled as trackbar sizes and steps.
    /// </summary>
    private const int ToolStripHeight = 50;
    private const int HistoryWidth = 140;
    private const int PaletteCellWidth = 31;
    private const int PaletteCellHeight = 20;
    private const int PaletteGap = 2;
    /// <summary>
    /// One PaletteButton per palette slot, in palette order, so a button's list index is its
    /// palette index. Its Text is the LDraw colour code that the status bar shows and LDraw output
    /// uses.
    /// </summary>
    private readonly List<PaletteButton> buttonColor = new List<PaletteButton>(QuantizationService.MaxColors);
        private string? openFile;
        /// <summary>
        /// Palette index used by the pencil and the fill tool. updateColors sets it back to 0
        /// whenever the palette shrinks below it.
        /// </summary>
        private byte drawColorIndex;
    private PaintTool paintTool = PaintTool.Pencil;
    private TableLayoutPanel workAreaTable = null!;
    private Panel graphViewPanel = null!;
    private Panel imageViewPanel = null!;
    private ToolStrip mainToolStrip = null!;
    private ToolStripButton openImageButton = null!;
    private ToolStripButton loadGraphButton = null!;
    private ToolStripButton saveGraphButton = null!;
    private ToolStripLabel graphInfoLabel = null!;
    private ToolStripButton findPathsButton = null!;
    private ToolStripButton triangulateButton = null!;
    private ToolStrip graphToolStrip = null!;
    private ToolStripButton selectPathButton = null!;
    private ToolStripButton addPointButton = null!;
    private ToolStripButton deletePointsButton = null!;
    private ToolStripButton mergePointsButton = null!;
    private ToolStripButton pointsOnLineButton = null!;
    private ToolStripButton pointsOnCircleButton = null!;
    private Button circularArcButton = null!;
    private NumericUpDown segmentsUpDown = null!;
    private ToolGroupPanel arcGroup = null!;
    private CheckBox autoSegmentsCheckBox = null!;
    private ToolStripButton fitBezierButton = null!;
    private ToolStripButton makePeakButton = null!;
    private ToolStripLabel imageInfoLabel = null!;
    private ToolStripButton pencilButton = null!;
    private ToolStripButton fillButton = null!;
    private ToolStripButton requantizeButton = null!;
    private PaletteButton currentColorSwatch = null!;
    private ToolStripButton lockPaletteButton = null!;
    private ListBox graphHistoryList = null!;
    private ListBox imageHistoryList = null!;
    private ToolStripButton graphUndoButton = null!;
    private ToolStripButton imageUndoButton = null!;
    /// <summary>
    /// Row shown between the kept steps and the origin row once older undo steps have been dropped.
    /// HistoryList_DrawItem compares rows against this exact string to draw them in the hint
    /// colour.
    /// </summary>
    private const string DiscardedMarker = "… older steps discarded";
    /// <summary>
    /// Text of the bottom row of the graph history. Find paths and load graph set it;
    /// RefreshHistories shows "Graph created" while it is null.
    /// </summary>
    private string? graphOrigin;
    /// <summary>
    /// Copies of what the two history lists show, so UpdateHistoryList can return early on the idle
    /// ticks where nothing changed.
    /// </summary>
    private readonly List<string> shownGraphHistory = new List<string>();
    private readonly List<string> shownImageHistory = new List<string>();
    private readonly ToolTip toolTip = new ToolTip();
    private const string NoTemplate = "(None)";
    private ToolStripComboBox templateComboItem = null!;
        private ToolStripButton templateFitButton = null!;
        private NumericUpDown templatePosX = null!;
        private NumericUpDown templatePosY = null!;
        private NumericUpDown templateScaleXUpDown = null!;
        private NumericUpDown templateScaleYUpDown = null!;
        private CheckBox templateLockRatio = null!;
        /// <summary>
        /// True while code itself writes the template number fields. Their ValueChanged handlers
        /// then return at once instead of feeding the rounded values back into the transform.
        /// </summary>
        private bool updatingTemplateFields;
        private readonly List<ToolStripItem> templatePlacementItems = new List<ToolStripItem>();
        /// <summary>
        /// Maps a template name (file name without extension) to its full path. RefreshTemplateList
        /// only adds entries, so a template loaded from another folder stays in the list.
        /// </summary>
        private readonly Dictionary<string, string> templateFiles = new Dictionary<string, string>();
    private string? currentTemplateName;
    #endregion

    #region constructor
    /// <summary>
    /// BuildLayout must run before anything below, because it creates the panels, buttons and
    /// palette buttons that the service, the wheel handlers, SetupZoomControls and updateColors
    /// use. The service must exist before updateColors reads its colours.
    /// </summary>
    public MainForm()
    {
      InitializeComponent();
            this.BuildLayout();

            _quantizationService = new QuantizationService(pictureBox1, pictureBox2);

      // The idle handler runs after each batch of messages is handled. It dereferences the zoom
      // controls with !, which is sound because SetupZoomControls creates them further down in
      // this constructor, before the message loop runs.
      Application.Idle += OnApplicationIdle;

      // As a message filter the form sees every wheel message before the target control does; see
      // PreFilterMessage.
      Application.AddMessageFilter(this);
      pictureBox1.MouseWheel += WorkArea_MouseWheel;
      pictureBox2.MouseWheel += WorkArea_MouseWheel;
      graphViewPanel.MouseWheel += WorkArea_MouseWheel;
      imageViewPanel.MouseWheel += WorkArea_MouseWheel;

      // Buffered painting for both views and both picture boxes, so zooming and rubber-band
      // drawing do not flicker.
      EnableDoubleBuffering(graphViewPanel);
      EnableDoubleBuffering(imageViewPanel);
      EnableDoubleBuffering(pictureBox1);
      EnableDoubleBuffering(pictureBox2);

      SetupZoomControls();
      updateColors();

      // Read last; it supplies oldPath, the folder the file dialogs start in.
      settings.ReadSettingsFile();
    }
    #endregion

    #region zoom controls & app status
    /// <summary>
    /// Slider range in percent. The lower end matches MinScale (0.1), but SetZoom has no upper
    /// limit, so the slider simply stops at 800 while the zoom goes further.
    /// </summary>
    private const int ZoomSliderMinPercent = 10;
    private const int ZoomSliderMaxPercent = 800;
    /// <summary>
    /// Nullable because SetupZoomControls creates these, not the designer; UpdateZoomDisplay checks
    /// zoomLabel before SetupZoomControls has run.
    /// </summary>
    private ToolStripButton? zoomOutStatusButton;
    private ToolStripButton? zoomInStatusButton;
    private TrackBar? zoomTrackBar;
    private ToolStripStatusLabel? zoomLabel;
    /// <summary>
    /// True while UpdateZoomDisplay moves the slider. This keeps the slider's ValueChanged from
    /// calling SetZoom with the clamped value: at scale 9.0 the slider shows 800, and without the
    /// guard the zoom would jump to 8.0.
    /// </summary>
    private bool updatingZoomDisplay;

    private void SetupZoomControls()
    {
      // Spring makes the pixel-status label take all spare width, which pushes the zoom controls
      // added below to the right end of the strip.
      colorPanel.Spring = true;

      zoomOutStatusButton = new ToolStripButton("−") { ToolTipText = "Verkleinern" };
      zoomOutStatusButton.Click += (s, e) => SetZoom(scale - ZoomStep);

      zoomTrackBar = new TrackBar
      {
        Minimum = ZoomSliderMinPercent,
        Maximum = ZoomSliderMaxPercent,
        TickStyle = TickStyle.None,
        SmallChange = ZoomSliderMinPercent,
        LargeChange = ToolStripHeight,
        AutoSize = false,
        Width = HistoryWidth,
        Height = PaletteCellHeight,
        Value = 100
      };
      zoomTrackBar.ValueChanged += (s, e) =>
      {
        if (!updatingZoomDisplay)
        {
          // The slider works in percent, so 150 gives SetZoom(1.5), anchored at the centre of the
          // graph view because no anchor is passed.
          SetZoom(zoomTrackBar.Value / 100.0);
        }
      };
      ToolStripControlHost zoomTrackBarHost = new ToolStripControlHost(zoomTrackBar)
      {
        AutoSize = false,
        Width = HistoryWidth
      };

      zoomInStatusButton = new ToolStripButton("+") { ToolTipText = "Vergrößern" };
      zoomInStatusButton.Click += (s, e) => SetZoom(scale + ZoomStep);

      zoomLabel = new ToolStripStatusLabel
      {
        AutoSize = false,
        Width = 60,
        TextAlign = System.Drawing.ContentAlignment.MiddleRight,
        ToolTipText = "Zoom – klicken für 100 %"
      };
      // Clicking the percentage resets the zoom to 100 %.
      zoomLabel.Click += (s, e) => SetZoom(1.0);

      statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
      {
        zoomOutStatusButton, zoomTrackBarHost, zoomInStatusButton, zoomLabel
      });

      UpdateZoomDisplay();
    }

    private void UpdateZoomDisplay()
    {
      if (zoomLabel is null)
      {
        return;
      }
      // For example, scale 0.3 gives "30 %". scale 12 shows "1200 %" in the label while the slider
      // is clamped to 800.
      int percent = (int)Math.Round(scale * 100);
      zoomLabel.Text = percent + " %";
      updatingZoomDisplay = true;
      try
      {
        zoomTrackBar!.Value = Math.Min(Math.Max(percent, ZoomSliderMinPercent), ZoomSliderMaxPercent);
      }
      finally
      {
        updatingZoomDisplay = false;
      }
    }

    /// <summary>
    /// Recomputes every enabled state and info text from the current image, graph, palette and
    /// template. Because it runs after every batch of messages, handlers never update buttons
    /// themselves. The graph tools ask the graph's own Can… properties, so a button is enabled only
    /// when the current selection allows that operation.
    /// </summary>
    private void OnApplicationIdle(object? sender, EventArgs e)
    {
      bool hasImage = pictureBox1.Image != null;
      bool hasGraph = graph != null;
      int colorCount = _quantizationService.GetColors().Count;

      zoomOutStatusButton!.Enabled = hasImage;
      zoomInStatusButton!.Enabled = hasImage;
      zoomTrackBar!.Enabled = hasImage;

      // Finding paths needs at least two palette colours.
      findPathsButton.Enabled = colorCount > 1;
      triangulateButton.Enabled = hasGraph && hasImage;

      selectPathButton.Enabled = hasGraph && graph!.Selection.CanSelectAllPointsBetweenTwoPoints;
      addPointButton.Enabled = hasGraph && graph!.Editor.CanAddPointBetweenTwoSelectedPoints;
      deletePointsButton.Enabled = hasGraph && graph!.Editor.CanDeleteSelectedPoints;
      mergePointsButton.Enabled = hasGraph && graph!.Editor.CanMergeSelectedPoints;
      makePeakButton.Enabled = hasGraph && graph!.Editor.CanMakePike;
      pointsOnLineButton.Enabled = hasGraph && graph!.Shapes.CanPutPointsOnLine;
      pointsOnCircleButton.Enabled = hasGraph && graph!.Shapes.CanPutPointsOnCircle;
      fitBezierButton.Enabled = hasGraph && graph!.Shapes.CanFit;
      // Enabled is written only when it differs, as for the arc button below; ToolGroupPanel
      // repaints itself when its enabled state changes.
      if (arcGroup.Enabled != hasGraph)
      {
        arcGroup.Enabled = hasGraph;
      }
      bool canCreateCircle = hasGraph && graph!.Shapes.CanCreateCircle;
      if (circularArcButton.Enabled != canCreateCircle)
      {
        circularArcButton.Enabled = canCreateCircle;
      }
      graphUndoButton.Enabled = hasGraph && graph!.UndoCount > 0;

      // The template view is named only when a template is set and is not seen from the front.
      string templateView = template.IsSet && !template.View.IsFront ? " · template view: " + template.View.Describe() : "";
      SetTextIfChanged(graphInfoLabel, (hasGraph ? $"{graph!.Points.Count} points" : "no graph yet") + templateView);
      UpdateTemplateItems(hasImage);

      imageUndoButton.Enabled = _quantizationService.History.Count > 0;
      SetTextIfChanged(imageInfoLabel, hasImage
        ? $"{colorCount} of {QuantizationService.MaxColors} colors · right-click source to add"
        : "open an image first");

      loadGraphButton.Enabled = hasImage;
      saveGraphButton.Enabled = hasGraph;
      loadPathsToolStripMenuItem.Enabled = hasImage;
      saveEdgesToolStripMenuItem.Enabled = hasGraph;
      saveToolStripMenuItem.Enabled = pictureBox2.Image != null;
      openTemplateToolStripMenuItem1.Enabled = hasImage;
      clearTemplateToolStripMenuItem.Enabled = template.Points.Count > 0;

      // Called on every idle tick; UpdateHistoryList returns early when the rows are unchanged.
      RefreshHistories();

      // Mono keeps the keyboard focus on a control that was disabled above, and a disabled control
      // swallows every key, shortcuts included, so the graph view takes the focus instead.
      if (ActiveControl is { Enabled: false })
      {
        graphViewPanel.Focus();
      }
    }

    /// <summary>
    /// Assigns only a different text, so the idle handler, which calls this on every tick, writes
    /// only real changes.
    /// </summary>
    private static void SetTextIfChanged(ToolStripItem item, string text)
    {
      if (item.Text != text)
      {
        item.Text = text;
      }
    }
    #endregion

    #region menu handlers
    /// <summary>
    /// Asks for an SVG file; after OK, remembers its folder in settings.oldPath for the next dialog
    /// and shows the file name in the title.
    /// </summary>
    private void openSVGToolStripMenuItem_Click(object sender, EventArgs e)
    {
      log.Debug("OpenSVG");
      openFileDialog1.Filter = "SVG(*.svg)|*.svg|All(*.*)|*.*";
      openFileDialog1.FilterIndex = 1;
      openFileDialog1.FileName = "";

      if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath))
        openFileDialog1.InitialDirectory = settings.oldPath;

      if (openFileDialog1.ShowDialog() == DialogResult.OK)
      {
        OpenSVG(openFileDialog1.FileName);
        settings.oldPath = Path.GetDirectoryName(openFileDialog1.FileName);
        this.Text = AppTitle(Path.GetFileNameWithoutExtension(openFileDialog1.FileName));
      }

      pictureBox1.Invalidate();
    }

    private void OpenSVG(string fileName)
    {
        log.DebugFormat("OpenSVG({0})", fileName);
        
        openFile = fileName;
        try
        {
            ;
            
        }
        catch (ApplicationException ex)
        {
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

    }

    /// <summary>
    /// Lets the user pick an image. Only when the load succeeds are the folder remembered, both
    /// views scrolled back to the top left and the title set.
    /// </summary>
    private void OpenBitmap(object sender, EventArgs e)
    {
      log.Debug("OpenBitmap");
      openFileDialog1.Filter = "Alle Bilder (*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff)|*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|BMP (*.bmp)|*.bmp|PNG (*.png)|*.png|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF (*.gif)|*.gif|TIFF (*.tif;*.tiff)|*.tif;*.tiff|Alle Dateien (*.*)|*.*";
      openFileDialog1.FilterIndex = 1;
      openFileDialog1.FileName = "";

      if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath))
        openFileDialog1.InitialDirectory = settings.oldPath;

      if (openFileDialog1.ShowDialog() != DialogResult.OK) return;
      if (!OpenBitmap(openFileDialog1.FileName)) return;

      settings.oldPath = Path.GetDirectoryName(openFileDialog1.FileName);
      graphViewPanel.AutoScrollPosition = new System.Drawing.Point(0, 0);
      imageViewPanel.AutoScrollPosition = new System.Drawing.Point(0, 0);
      pictureBox1.Refresh();
      pictureBox1.Invalidate();
      Text = AppTitle(Path.GetFileNameWithoutExtension(openFileDialog1.FileName));
    }

    /// <summary>
    /// GDI+ keeps the file of a file-backed Bitmap open, so the loaded bitmap is copied and
    /// disposed at once, leaving the file free while the copy is displayed.
    /// </summary>
    private bool OpenBitmap(string fileName)
    {
      log.DebugFormat("OpenBitmap({0})", fileName);

      Image bild;
      try
      {
        using var loaded = new Bitmap(fileName);
        bild = new Bitmap(loaded);
      }
      catch (Exception ex) when (ex is ArgumentException or OutOfMemoryException
          or System.Runtime.InteropServices.ExternalException
          or IOException or UnauthorizedAccessException)
      {
        // Any of the listed load failures is logged and shown to the user, and false is returned
        // before any state is touched, so the current image, graph and palette stay as they were.
        log.Error($"Bild konnte nicht geladen werden: {fileName}", ex);
        MessageBox.Show($"Die Datei konnte nicht als Bild geöffnet werden:\n{fileName}\n\n{ex.Message}",
          "Bild öffnen", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      // A new image starts from nothing: empty palette, no graph, no quantized image. The old
      // bitmaps are disposed because the picture boxes owned them.
      _quantizationService.Clear();
      updateColors();

      graph = null;
      pictureBox2.Image?.Dispose();
      pictureBox2.Image = null;
      pictureBox1.Image?.Dispose();

      openFile = fileName;
      lockPaletteButton.Checked = false;

      // With the palette now empty, index 0 is outside it, so the swatch is disabled and no
      // palette button is marked.
      SetCurrentColor(0);
      // Zoom goes back to 1, so both picture boxes and the scrollable content take the image's
      // pixel size. The template transform is left as it is.
      scale = 1;

      pictureBox1.Width = bild.Width;
      pictureBox1.Height = bild.Height;
      pictureBox1.Image = bild;

      pictureBox2.Width = bild.Width;
      pictureBox2.Height = bild.Height;
      graphViewPanel.AutoScrollMinSize = bild.Size;
      imageViewPanel.AutoScrollMinSize = bild.Size;
      pictureBox2.Refresh();
      pictureBox2.Invalidate();
      UpdateZoomDisplay();
      return true;
    }

    /// <summary>
    /// The Templates folder beside the executable, created if it does not exist. On failure the
    /// empty string is returned, which RefreshTemplateList takes to mean that there is no folder to
    /// scan.
    /// </summary>
    private static string GetTemplateDirectory()
    {
      string folder = Path.Combine(AppContext.BaseDirectory, "Templates");
      try
      {
        Directory.CreateDirectory(folder);
        return folder;
      }
      catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
      {
        log.Warn("Template-Ordner konnte nicht angelegt werden: " + folder, ex);
        return "";
      }
    }

    /// <summary>
    /// The dialog starts in the templates folder. LoadTemplateFile adds the chosen file to the
    /// combo box under its name, wherever the file lies.
    /// </summary>
    private void OpenTemplate(object sender, EventArgs e)
    {
      log.Debug("OpenTemplate");
      openFileDialog1.Filter = "DAT(*.dat)|*.dat|All(*.*)|*.*";
      openFileDialog1.FilterIndex = 1;
      openFileDialog1.InitialDirectory = GetTemplateDirectory();
      openFileDialog1.FileName = "";

      if (openFileDialog1.ShowDialog() == DialogResult.OK)
      {
        LoadTemplateFile(openFileDialog1.FileName);
      }
    }

    /// <summary>
    /// Stores the transform and moves every template point from its original coordinates: X = ox ×
    /// scaleX + offsetX. With ox 10, scale 2 and offset 100, the point lands at X 120. The same
    /// four fields are later passed to LDrawWriter, so the preview and the saved file use one
    /// placement.
    /// </summary>
    private void ApplyTemplateTransform(float posX, float posY, float scaleX, float scaleY)
    {
      offsetX = posX;
      offsetY = posY;
      templateScaleX = scaleX;
      templateScaleY = scaleY;
      foreach (Point p in template.Points)
      {
        p.X = p.ox * templateScaleX + offsetX;
        p.Y = p.oy * templateScaleY + offsetY;
      }
      pictureBox1.Invalidate();
    }

    /// <summary>
    /// Suggests the opened image's name with a .bmp extension.
    /// </summary>
    private void SaveBitmap(object sender, EventArgs e)
    {
      log.Debug("SaveBitmap");
      saveFileDialog1.Filter = "BMP(*.bmp)|*.bmp";
      saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(openFile) + ".bmp";

      if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath))
        saveFileDialog1.InitialDirectory = settings.oldPath;

      if (saveFileDialog1.ShowDialog() == DialogResult.OK)
        SaveBitmap(saveFileDialog1.FileName);
    }

    /// <summary>
    /// Writes the quantized image as BMP; without a quantized image nothing is written.
    /// </summary>
    private void SaveBitmap(string fileName)
    {
      log.DebugFormat("SaveBitmap({0})", fileName);
      if (pictureBox2.Image != null)
        pictureBox2.Image.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
    }

    /// <summary>
    /// graph! below relies on the idle handler, which enables this menu item and the button only
    /// while a graph exists. The suggested name, &lt;image&gt;_edges.dat, is the same name
    /// LoadPaths looks for.
    /// </summary>
    private void SaveEdges(object sender, EventArgs e)
    {
      log.Debug("SaveEdges");
      saveFileDialog1.Filter = "DAT(*.dat)|*.dat";
      saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(openFile) + "_edges.dat";

      if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath))
        saveFileDialog1.InitialDirectory = settings.oldPath;

      if (saveFileDialog1.ShowDialog() == DialogResult.OK)
        GraphFile.SaveEdges(graph!, saveFileDialog1.FileName);
    }

    /// <summary>
    /// Replaces the current graph with the one read from the file. graphOrigin names the file for
    /// the bottom row of the graph history.
    /// </summary>
    private void LoadPaths(object sender, EventArgs e)
    {
      log.Debug("LoadPaths");
      openFileDialog1.Filter = "DAT(*.dat)|*.dat|All(*.*)|*.*";
      openFileDialog1.FilterIndex = 1;

      if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath))
        openFileDialog1.InitialDirectory = settings.oldPath;

      openFileDialog1.FileName = Path.GetFileNameWithoutExtension(openFile) + "_edges.dat";
      if (openFileDialog1.ShowDialog() == DialogResult.OK)
      {
        graph = GraphFile.LoadEdges(openFileDialog1.FileName);
        graphOrigin = "Load graph: " + Path.GetFileName(openFileDialog1.FileName);
        pictureBox1.Invalidate();
      }
    }

    /// <summary>
    /// Suggests the opened image's name with a .dat extension.
    /// </summary>
    private void SaveTriangles(List<Triangle> triangles)
    {
      log.Debug("SaveTriangles");
      saveFileDialog1.Filter = "DAT(*.dat)|*.dat";
      saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(openFile) + ".dat";

      if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath))
        saveFileDialog1.InitialDirectory = settings.oldPath;

      if (saveFileDialog1.ShowDialog() == DialogResult.OK)
        SaveTriangles(saveFileDialog1.FileName, triangles);
    }

    /// <summary>
    /// If no template is set at this point, the transform is forced to identity (offset 0, scale
    /// 1). Triangle coordinates are then written in image pixels, and no template is passed.
    /// </summary>
    private void SaveTriangles(string name, List<Triangle> triangles)
    {
      if (!template.IsSet)
      {
        offsetX = 0;
        offsetY = 0;
        templateScaleX = 1f;
        templateScaleY = 1f;
      }

      // The colour callback maps a triangle's palette index to the LDraw code typed on that
      // palette button.
      LDrawWriter.WriteTriangles(name, triangles,
        colorIndex => buttonColor[colorIndex].Text, offsetX, offsetY, templateScaleX, templateScaleY,
        template.IsSet ? template : null);
    }
    #endregion

    #region mouse handling
    /// <summary>
    /// The right button is left to MouseClick. With the pencil on the quantized view, a stroke is
    /// opened (closed by EndStroke in MouseUp) and the pixel under the mouse is painted at once,
    /// since MouseMove paints only after the mouse has moved. On the graph view the press fixes the
    /// corner of the selection rectangle.
    /// </summary>
    private void MouseDown(object sender, MouseEventArgs e)
    {
      PictureBox pictureBox = (PictureBox)sender;

      if (e.Button == MouseButtons.Right)
      {
        return;
      }

      if (pictureBox == pictureBox2)
      {
        if (paintTool == PaintTool.Pencil)
        {
          _quantizationService.BeginStroke();
          LeftMouseInPictureBox2(e, sender);
        }
      }
      else
      {
        RectStartPoint = e.Location;
      }

      pictureBox.Invalidate();
    }

    private void MouseUp(object sender, MouseEventArgs e)
    {
      // The stroke is ended for every tool and button, so it is closed whatever MouseDown started.
      if (sender == pictureBox2)
      {
        _quantizationService.EndStroke();
        return;
      }

      // A dragged rectangle selects graph points, with the current modifier keys and scale passed
      // along so the graph can convert screen positions.
      if (!Rect.IsEmpty)
      {
        if (graph != null)
        {
          graph.Selection.SetSelectedPointByRect(Rect, ModifierKeys, scale);
        }
        // Zeroing all four fields makes Rect.IsEmpty true again, so the paint handler stops
        // drawing the rectangle.
        Rect.X = 0;
        Rect.Y = 0;
        Rect.Width = 0;
        Rect.Height = 0;
      }
      else if (Rect.Width != 0 && Rect.Height != 0 && graph != null)
      {
        graph.Selection.SetSelectedPointByRect(Rect, ModifierKeys, scale);
      }
      pictureBox1.Invalidate();
    }

    /// <summary>
    /// Shows the pixel under the mouse in the status bar. The screen position is divided by scale
    /// and truncated, so at scale 2, X 7 is pixel 3. Positions outside the image leave the text
    /// empty.
    /// </summary>
    private void UpdatePixelStatus(PictureBox pb, System.Drawing.Point location)
    {
      string text = "";
      int x = (int)(location.X / scale);
      int y = (int)(location.Y / scale);
      if (pb == pictureBox1 && pb.Image is Bitmap source && x >= 0 && y >= 0 && x < source.Width && y < source.Height)
      {
        System.Drawing.Color c = source.GetPixel(x, y);
        text = $"Source  X {x} · Y {y} · RGB {c.R}, {c.G}, {c.B}" + (c.A < 255 ? $" · Alpha {c.A}" : "");
      }
      else if (pb == pictureBox2 && _quantizationService.GetByteMatrix() is { } byteMatrix
               && x >= 0 && y >= 0 && x < byteMatrix.Width && y < byteMatrix.Height)
      {
        // The byte matrix holds palette indices. The colour and its LDraw code are shown only when
        // the index lies inside the current palette.
        byte colorNumber = byteMatrix[x, y];
        var colors = _quantizationService.GetColors()!;
        text = $"Quantized  X {x} · Y {y}";
        if (colorNumber < colors.Count)
        {
          System.Drawing.Color c = colors[colorNumber];
          text += $" · LDraw {buttonColor[colorNumber].Text} · RGB {c.R}, {c.G}, {c.B}" + (c.A < 255 ? $" · Alpha {c.A}" : "");
        }
      }
      if (colorPanel.Text != text)
      {
        colorPanel.Text = text;
      }
    }

    private void PictureBox_MouseLeave(object? sender, EventArgs e)
    {
      colorPanel.Text = "";
    }

    /// <summary>
    /// The status bar is updated first, so it follows the mouse even during a right-button drag.
    /// </summary>
    private void MouseMove(object sender, MouseEventArgs e)
    {
      PictureBox pb = (PictureBox)sender;
      UpdatePixelStatus(pb, e.Location);

      if (e.Button == MouseButtons.Right)
      {
        return;
      }

      if (pb == pictureBox2)
      {
        // A pencil drag paints every pixel the mouse passes over; the other tools act only on
        // click.
        if (e.Button == MouseButtons.Left && paintTool == PaintTool.Pencil)
        {
          LeftMouseInPictureBox2(e, sender);
          return;
        }
      }
      else if (pb.Image != null)
      {
        if (e.Location.X >= 0)
        {
          Image bild = pb.Image;
          // Positions beyond the zoomed image are ignored, so the rectangle never grows past it.
          if ((e.Location.Y >= (bild.Height * scale)) || (e.Location.X >= bild.Width * scale))
            return;

          if (e.Button == MouseButtons.Left)
          {
            // The rectangle is normalised from the start corner and the current point, so dragging
            // up or left still gives a positive size: start (50, 40) to (20, 60) gives location
            // (20, 40) and size 30 × 20.
            var p = e.Location;
            Rect.Location = new System.Drawing.Point(Math.Min(RectStartPoint.X, p.X), Math.Min(RectStartPoint.Y, p.Y));
            Rect.Size = new Size(Math.Abs(RectStartPoint.X - p.X), Math.Abs(RectStartPoint.Y - p.Y));
            pictureBox1.Invalidate();
          }
        }
      }
    }

    /// <summary>
    /// A right click adds the source colour (pictureBox1) or removes the quantized colour
    /// (pictureBox2), and the quantized view is repainted either way. A left click selects a graph
    /// point or applies the current paint tool; for the pencil this repeats the pixel MouseDown
    /// already painted, while fill and re-quantize happen only here.
    /// </summary>
    private void MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        if (sender == pictureBox1)
          RightMouseInPictureBox1(e, sender)
            ;
        else if (sender == pictureBox2)
          RightMouseInPictureBox2(e, sender);

        pictureBox2.Invalidate();
        return;
      }

      if (e.Button == MouseButtons.Left)
      {
        if (sender == pictureBox1)
        {
          LeftMouseInPictureBox1(e, sender)
            ;
        }
        else if (sender == pictureBox2)
          LeftMouseInPictureBox2(e, sender);
      }
    }

    private void LeftMouseInPictureBox1(MouseEventArgs e, object sender)
    {
      if (graph != null)
      {
        // Screen coordinates and scale are passed unconverted, together with the current modifier
        // keys.
        graph.Selection.SetSelectedPointByKoor(e.X, e.Y, ModifierKeys, scale);
      }
      pictureBox1.Invalidate();
    }

    private void LeftMouseInPictureBox2(MouseEventArgs e, object sender)
    {
      // Truncated like the status bar, so the pixel under the mouse is taken; at scale 4, X 6
      // gives 1.
      int x = (int)(e.X / scale);
      int y = (int)(e.Y / scale);

      // Fill recolours the area at the pixel with the current colour. Re-quantize passes only the
      // position, and the service chooses the colour itself.
      if (paintTool == PaintTool.Fill)
      {
        _quantizationService.RecolorArea(x, y, drawColorIndex);
      }
      else if (paintTool == PaintTool.Pencil)
      {
        _quantizationService.RecolorPixel(x, y, drawColorIndex);
      }
      else if (paintTool == PaintTool.Requantize)
      {
        _quantizationService.ReQuantArea(x, y);
      }
    }

    /// <summary>
    /// Removes from the palette the colour of the quantized pixel under the mouse. Nothing happens
    /// while the palette is locked or before an image is open.
    /// </summary>
    private void RightMouseInPictureBox2(MouseEventArgs e, object sender)
    {
      if (lockPaletteButton.Checked)
        return;

      if (pictureBox1.Image != null)
      {
                if (e.Location.X >= 0)
                {
                    _quantizationService.RemoveColorFromQuantisation((int)(e.Location.X / scale), (int)(e.Location.Y / scale));
                    updateColors();
                }
      }
    }

    /// <summary>
    /// Adds the colour of the source pixel under the mouse to the palette. When the service refuses
    /// because the palette already has MaxColors entries, the user is told to remove one first.
    /// </summary>
    private void RightMouseInPictureBox1(MouseEventArgs e, object sender)
    {
      if (pictureBox1.Image == null || e.Location.X < 0)
        return;

      if (lockPaletteButton.Checked)
        return;

      Color color = ((Bitmap)(pictureBox1.Image)).GetPixel((int)(e.Location.X / scale), (int)(e.Location.Y / scale));
      if (!_quantizationService.AddColorToQuantisation(color))
      {
                MessageBox.Show($"Es sind maximal {QuantizationService.MaxColors} Farben möglich.\nBitte zuerst eine Farbe entfernen (Rechtsklick auf die Farbe).",
                  "Palette voll", MessageBoxButtons.OK, MessageBoxIcon.Information);
        return;
      }
      updateColors();
    }
    #endregion

    #region palette
    /// <summary>
    /// Brings all MaxColors buttons in line with the service's palette: used slots show their
    /// colour, and unused ones turn white and disabled. drawColorIndex is then kept inside the
    /// palette: shrinking from five colours to three with index 4 selected resets it to 0.
    /// </summary>
    private void updateColors()
    {
      var colors = _quantizationService.GetColors();
      for (int i = 0; i < QuantizationService.MaxColors; i++)
      {
        if (i < colors.Count)
        {
          buttonColor[i].SwatchColor = colors[i];
          buttonColor[i].Enabled = true;
        }
        else
        {
          buttonColor[i].SwatchColor = Color.White;
          buttonColor[i].Enabled = false;
        }
      }

      if (drawColorIndex >= colors.Count)
      {
        drawColorIndex = 0;
      }
      SetCurrentColor(drawColorIndex);
    }

    /// <summary>
    /// The swatch shows the colour and LDraw code at index. An index outside the palette disables
    /// the swatch, clears its text and leaves every palette button unmarked.
    /// </summary>
    private void SetCurrentColor(byte index)
    {
      drawColorIndex = index;
      var colors = _quantizationService.GetColors();
      bool available = index < colors.Count;
      currentColorSwatch.Enabled = available;
      currentColorSwatch.SwatchColor = available ? colors[index] : Color.White;
      currentColorSwatch.Text = available ? buttonColor[index].Text : "";
      for (int i = 0; i < buttonColor.Count; i++)
      {
        buttonColor[i].Selected = available && i == index;
      }
    }

    /// <summary>
    /// KeyPreview routes keys here before the focused control. While the segments field has focus,
    /// nothing is handled, so typing into it triggers no tool. Ctrl combinations come first, then
    /// F5, then the single-letter tools.
    /// </summary>
    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
      if (segmentsUpDown.ContainsFocus)
      {
        return;
      }

      if (e.Control)
      {
        if (e.KeyCode == Keys.U)
        {
          UndoImage();
          e.Handled = true;
          return;
        }
        if (e.KeyCode == Keys.Z)
        {
          UndoGraph();
          e.Handled = true;
          return;
        }
        // Ctrl+S follows the triangulate button's enabled state, which the idle handler sets only
        // when a graph and an image exist.
        if (e.KeyCode == Keys.S && triangulateButton.Enabled)
        {
          toolStripButtonCreateTriangles_Click(this, EventArgs.Empty);
          e.Handled = true;
        }
        return;
      }

      if (e.KeyCode == Keys.F5)
      {
        if (findPathsButton.Enabled)
        {
          toolStripButtonFindPaths_Click(this, EventArgs.Empty);
        }
        return;
      }

      // The letter keys act only on a graph and only without Alt or Shift. Each calls the graph
      // operation directly and repaints the graph view.
      if (graph == null || e.Alt || e.Shift)
      {
        return;
      }

      if (e.KeyCode == Keys.O)
      {
        graph.Shapes.PutPointsOnCircle();
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.A)
      {
        graph.Editor.AddPointBetweenTwoSelectedPoints();
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.B)
      {
        graph.Shapes.Fit();
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.D)
      {
        graph.Editor.DeleteSelectedPoints();
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.M)
      {
        graph.Editor.MergeSelectedPoints();
        pictureBox1.Invalidate();
        return;
      }

      // P and C go through the button handlers; C thereby reads the Auto and segment settings of
      // the arc group.
      if (e.KeyCode == Keys.P)
      {
        toolStripButtonMakePike_Click(this, new EventArgs());
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.C)
      {
        toolStripButtonCreateCircle_Click(this, new EventArgs());
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.S)
      {
        graph.Selection.SelectAllPointsBetweenTwoPoints();
        pictureBox1.Invalidate();
        return;
      }

      if (e.KeyCode == Keys.L)
      {
        graph.Shapes.PutPointsOnLine();
        pictureBox1.Invalidate();
        return;
      }
    }

    /// <summary>
    /// Wired to MouseDown; the palette index is the button's position in buttonColor. A left press
    /// makes it the current colour. Any other button removes the colour unless the palette is
    /// locked, and the current colour then falls back to index 0.
    /// </summary>
    private void buttonColor0_MouseClick(object sender, MouseEventArgs e)
    {
      var btn = (PaletteButton)sender;
      byte color = (byte)buttonColor.IndexOf(btn);

      if (e.Button == MouseButtons.Left)
      {
        SetCurrentColor(color);
        return;
      }

      if (!lockPaletteButton.Checked)
      {
        _quantizationService.RemoveColorFromQuantisation(color);
        drawColorIndex = 0;
        updateColors();
      }
    }

    /// <summary>
    /// Typing digits on a focused palette button appends them to its LDraw code, and Backspace
    /// drops the last character. Backspace on an empty code puts the button's palette index back as
    /// text.
    /// </summary>
    private void buttonColor1_KeyDown(object sender, KeyEventArgs e)
    {
      var btn = (PaletteButton)sender;
      if (!btn.Focused)
      {
        return;
      }

      byte color1 = (byte)buttonColor.IndexOf(btn);

      if (e.KeyCode == Keys.D0 || e.KeyCode == Keys.NumPad0) { btn.Text += 0; }
      else if (e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1) { btn.Text += 1; }
      else if (e.KeyCode == Keys.D2 || e.KeyCode == Keys.NumPad2) { btn.Text += 2; }
      else if (e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3) { btn.Text += 3; }
      else if (e.KeyCode == Keys.D4 || e.KeyCode == Keys.NumPad4) { btn.Text += 4; }
      else if (e.KeyCode == Keys.D5 || e.KeyCode == Keys.NumPad5) { btn.Text += 5; }
      else if (e.KeyCode == Keys.D6 || e.KeyCode == Keys.NumPad6) { btn.Text += 6; }
      else if (e.KeyCode == Keys.D7 || e.KeyCode == Keys.NumPad7) { btn.Text += 7; }
      else if (e.KeyCode == Keys.D8 || e.KeyCode == Keys.NumPad8) { btn.Text += 8; }
      else if (e.KeyCode == Keys.D9 || e.KeyCode == Keys.NumPad9) { btn.Text += 9; }
      else if (e.KeyCode == Keys.Back)
      {
        if (btn.Text.Length == 0)
          btn.Text = color1.ToString();
        else
          btn.Text = btn.Text[..^1];
      }

      // The swatch mirrors the code while the edited button holds the current colour.
      if (color1 == drawColorIndex)
      {
        currentColorSwatch.Text = btn.Text;
      }
    }
    #endregion

    #region processing
    /// <summary>
    /// The graph built from the quantized byte matrix replaces any existing graph. The history's
    /// origin row records how many colours it came from.
    /// </summary>
    private void toolStripButtonFindPaths_Click(object sender, EventArgs e)
    {
      log.DebugFormat("Find paths");
      PathFinder.SimplePathFinder pa = new PathFinder.SimplePathFinder();
      this.graph = pa.CreateGraph(_quantizationService.GetByteMatrix());
      graphOrigin = $"Find paths ({_quantizationService.GetColors().Count} colors)";
      pictureBox1.Invalidate();
    }

    /// <summary>
    /// Needs both a graph and an image. Without a template, a default one sized to the image is
    /// created first, so the triangulator always gets a template.
    /// </summary>
    private void toolStripButtonCreateTriangles_Click(object sender, EventArgs e)
    {
      log.DebugFormat("Create triangles");
      if (graph == null || pictureBox1.Image == null)
      {
        return;
      }
      if (!template.IsSet)
      {
        template.CreateDefaultTemplate(pictureBox1.Image.Width, pictureBox1.Image.Height);
      }
      createTriangles();
    }
    #endregion

    #region scroll and zoom
    /// <summary>
    /// Marking the event handled keeps the panel from scrolling as well as zooming. A picture box's
    /// position is shifted by the box's location into panel client coordinates, which SetZoom
    /// expects. Each wheel event steps by ZoomStep, whatever the size of its delta.
    /// </summary>
    private void WorkArea_MouseWheel(object sender, MouseEventArgs e)
    {
      if (e is HandledMouseEventArgs handled)
      {
        handled.Handled = true;
      }
      System.Drawing.Point anchor = sender is PictureBox pb ? new System.Drawing.Point(pb.Left + e.X, pb.Top + e.Y) : e.Location;
      SetZoom(e.Delta > 0 ? scale + ZoomStep : scale - ZoomStep, anchor);
    }

    /// <summary>
    /// Hands the mouse wheel to the view under the mouse, as Windows does. Mono sends it to the
    /// control with the keyboard focus instead, with the coordinates of the window under the mouse,
    /// and a focused panel scrolls before its handlers run.
    /// </summary>
    public bool PreFilterMessage(ref Message m)
    {
      const int WM_MOUSEWHEEL = 0x020A;
      // Only wheel messages matter, and only while this form holds the focus.
      if (m.Msg != WM_MOUSEWHEEL || !ContainsFocus)
      {
        return false;
      }
      // The view under the cursor wins. Inside it, the picture box is the target when the cursor
      // is over the box, otherwise the panel itself.
      foreach (var (view, picture) in new[] { (graphViewPanel, pictureBox1), (imageViewPanel, pictureBox2) })
      {
        if (!view.ClientRectangle.Contains(view.PointToClient(Cursor.Position)))
        {
          continue;
        }
        Control target = picture.ClientRectangle.Contains(picture.PointToClient(Cursor.Position)) ? picture : view;
        System.Drawing.Point p = target.PointToClient(Cursor.Position);
        // The wheel delta is the signed high word of WParam; the event is built in the target's
        // client coordinates.
        WorkArea_MouseWheel(target, new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, (short)(m.WParam.ToInt64() >> 16)));
        // Returning true drops the message, so the focused control never scrolls on its own.
        return true;
      }
      return false;
    }

    /// <summary>
    /// Stops one scroll handler's update of the other panel from re-entering the first.
    /// </summary>
    private bool isSyncingScroll;

    private void Panel1_Scroll(object sender, ScrollEventArgs e)
    {
      if (isSyncingScroll)
      {
        return;
      }
      try
      {
        isSyncingScroll = true;
        // AutoScrollPosition reads back negative but is set with positive values; scrolled 120
        // pixels right, it reads X -120 and the other panel is set to 120.
        int x = -graphViewPanel.AutoScrollPosition.X;
        int y = -graphViewPanel.AutoScrollPosition.Y;
        imageViewPanel.AutoScrollPosition = new System.Drawing.Point(x, y);
      }
      finally
      {
        isSyncingScroll = false;
      }
    }

    private void Panel2_Scroll(object sender, ScrollEventArgs e)
    {
      if (isSyncingScroll)
      {
        return;
      }
      try
      {
        isSyncingScroll = true;
        int x = -imageViewPanel.AutoScrollPosition.X;
        int y = -imageViewPanel.AutoScrollPosition.Y;
        graphViewPanel.AutoScrollPosition = new System.Drawing.Point(x, y);
      }
      finally
      {
        isSyncingScroll = false;
      }
    }

    private const double ZoomStep = 0.1;
    private const double MinScale = 0.1;

        /// <summary>
        /// Zooms both views to newScale and keeps the image pixel under the anchor in place. It
        /// does nothing without an image. The scale is rounded to two decimals with MinScale as the
        /// lower bound and has no upper bound.
        /// </summary>
        private void SetZoom(double newScale, System.Drawing.Point? anchor = null)
        {
            if (pictureBox1.Image == null)
                return;
            newScale = Math.Max(MinScale, Math.Round(newScale, 2));
            // For example, at scale 0.1 the zoom-out gives 0.0, which is clamped to 0.1; the scale
            // is then unchanged and only the display is refreshed.
            if (newScale == scale)
            {
                UpdateZoomDisplay();
                return;
            }

            // The point of the image (in image pixels) under the anchor stays put.
            Panel view = graphViewPanel;
            System.Drawing.Point zoomAnchor = anchor ?? new System.Drawing.Point(view.ClientSize.Width / 2, view.ClientSize.Height / 2);
            // Drawing of the whole work area is stopped while sizes and scroll positions change,
            // so no frame shows the new size with the old scroll.
            SuspendRedraw(workAreaTable);
            try
            {
                // imageX is the image pixel under the anchor and contentLeft the picture box's
                // position in the scrolled content. The new scroll is contentLeft + imageX ×
                // newScale − anchorX. With Left 4, no scroll, anchor X 200 and a zoom from 1 to 2:
                // imageX = 196, scroll = 4 + 392 − 200 = 196, and pixel 196 again lies at 4 + 392
                // − 196 = 200.
                double imageX = (zoomAnchor.X - pictureBox1.Left) / scale;
                double imageY = (zoomAnchor.Y - pictureBox1.Top) / scale;
                int contentLeft = pictureBox1.Left - view.AutoScrollPosition.X;
                int contentTop = pictureBox1.Top - view.AutoScrollPosition.Y;

                scale = newScale;
                Size newSize = new Size((int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));
                pictureBox1.Size = newSize;
                pictureBox2.Size = newSize;
                graphViewPanel.AutoScrollMinSize = newSize;
                imageViewPanel.AutoScrollMinSize = newSize;

                var newScroll = new System.Drawing.Point(
                  (int)Math.Round(contentLeft + imageX * scale - zoomAnchor.X),
                  (int)Math.Round(contentTop + imageY * scale - zoomAnchor.Y));
                graphViewPanel.AutoScrollPosition = newScroll;
                imageViewPanel.AutoScrollPosition = newScroll;
            }
            catch (Exception ex)
            {
                // A failure while resizing is only logged; finally still resumes drawing, and the
                // display shows the scale that was stored.
                log.Warn("Zoom fehlgeschlagen (scale=" + scale + ")", ex);
            }
            finally
            {
                ResumeRedraw(workAreaTable);
            }
            UpdateZoomDisplay();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

    private const int WM_SETREDRAW = 0x000B;
    private const uint RDW_INVALIDATE = 0x0001;
    private const uint RDW_ERASE = 0x0004;
    private const uint RDW_FRAME = 0x0400;
    private const uint RDW_ALLCHILDREN = 0x0080;
    private const uint RDW_UPDATENOW = 0x0100;

    /// <summary>
    /// WM_SETREDRAW with 0 stops a window from drawing. The handle check matters because reading
    /// Handle would otherwise create the handle.
    /// </summary>
    private static void SuspendRedraw(Control control)
    {
      if (control.IsHandleCreated)
      {
        SendMessage(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
      }
    }

    /// <summary>
    /// Turning WM_SETREDRAW back on does not repaint by itself, so RedrawWindow invalidates the
    /// control and all its children, frame included, and paints them at once.
    /// </summary>
    private static void ResumeRedraw(Control control)
    {
      if (!control.IsHandleCreated)
      {
        return;
      }
      SendMessage(control.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
      RedrawWindow(control.Handle, IntPtr.Zero, IntPtr.Zero,
        RDW_INVALIDATE | RDW_ERASE | RDW_FRAME | RDW_ALLCHILDREN | RDW_UPDATENOW);
    }

    /// <summary>
    /// DoubleBuffered is a protected property, so it is set through reflection. If the property is
    /// not found, the call does nothing.
    /// </summary>
    private static void EnableDoubleBuffering(Control control)
    {
      typeof(Control).GetProperty("DoubleBuffered",
        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
        ?.SetValue(control, true);
    }
    #endregion

    #region graph tools
    /// <summary>
    /// These handlers use graph! because the idle handler enables their buttons only when a graph
    /// exists and allows the operation.
    /// </summary>
    private void toolStripButtonMergePoints_Click(object sender, EventArgs e)
    {
      graph!.Editor.MergeSelectedPoints();
      pictureBox1.Invalidate();
    }

    private void toolStripButtonCreateCircle_Click(object sender, EventArgs e)
    {
      if (graph == null)
      {
        return;
      }
      // -1 is passed when Auto is checked; otherwise the field's value, between 3 and 999.
      int segments = autoSegmentsCheckBox.Checked ? -1 : (int)segmentsUpDown.Value;
      graph.Shapes.CreateCircle(segments);
      pictureBox1.Invalidate();
    }

    private void toolStripButtonFit_Click(object sender, EventArgs e)
    {
      graph!.Shapes.Fit();
      pictureBox1.Invalidate();
    }

    private void toolStripButtonPutPointsOnLine_Click(object sender, EventArgs e)
    {
      graph!.Shapes.PutPointsOnLine();
      pictureBox1.Invalidate();
    }

    private void toolStripButtonMakePike_Click(object sender, EventArgs e)
    {
      graph!.Editor.MakePike();
      pictureBox1.Invalidate();
    }

    private void toolStripButtonPutPointsOnCircle_Click(object sender, EventArgs e)
    {
      graph!.Shapes.PutPointsOnCircle();
      pictureBox1.Invalidate();
    }

    private void AddPointButton_Click(object sender, EventArgs e)
    {
      graph!.Editor.AddPointBetweenTwoSelectedPoints();
      pictureBox1.Invalidate();
    }

    private void DeletePointButton_Click(object sender, EventArgs e)
    {
      graph!.Editor.DeleteSelectedPoints();
      pictureBox1.Invalidate();
    }

    private void SelectPointsButton_Click(object sender, EventArgs e)
    {
      graph!.Selection.SelectAllPointsBetweenTwoPoints();
      pictureBox1.Invalidate();
    }
    #endregion

    #region triangulation
    /// <summary>
    /// The caller has already checked that a graph and an image exist. Triangulation runs over the
    /// image's pixel size, and the resulting triangles go to the save dialog.
    /// </summary>
    private void createTriangles()
    {
      ITriangulator triangulator = new SimpleTriangulator { Template = template, Graph = graph };
      var triangles = triangulator.Triangulate(pictureBox1.Image!.Width, pictureBox1.Image.Height);
      pictureBox1.Invalidate();
      SaveTriangles(triangles);
    }
    #endregion

    #region paint
    private void pictureBox1_Paint(object sender, PaintEventArgs e)
    {
      Graphics gr = e.Graphics;
      gr.Clear(pictureBox1.BackColor);
      // Nearest-neighbour drawing keeps each image pixel a sharp square when zoomed in. The
      // drawing order matters: the image first, then the selection rectangle, then the graph and
      // template on top.
      gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
      if (pictureBox1.Image != null)
        gr.DrawImage(pictureBox1.Image, 0, 0, (int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));

      if ((pictureBox1.Image != null) && !Rect.IsEmpty)
      {
        e.Graphics.FillRectangle(selectionBrush, Rect);
      }

      paint(gr);
    }

    /// <summary>
    /// Half-transparent (alpha 128), so the image and graph stay visible under the rubber band.
    /// </summary>
    private readonly Brush selectionBrush = new SolidBrush(Color.FromArgb(128, 72, 145, 220));

    /// <summary>
    /// Draws the quantized image at the shared scale; without a quantized image the box is not
    /// cleared.
    /// </summary>
    private void pictureBox2_Paint(object sender, PaintEventArgs e)
    {
      if (pictureBox2.Image == null)
        return;
      Graphics gr = e.Graphics;
      gr.Clear(pictureBox2.BackColor);
      gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
      gr.DrawImage(pictureBox2.Image, 0, 0, (int)(pictureBox2.Image.Width * scale), (int)(pictureBox2.Image.Height * scale));
    }

    /// <summary>
    /// The graph is drawn before the template. Both are given scale, because their coordinates are
    /// in image pixels.
    /// </summary>
    private void paint(Graphics gr)
    {
      if (graph != null)
      {
        GraphRenderer.Paint(gr, graph, scale);
      }
      if (template.IsSet)
      {
        template.Paint(gr, scale);
      }
    }
    #endregion

    #region keyboard
    /// <summary>
    /// With a graph, the arrow keys move the selected points by one screen pixel, converted to
    /// image units: at scale 4 a step is 0.25 image pixel. Returning true stops the arrows from
    /// moving focus or scrolling the views; without a graph the keys pass through.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (graph != null)
      {
        if (keyData == Keys.Left)
        {
          graph.Selection.MoveSelectionHorizontal(-1 / scale);
          pictureBox1.Invalidate();
          return true;
        }
        if (keyData == Keys.Right)
        {
          graph.Selection.MoveSelectionHorizontal(1 / scale);
          pictureBox1.Invalidate();
          return true;
        }
        if (keyData == Keys.Down)
        {
          graph.Selection.MoveSelectionVertical(1 / scale);
          pictureBox1.Invalidate();
          return true;
        }
        if (keyData == Keys.Up)
        {
          graph.Selection.MoveSelectionVertical(-1 / scale);
          pictureBox1.Invalidate();
          return true;
        }
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }
    #endregion

    #region form events
    private void MainForm_Load(object sender, EventArgs e)
    {
      this.Text = AppTitle(null);
      log.Info(this.Text + " started");
    }

    /// <summary>
    /// Builds the title from the assembly's major, minor and build numbers, using zeros when the
    /// assembly has none. The file name, when given, is appended after " – ".
    /// </summary>
    private static string AppTitle(string? fileName)
    {
      Version v = Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0, 0);
      string title = $"Img4Dat {v.Major}.{v.Minor}.{v.Build}";
      return string.IsNullOrEmpty(fileName) ? title : title + " – " + fileName;
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Writes the settings on close so that oldPath and the other settings are read back at the
      // next start.
      settings.WriteSettingsFile();
    }
    #endregion

    /// <summary>
    /// Removes the template, resets its scale to 1 and, with an image, moves its origin to the
    /// image centre. The combo box then shows "(None)", and the number fields show the reset
    /// transform.
    /// </summary>
    private void clearTemplateToolStripMenuItem_Click(object sender, EventArgs e)
    {
      template.Clear();
      currentTemplateName = null;
      if (pictureBox1.Image != null)
      {   // back to centred, unscaled
        ApplyTemplateTransform(pictureBox1.Image.Width / 2f, pictureBox1.Image.Height / 2f, 1f, 1f);
      }
      else
      {
        ApplyTemplateTransform(offsetX, offsetY, 1f, 1f);
      }
      RefreshTemplateList();
      ShowTemplateFields();
    }
  }
}
