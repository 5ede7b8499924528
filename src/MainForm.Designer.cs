namespace Img4Dat
{
  partial class MainForm
  {
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    ///  Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new(typeof(MainForm));
      menuStrip1 = new MenuStrip();
      fileToolStripMenuItem = new ToolStripMenuItem();
      openToolStripMenuItem = new ToolStripMenuItem();
      saveToolStripMenuItem = new ToolStripMenuItem();
      fileSeparator1 = new ToolStripSeparator();
      loadPathsToolStripMenuItem = new ToolStripMenuItem();
      saveEdgesToolStripMenuItem = new ToolStripMenuItem();
      fileSeparator2 = new ToolStripSeparator();
      openSVGToolStripMenuItem = new ToolStripMenuItem();
      templateToolStripMenuItem = new ToolStripMenuItem();
      openTemplateToolStripMenuItem1 = new ToolStripMenuItem();
      clearTemplateToolStripMenuItem = new ToolStripMenuItem();
            openFileDialog1 = new OpenFileDialog();
      saveFileDialog1 = new SaveFileDialog();
      statusStrip1 = new StatusStrip();
      colorPanel = new ToolStripStatusLabel();
      pictureBox1 = new PictureBox();
      pictureBox2 = new PictureBox();
      menuStrip1.SuspendLayout();
      statusStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
      ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
      SuspendLayout();
      //
      // menuStrip1
      //
      menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, templateToolStripMenuItem });
      menuStrip1.Location = new System.Drawing.Point(0, 0);
      menuStrip1.Name = "menuStrip1";
      menuStrip1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
      menuStrip1.Size = new System.Drawing.Size(1280, 24);
      menuStrip1.TabIndex = 0;
      menuStrip1.Text = "menuStrip1";
      //
      // fileToolStripMenuItem
      //
      fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { openToolStripMenuItem, saveToolStripMenuItem, fileSeparator1, loadPathsToolStripMenuItem, saveEdgesToolStripMenuItem, fileSeparator2, openSVGToolStripMenuItem });
      fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      fileToolStripMenuItem.Text = "&File";
      //
      // openToolStripMenuItem
      //
      openToolStripMenuItem.Name = "openToolStripMenuItem";
      openToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
      openToolStripMenuItem.Text = "&Open Image...";
      openToolStripMenuItem.Click += OpenBitmap;
      //
      // saveToolStripMenuItem
      //
      saveToolStripMenuItem.Name = "saveToolStripMenuItem";
      saveToolStripMenuItem.Text = "Save &Quantized Image...";
      saveToolStripMenuItem.Click += SaveBitmap;
      //
      // loadPathsToolStripMenuItem
      //
      loadPathsToolStripMenuItem.Name = "loadPathsToolStripMenuItem";
      loadPathsToolStripMenuItem.Text = "&Load Graph...";
      loadPathsToolStripMenuItem.Click += LoadPaths;
      //
      // saveEdgesToolStripMenuItem
      //
      saveEdgesToolStripMenuItem.Name = "saveEdgesToolStripMenuItem";
      saveEdgesToolStripMenuItem.Text = "Save &Graph...";
      saveEdgesToolStripMenuItem.Click += SaveEdges;
      //
      // openSVGToolStripMenuItem
      //
      openSVGToolStripMenuItem.Name = "openSVGToolStripMenuItem";
      openSVGToolStripMenuItem.Text = "Open SVG";
      openSVGToolStripMenuItem.Visible = false;
      fileSeparator2.Visible = false;
      openSVGToolStripMenuItem.Click += openSVGToolStripMenuItem_Click;
      //
      // templateToolStripMenuItem
      //
      templateToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { openTemplateToolStripMenuItem1, clearTemplateToolStripMenuItem });
      templateToolStripMenuItem.Name = "templateToolStripMenuItem";
      templateToolStripMenuItem.Text = "&Template";
      //
      // openTemplateToolStripMenuItem1
      //
      openTemplateToolStripMenuItem1.Name = "openTemplateToolStripMenuItem1";
      openTemplateToolStripMenuItem1.Text = "Load Template...";
      openTemplateToolStripMenuItem1.Click += OpenTemplate;
      //
      // clearTemplateToolStripMenuItem
      //
      clearTemplateToolStripMenuItem.Name = "clearTemplateToolStripMenuItem";
      clearTemplateToolStripMenuItem.Text = "Clear Template";
      clearTemplateToolStripMenuItem.Click += clearTemplateToolStripMenuItem_Click;
      //
      // openFileDialog1
      //
      openFileDialog1.FileName = "openFileDialog1";
      //
      // statusStrip1
      //
      statusStrip1.Items.AddRange(new ToolStripItem[] { colorPanel });
      statusStrip1.Location = new System.Drawing.Point(0, 778);
      statusStrip1.Name = "statusStrip1";
      statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
      statusStrip1.Size = new System.Drawing.Size(1280, 22);
      statusStrip1.TabIndex = 6;
      statusStrip1.Text = "statusStrip1";
      //
      // colorPanel
      //
      colorPanel.Name = "colorPanel";
      colorPanel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      //
      // pictureBox1
      //
      pictureBox1.Location = new System.Drawing.Point(4, 3);
      pictureBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      pictureBox1.Name = "pictureBox1";
      pictureBox1.Size = new System.Drawing.Size(0, 0);
      pictureBox1.TabIndex = 4;
      pictureBox1.TabStop = false;
      pictureBox1.Paint += pictureBox1_Paint;
      pictureBox1.MouseClick += MouseClick;
      pictureBox1.MouseDown += MouseDown;
      pictureBox1.MouseMove += MouseMove;
      pictureBox1.MouseUp += MouseUp;
      pictureBox1.MouseLeave += PictureBox_MouseLeave;
      //
      // pictureBox2
      //
      pictureBox2.Location = new System.Drawing.Point(4, 3);
      pictureBox2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      pictureBox2.Name = "pictureBox2";
      pictureBox2.Size = new System.Drawing.Size(0, 0);
      pictureBox2.TabIndex = 3;
      pictureBox2.TabStop = false;
      pictureBox2.Paint += pictureBox2_Paint;
      pictureBox2.MouseClick += MouseClick;
      pictureBox2.MouseDown += MouseDown;
      pictureBox2.MouseMove += MouseMove;
      pictureBox2.MouseUp += MouseUp;
      pictureBox2.MouseLeave += PictureBox_MouseLeave;
      //
      // MainForm
      //
      AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(1500, 880);
      Controls.Add(statusStrip1);
      Controls.Add(menuStrip1);
      Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
      KeyPreview = true;
      MainMenuStrip = menuStrip1;
      Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      MinimumSize = new System.Drawing.Size(1000, 600);
      Name = "MainForm";
      Text = "Img4Dat";
      FormClosing += MainForm_FormClosing;
      Load += MainForm_Load;
      KeyDown += MainForm_KeyDown;
      menuStrip1.ResumeLayout(false);
      menuStrip1.PerformLayout();
      statusStrip1.ResumeLayout(false);
      statusStrip1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
      ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion

    private MenuStrip menuStrip1;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem openToolStripMenuItem;
    private OpenFileDialog openFileDialog1;
    private ToolStripMenuItem saveToolStripMenuItem;
    private SaveFileDialog saveFileDialog1;
    private StatusStrip statusStrip1;
    private ToolStripStatusLabel colorPanel;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;
    private ToolStripMenuItem templateToolStripMenuItem;
    private ToolStripMenuItem openTemplateToolStripMenuItem1;
    private ToolStripMenuItem saveEdgesToolStripMenuItem;
    private ToolStripMenuItem clearTemplateToolStripMenuItem;
    private ToolStripMenuItem openSVGToolStripMenuItem;
    private ToolStripMenuItem loadPathsToolStripMenuItem;
    private ToolStripSeparator fileSeparator1;
    private ToolStripSeparator fileSeparator2;

        #region layout
        private enum PaintTool
    {
      Pencil,
      Fill,
      Requantize
    }

    private int Scaled(int value) => Extensions.LogicalToDeviceUnits(value);

    private int ToolRowHeight => 2 * (Scaled(PaletteCellHeight) + Scaled(PaletteGap));

    private int ToolButtonWidth => Scaled(42);

    private static int BigIconSize => Icons.DefaultSize * 6 / 5;

    private void BuildLayout()
    {
      SuspendLayout();

      mainToolStrip = CreateMainToolStrip();

      workAreaTable = new TableLayoutPanel
      {
        Dock = DockStyle.Fill,
        ColumnCount = 4,
        RowCount = 1,
        Padding = new System.Windows.Forms.Padding(Scaled(3)),
        BackColor = System.Drawing.Color.FromArgb(243, 243, 243)
      };
      workAreaTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Scaled(HistoryWidth)));
      workAreaTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      workAreaTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      workAreaTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Scaled(HistoryWidth)));
      workAreaTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      workAreaTable.Controls.Add(CreateGraphHistoryCard(), 0, 0);
      workAreaTable.Controls.Add(CreateGraphCard(), 1, 0);
      workAreaTable.Controls.Add(CreateImageCard(), 2, 0);
      workAreaTable.Controls.Add(CreateImageHistoryCard(), 3, 0);

      ToolStrip templateStrip = CreateTemplateToolStrip();

      Controls.Add(workAreaTable);
      Controls.Add(templateStrip);
      Controls.Add(mainToolStrip);
      Controls.SetChildIndex(workAreaTable, 0);
      Controls.SetChildIndex(statusStrip1, 1);
      Controls.SetChildIndex(templateStrip, 2);
      Controls.SetChildIndex(mainToolStrip, 3);
      Controls.SetChildIndex(menuStrip1, 4);

      RefreshTemplateList();
      ResumeLayout(true);
    }

    private ToolStrip CreateMainToolStrip()
    {
      ToolStrip strip = CreateStrip(Scaled(38));
      strip.Dock = DockStyle.Top;
      strip.Padding = new System.Windows.Forms.Padding(Scaled(8), 0, Scaled(8), 0);
      strip.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);

      openImageButton = TextButton(AppIcon.OpenImage, "Open Image...", "Open image (Ctrl+O)", OpenBitmap);
      findPathsButton = TextButton(AppIcon.FindPaths, "Find Paths", "Find paths in the quantized image (F5)", toolStripButtonFindPaths_Click);
      loadGraphButton = TextButton(AppIcon.LoadGraph, "Load Graph...", "Load graph from file", LoadPaths);
      saveGraphButton = TextButton(AppIcon.SaveGraph, "Save Graph...", "Save graph to file", SaveEdges);
      triangulateButton = TextButton(AppIcon.Triangulate, "Triangulate && Save...", "Create triangles and save as LDraw .dat (Ctrl+S)", toolStripButtonCreateTriangles_Click);
      strip.Items.AddRange(new ToolStripItem[]
      {
        openImageButton, new ToolStripSeparator(),
        findPathsButton, new ToolStripSeparator(),
        loadGraphButton, saveGraphButton, new ToolStripSeparator(),
        triangulateButton
      });
      return strip;
    }

    private ToolStrip CreateTemplateToolStrip()
    {
      ToolStrip strip = CreateStrip(Scaled(34));
      strip.Dock = DockStyle.Top;
      strip.Padding = new System.Windows.Forms.Padding(Scaled(8), 0, Scaled(8), 0);
      strip.Items.AddRange(CreateTemplateItems());
      return strip;
    }

    private System.Windows.Forms.Control CreateGraphCard()
    {
      graphInfoLabel = new ToolStripLabel { ForeColor = HintColor };
      ToolStrip header = CreateHeader("Graph", graphInfoLabel);

      int rowHeight = ToolRowHeight;
      int cellWidth = ToolButtonWidth;
      int buttonSize = BigIconSize;
      selectPathButton = IconButton(AppIcon.SelectPath, "Select path between two points (S)", SelectPointsButton_Click, buttonSize, rowHeight, cellWidth);
      addPointButton = IconButton(AppIcon.AddPoint, "Add point between two selected points (A)", AddPointButton_Click, buttonSize, rowHeight, cellWidth);
      deletePointsButton = IconButton(AppIcon.DeletePoints, "Delete selected points (D)", DeletePointButton_Click, buttonSize, rowHeight, cellWidth);
      mergePointsButton = IconButton(AppIcon.MergePoints, "Merge selected points (M)", toolStripButtonMergePoints_Click, buttonSize, rowHeight, cellWidth);
      pointsOnLineButton = IconButton(AppIcon.PointsOnLine, "Put points on a line (L)", toolStripButtonPutPointsOnLine_Click, buttonSize, rowHeight, cellWidth);
      pointsOnCircleButton = IconButton(AppIcon.PointsOnCircle, "Put points on a circle (O)", toolStripButtonPutPointsOnCircle_Click, buttonSize, rowHeight, cellWidth);
      fitBezierButton = IconButton(AppIcon.FitBezier, "Fit Bézier curve (B)", toolStripButtonFit_Click, buttonSize, rowHeight, cellWidth);
      makePeakButton = IconButton(AppIcon.MakePeak, "Make peak (P)", toolStripButtonMakePike_Click, buttonSize, rowHeight, cellWidth);
      arcGroup = CreateArcGroup();
      ToolStripControlHost arcHost = new ToolStripControlHost(arcGroup)
      {
        AutoSize = false,
        Size = arcGroup.Size,
        Margin = new System.Windows.Forms.Padding(Scaled(2), 0, Scaled(2), 0)
      };

      graphToolStrip = CreateStrip(Scaled(ToolStripHeight));
      graphToolStrip.Items.AddRange(new ToolStripItem[]
      {
        selectPathButton, new ToolStripSeparator(),
        addPointButton, deletePointsButton, mergePointsButton, new ToolStripSeparator(),
        pointsOnLineButton, pointsOnCircleButton, arcHost, fitBezierButton, makePeakButton
      });

      graphViewPanel = CreateViewPanel(pictureBox1);
      graphViewPanel.Scroll += Panel1_Scroll;
      System.Windows.Forms.Control card = CreateCardPanel();
      card.Controls.Add(graphViewPanel);
      card.Controls.Add(graphToolStrip);
      card.Controls.Add(header);
      card.Controls.SetChildIndex(graphViewPanel, 0);
      card.Controls.SetChildIndex(graphToolStrip, 1);
      card.Controls.SetChildIndex(header, 2);
      return card;
    }

    private ToolGroupPanel CreateArcGroup()
    {
      int rowHeight = ToolRowHeight;

      ToolGroupPanel group = new ToolGroupPanel();
      toolTip.SetToolTip(group, "Circular arc and its settings");

      circularArcButton = new Button
      {
        Image = Icons.Create(AppIcon.CircularArc, BigIconSize),
        FlatStyle = FlatStyle.Flat,
        Location = new System.Drawing.Point(Scaled(2), Scaled(2)),
        Size = new System.Drawing.Size(ToolButtonWidth - Scaled(4), rowHeight - Scaled(4)),
        BackColor = System.Drawing.Color.Transparent,
        TabStop = false
      };
      circularArcButton.FlatAppearance.BorderSize = 0;
      circularArcButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(221, 232, 245);
      circularArcButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(200, 218, 239);
      circularArcButton.Click += toolStripButtonCreateCircle_Click;
      toolTip.SetToolTip(circularArcButton, "Create circular arc (C)");

      int labelLeft = circularArcButton.Right + Scaled(4);
      System.Windows.Forms.Label segmentsLabel = new System.Windows.Forms.Label
      {
        Text = "Segments",
        AutoSize = true,
        BackColor = System.Drawing.Color.Transparent
      };
      segmentsUpDown = new NumericUpDown
      {
        Minimum = 3,
        Maximum = 999,
        Value = 8,
        Width = Scaled(46),
        TextAlign = HorizontalAlignment.Right,
        Enabled = false
      };
      // Mono docks the field's text over its whole width, under the spin buttons, and so hides a
      // right-aligned value; with the buttons docked first the text keeps the rest, as on Windows,
      // where the parts are not docked and their order changes nothing.
      segmentsUpDown.Controls[0].SendToBack();
      toolTip.SetToolTip(segmentsUpDown, "Number of segments for the circular arc");
      autoSegmentsCheckBox = new CheckBox
      {
        Text = "Auto",
        Checked = true,
        AutoSize = true,
        BackColor = System.Drawing.Color.Transparent
      };
      autoSegmentsCheckBox.CheckedChanged += (s, e) => segmentsUpDown.Enabled = !autoSegmentsCheckBox.Checked;
      toolTip.SetToolTip(autoSegmentsCheckBox, "Auto: one segment per selected point");

      group.Controls.AddRange(new System.Windows.Forms.Control[] { circularArcButton, segmentsLabel, segmentsUpDown, autoSegmentsCheckBox });
      autoSegmentsCheckBox.Location = new System.Drawing.Point(labelLeft, Scaled(2));
      int rowBelowY = rowHeight - segmentsUpDown.Height - Scaled(2);
      segmentsUpDown.Location = new System.Drawing.Point(labelLeft + segmentsLabel.PreferredWidth + Scaled(2), rowBelowY);
      segmentsLabel.Location = new System.Drawing.Point(labelLeft, rowBelowY + (segmentsUpDown.Height - segmentsLabel.PreferredHeight) / 2);
      group.Size = new System.Drawing.Size(segmentsUpDown.Right + Scaled(6), rowHeight);
      return group;
    }

    private System.Windows.Forms.Control CreateImageCard()
    {
      imageInfoLabel = new ToolStripLabel { ForeColor = HintColor };
      ToolStrip header = CreateHeader("Quantized Image", imageInfoLabel);

      ToolStripControlHost paletteHost = new ToolStripControlHost(CreatePalette())
      {
        AutoSize = false,
        Margin = new System.Windows.Forms.Padding(0)
      };
      paletteHost.Size = paletteHost.Control.Size;

      int rowHeight = ToolRowHeight;
      int buttonSize = BigIconSize;
      int cellWidth = ToolButtonWidth;
      pencilButton = IconButton(AppIcon.Pencil, "Pencil: paint single pixels", (s, e) => SetPaintTool(PaintTool.Pencil), buttonSize, rowHeight, cellWidth);
      fillButton = IconButton(AppIcon.Fill, "Fill area with current color", (s, e) => SetPaintTool(PaintTool.Fill), buttonSize, rowHeight, cellWidth);
      requantizeButton = IconButton(AppIcon.Requantize, "Re-quantize area: next best palette color", (s, e) => SetPaintTool(PaintTool.Requantize), buttonSize, rowHeight, cellWidth);
      SetPaintTool(PaintTool.Pencil);
      currentColorSwatch = new PaletteButton
      {
        Size = new System.Drawing.Size(rowHeight, rowHeight),
        Margin = new System.Windows.Forms.Padding(0),
        TabStop = false,
        Enabled = false,
        Font = new System.Drawing.Font(Font.FontFamily, 10f, System.Drawing.FontStyle.Bold)
      };
      toolTip.SetToolTip(currentColorSwatch, "Current color (LDraw code)");
      ToolStripControlHost currentColorHost = new ToolStripControlHost(currentColorSwatch)
      {
        AutoSize = false,
        Size = currentColorSwatch.Size,
        Margin = new System.Windows.Forms.Padding(Scaled(2), 0, Scaled(6), 0)
      };
      lockPaletteButton = IconButton(AppIcon.LockPalette, "Lock palette: right-click no longer adds or removes colors", null, buttonSize, rowHeight, cellWidth);
      lockPaletteButton.CheckOnClick = true;

      ToolStrip tools = CreateStrip(Scaled(ToolStripHeight));
      tools.Items.AddRange(new ToolStripItem[]
      {
        pencilButton, fillButton, requantizeButton, currentColorHost,
        new ToolStripSeparator(),
        lockPaletteButton, paletteHost
      });

      imageViewPanel = CreateViewPanel(pictureBox2);
      imageViewPanel.Scroll += Panel2_Scroll;

      return CreateCard(imageViewPanel, tools, header);
    }

    private System.Windows.Forms.Control CreatePalette()
    {
      int cellWidth = Scaled(PaletteCellWidth);
      int cellHeight = Scaled(PaletteCellHeight);
      int gap = Scaled(PaletteGap);

      TableLayoutPanel table = new TableLayoutPanel
      {
        ColumnCount = 8,
        RowCount = 2,
        Margin = new System.Windows.Forms.Padding(0),
        Padding = new System.Windows.Forms.Padding(0),
        // The strip's own colour: Mono paints a transparent control on a tool strip with bits of
        // the strip's items.
        BackColor = System.Drawing.Color.FromArgb(250, 250, 250),
        Size = new System.Drawing.Size(8 * (cellWidth + gap), 2 * (cellHeight + gap))
      };

      for (int i = 0; i < QuantizationService.MaxColors; i++)
      {
        PaletteButton button = new PaletteButton
        {
          Size = new System.Drawing.Size(cellWidth, cellHeight),
          Margin = new System.Windows.Forms.Padding(0, 0, gap, gap),
          Padding = new System.Windows.Forms.Padding(0),
          Text = (i == 0) ? "16" : i.ToString(),
          TabStop = true,
          UseVisualStyleBackColor = false
        };
        button.MouseDown += buttonColor0_MouseClick;
        button.KeyDown += buttonColor1_KeyDown;
        toolTip.SetToolTip(button, "Left-click: paint with this color · Right-click: remove · Type digits to set the LDraw code");
        buttonColor.Add(button);
        table.Controls.Add(button, i % 8, i / 8);
      }
      return table;
    }

    private void SetPaintTool(PaintTool tool)
    {
      paintTool = tool;
      pencilButton.Checked = tool == PaintTool.Pencil;
      fillButton.Checked = tool == PaintTool.Fill;
      requantizeButton.Checked = tool == PaintTool.Requantize;
    }

    private System.Windows.Forms.Control CreateGraphHistoryCard()
    {
      graphUndoButton = IconButton(AppIcon.Undo, "Undo last graph change (Ctrl+Z)", (s, e) => UndoGraph());
      graphHistoryList = CreateHistoryList();
      return CreateHistoryCard("Graph History", graphUndoButton, graphHistoryList,
        $"Undo: button above or Ctrl+Z. Keeps the last {Graph.MaxUndoSteps} steps.");
    }

    private System.Windows.Forms.Control CreateImageHistoryCard()
    {
      imageUndoButton = IconButton(AppIcon.Undo, "Undo last image change (Ctrl+U)", (s, e) => UndoImage());
      imageHistoryList = CreateHistoryList();
      return CreateHistoryCard("Image History", imageUndoButton, imageHistoryList,
        $"Undo: button above or Ctrl+U. Keeps the last {QuantizationService.MaxUndoSteps} steps.");
    }

    private System.Windows.Forms.ListBox CreateHistoryList()
    {
      System.Windows.Forms.ListBox list = new System.Windows.Forms.ListBox
      {
        Dock = DockStyle.Fill,
        BorderStyle = BorderStyle.None,
        IntegralHeight = false,
        ItemHeight = Scaled(PaletteCellHeight),
        DrawMode = DrawMode.OwnerDrawFixed,
        SelectionMode = SelectionMode.None,
        TabStop = false
      };
      list.DrawItem += (s, e) => HistoryList_DrawItem(s, e);
      // Mono's ListBox looks up a typed letter among its items and throws when SelectionMode is
      // None; the list has no use for keys.
      list.KeyDown += (s, e) => e.Handled = true;
      return list;
    }

    private void HistoryList_DrawItem(object? sender, DrawItemEventArgs e)
    {
      if (sender is not System.Windows.Forms.ListBox list || e.Index < 0)
      {
        return;
      }
      bool current = e.Index == 0;
      bool isMarker = Equals(list.Items[e.Index], DiscardedMarker);
      System.Drawing.Color back = current ? System.Drawing.Color.FromArgb(229, 240, 251) : list.BackColor;
      System.Drawing.Color fore = current ? System.Drawing.Color.FromArgb(0, 63, 128)
                                 : isMarker ? HintColor : System.Drawing.Color.FromArgb(59, 59, 59);
      using (SolidBrush brush = new SolidBrush(back))
      {
        e.Graphics.FillRectangle(brush, e.Bounds);
      }
      System.Drawing.Rectangle textRect = new System.Drawing.Rectangle(e.Bounds.X + Scaled(8), e.Bounds.Y,
        e.Bounds.Width - Scaled(10), e.Bounds.Height);
      TextRenderer.DrawText(e.Graphics, list.Items[e.Index].ToString(), list.Font, textRect, fore,
        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
    }

    private System.Windows.Forms.Control CreateHistoryCard(string title, ToolStripButton undoButton,
      System.Windows.Forms.ListBox list, string hintText)
    {
      undoButton.Alignment = ToolStripItemAlignment.Right;
      ToolStrip header = CreateHeader(title, null, undoButton);

      System.Windows.Forms.Label hint = new System.Windows.Forms.Label
      {
        Dock = DockStyle.Bottom,
        Text = hintText,
        ForeColor = HintColor,
        Font = new System.Drawing.Font(Font.FontFamily, 8f),
        Padding = new System.Windows.Forms.Padding(Scaled(6), Scaled(4), Scaled(4), Scaled(4)),
        AutoSize = false,
        Height = Scaled(52)
      };

      System.Windows.Forms.Control card = CreateCardPanel();
      card.Controls.Add(list);
      card.Controls.Add(hint);
      card.Controls.Add(header);
      return card;
    }

    private void UndoGraph()
    {
      if (graph == null || graph.UndoCount == 0)
      {
        return;
      }
      graph.Undo();
      pictureBox1.Invalidate();
      RefreshHistories();
    }

    private void UndoImage()
    {
      if (_quantizationService.History.Count == 0)
      {
        return;
      }
      _quantizationService.Undo();
      updateColors();
      RefreshHistories();
    }

    private void RefreshHistories()
    {
      var graphItems = new List<string>();
      if (graph != null)
      {
        graphItems.AddRange(graph.History);
        if (graph.HasDiscardedUndoSteps)
        {
          graphItems.Add(DiscardedMarker);
        }
        graphItems.Add(graphOrigin ?? "Graph created");
      }
      UpdateHistoryList(graphHistoryList, shownGraphHistory, graphItems);

      var imageItems = new List<string>();
      if (pictureBox1.Image != null)
      {
        imageItems.AddRange(_quantizationService.History);
        if (_quantizationService.HasDiscardedUndoSteps)
        {
          imageItems.Add(DiscardedMarker);
        }
        imageItems.Add("Image opened");
      }
      UpdateHistoryList(imageHistoryList, shownImageHistory, imageItems);
    }

    private static void UpdateHistoryList(System.Windows.Forms.ListBox list, List<string> shown, List<string> items)
    {
      if (shown.Count == items.Count && shown.SequenceEqual(items))
      {
        return;
      }
      shown.Clear();
      shown.AddRange(items);
      list.BeginUpdate();
      list.Items.Clear();
      foreach (string item in items)
      {
        list.Items.Add(item);
      }
      list.EndUpdate();
      if (list.Items.Count > 0)
      {
        list.TopIndex = 0;
      }
    }

    private static ToolStrip CreateStrip(int height) => new ToolStrip
    {
      AutoSize = false,
      Height = height,
      Dock = DockStyle.Top,
      GripStyle = ToolStripGripStyle.Hidden,
      RenderMode = ToolStripRenderMode.System,
      ImageScalingSize = new System.Drawing.Size(Icons.DefaultSize, Icons.DefaultSize),
      CanOverflow = true,
      BackColor = System.Drawing.Color.FromArgb(250, 250, 250)
    };

    private ToolStrip CreateHeader(string title, ToolStripLabel? info, params ToolStripItem[] rightItems)
    {
      ToolStrip header = CreateStrip(Scaled(36));
      header.BackColor = System.Drawing.Color.White;
      header.Padding = new System.Windows.Forms.Padding(Scaled(6), 0, Scaled(4), 0);
      header.Items.Add(new ToolStripLabel(title) { Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold) });
      if (info != null)
      {
        header.Items.Add(info);
      }
      header.Items.AddRange(rightItems);
      return header;
    }

    private static Panel CreateViewPanel(PictureBox pictureBox)
    {
      Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = System.Drawing.Color.White };
      panel.Controls.Add(pictureBox);
      return panel;
    }

    private Panel CreateCardPanel() => new Panel
    {
      Dock = DockStyle.Fill,
      Margin = new System.Windows.Forms.Padding(Scaled(3)),
      BackColor = System.Drawing.Color.White,
      BorderStyle = BorderStyle.FixedSingle
    };

    private Panel CreateCard(System.Windows.Forms.Control view, ToolStrip tools, ToolStrip header)
    {
      Panel card = CreateCardPanel();
      card.Controls.Add(view);
      card.Controls.Add(tools);
      card.Controls.Add(header);
      return card;
    }

    private static System.Windows.Forms.ToolStripButton IconButton(AppIcon icon, string toolTip,
      EventHandler? onClick, int iconSize = 0, int buttonSize = 0, int buttonWidth = 0)
    {
      if (iconSize <= 0)
      {
        iconSize = Icons.DefaultSize;
      }
      if (buttonSize <= 0)
      {
        buttonSize = iconSize + 10;
      }
      if (buttonWidth <= 0)
      {
        buttonWidth = buttonSize;
      }
      ToolStripButton button = new ToolStripButton
      {
        DisplayStyle = ToolStripItemDisplayStyle.Image,
        Image = Icons.Create(icon, iconSize),
        ImageScaling = ToolStripItemImageScaling.None,
        ToolTipText = toolTip,
        Text = toolTip,
        AutoSize = false,
        Size = new System.Drawing.Size(buttonWidth, buttonSize)
      };
      if (onClick != null)
      {
        button.Click += onClick;
      }
      return button;
    }

    private static ToolStripButton TextButton(AppIcon icon, string text, string toolTip, EventHandler onClick)
    {
      ToolStripButton button = new ToolStripButton
      {
        DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
        Image = Icons.Create(icon),
        ImageScaling = ToolStripItemImageScaling.None,
        Text = text,
        ToolTipText = toolTip,
        TextImageRelation = TextImageRelation.ImageBeforeText
      };
      button.Click += onClick;
      return button;
    }

    private static ToolStripControlHost Host(System.Windows.Forms.Control control)
    {
      // Mono shrinks a hosted control to its preferred size, which leaves a NumericUpDown no room
      // for its text, so the control keeps at least the size it was given.
      control.MinimumSize = control.Size;
      return new ToolStripControlHost(control)
      {
        Margin = new System.Windows.Forms.Padding(1, 0, 4, 0)
      };
    }
    #endregion

    #region template controls

    private System.Windows.Forms.ComboBox templateCombo => templateComboItem.ComboBox;

    private ToolStripItem[] CreateTemplateItems()
    {
      ToolStripLabel templateLabel = new ToolStripLabel("Template")
      {
        Image = Icons.Create(AppIcon.Template),
        ImageScaling = ToolStripItemImageScaling.None,
        DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
        ToolTipText = "Template the pattern is placed on"
      };
      templateComboItem = new ToolStripComboBox
      {
        DropDownStyle = ComboBoxStyle.DropDownList,
        AutoSize = false,
        Width = Scaled(150),
        ToolTipText = "Templates from the 'Templates' folder next to the program"
      };
      templateCombo.SelectionChangeCommitted += (s, e) => SelectTemplate(templateCombo.SelectedItem as string);
      templateCombo.DropDown += (s, e) => RefreshTemplateList();

      ToolStripButton loadButton = new ToolStripButton("Load...") { ToolTipText = "Load a template from any folder" };
      loadButton.Click += OpenTemplate;

      templateFitButton = new ToolStripButton("Fit") { ToolTipText = "Scale and center the template so that it fills the image" };
      templateFitButton.Click += (s, e) => FitTemplateToImage();

      templatePosX = CreateTemplateNumber(-100000m, 100000m, 1m, 1);
      templatePosY = CreateTemplateNumber(-100000m, 100000m, 1m, 1);
      templateScaleXUpDown = CreateTemplateNumber(0.001m, 100000m, 0.01m, 3);
      templateScaleYUpDown = CreateTemplateNumber(0.001m, 100000m, 0.01m, 3);
      toolTip.SetToolTip(templatePosX, "Position of the template origin in image pixels");
      toolTip.SetToolTip(templatePosY, "Position of the template origin in image pixels");
      toolTip.SetToolTip(templateScaleXUpDown, "Image pixels per LDraw unit");
      toolTip.SetToolTip(templateScaleYUpDown, "Image pixels per LDraw unit");

      templateLockRatio = new CheckBox
      {
        Text = "Same scale",
        Checked = true,
        AutoSize = true,
        // The strip's own colour, as for the palette.
        BackColor = System.Drawing.Color.FromArgb(250, 250, 250)
      };
      toolTip.SetToolTip(templateLockRatio, "Scale X and Scale Y change together");
      templateLockRatio.CheckedChanged += (s, e) =>
      {
        if (templateLockRatio.Checked)
        {
          SyncTemplateScale(templateScaleXUpDown);
        }
        ApplyTemplateFields();
      };

      templatePlacementItems.Clear();
      templatePlacementItems.AddRange(new ToolStripItem[]
      {
        templateFitButton,
        new ToolStripLabel("X"), Host(templatePosX),
        new ToolStripLabel("Y"), Host(templatePosY),
        new ToolStripLabel("Scale X"), Host(templateScaleXUpDown),
        new ToolStripLabel("Scale Y"), Host(templateScaleYUpDown),
        Host(templateLockRatio)
      });

      List<ToolStripItem> items = new List<ToolStripItem> { templateLabel, templateComboItem, loadButton };
      items.AddRange(templatePlacementItems);
      return items.ToArray();
    }

    private NumericUpDown CreateTemplateNumber(decimal min, decimal max, decimal increment, int decimals)
    {
      NumericUpDown number = new NumericUpDown
      {
        Minimum = min,
        Maximum = max,
        Increment = increment,
        DecimalPlaces = decimals,
        Width = Scaled(decimals > 1 ? 66 : 58),
        TextAlign = HorizontalAlignment.Right
      };
      // The spin buttons are docked first, as for the segments field.
      number.Controls[0].SendToBack();
      number.ValueChanged += TemplateNumber_ValueChanged;
      return number;
    }

    private void UpdateTemplateItems(bool hasImage)
    {
      if (templateComboItem.Enabled != hasImage)
      {
        templateComboItem.Enabled = hasImage;
      }
      bool active = hasImage && template.IsSet;
      foreach (ToolStripItem item in templatePlacementItems)
      {
        if (item.Enabled != active)
        {
          item.Enabled = active;
        }
      }
    }

    private void RefreshTemplateList()
    {
      string folder = GetTemplateDirectory();
      if (folder.Length > 0)
      {
        foreach (string file in Directory.GetFiles(folder, "*.dat").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
        {
          templateFiles[Path.GetFileNameWithoutExtension(file)] = file;
        }
      }

      templateCombo.BeginUpdate();
      templateCombo.Items.Clear();
      templateCombo.Items.Add(NoTemplate);
      foreach (string name in templateFiles.Keys.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
      {
        templateCombo.Items.Add(name);
      }
      templateCombo.EndUpdate();
      templateCombo.SelectedItem = template.IsSet && currentTemplateName != null ? currentTemplateName : NoTemplate;
    }

    private void SelectTemplate(string? name)
    {
      if (name == null || name == NoTemplate)
      {
        template.Clear();
        currentTemplateName = null;
        pictureBox1.Invalidate();
        return;
      }
      if (templateFiles.TryGetValue(name, out string? file))
      {
        LoadTemplateFile(file);
      }
    }

    private void LoadTemplateFile(string file)
    {
      bool keepPlacement = template.IsSet;
      try
      {
        template.OpenTemplate(file);
      }
      catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or FormatException or IndexOutOfRangeException)
      {
        log.Error("Template konnte nicht geladen werden: " + file, ex);
        MessageBox.Show($"The template could not be loaded:\n{file}\n\n{ex.Message}",
          "Template", MessageBoxButtons.OK, MessageBoxIcon.Error);
        // The list names the template that stays loaded, not the file that failed.
        RefreshTemplateList();
        return;
      }
      currentTemplateName = Path.GetFileNameWithoutExtension(file);
      templateFiles[currentTemplateName] = file;
      if (keepPlacement)
      {
        ApplyTemplateTransform(offsetX, offsetY, templateScaleX, templateScaleY);
      }
      else
      {
        FitTemplateToImage();
      }
      RefreshTemplateList();
      ShowTemplateFields();
    }

    private void FitTemplateToImage()
    {
      if (!template.IsSet || pictureBox1.Image == null)
      {
        return;
      }
      TemplateMeta fit = template.FitTo(pictureBox1.Image.Width, pictureBox1.Image.Height, templateLockRatio.Checked);
      ApplyTemplateTransform(fit.PosX, fit.PosY, fit.ScaleX, fit.ScaleY);
      ShowTemplateFields();
    }

    private void TemplateNumber_ValueChanged(object? sender, EventArgs e)
    {
      if (updatingTemplateFields)
      {
        return;
      }
      if (templateLockRatio.Checked && (sender == templateScaleXUpDown || sender == templateScaleYUpDown))
      {
        SyncTemplateScale((NumericUpDown)sender!);
      }
      ApplyTemplateFields();
    }

    private void SyncTemplateScale(NumericUpDown source)
    {
      NumericUpDown other = source == templateScaleXUpDown ? templateScaleYUpDown : templateScaleXUpDown;
      updatingTemplateFields = true;
      try
      {
        SetTemplateNumber(other, source.Value);
      }
      finally
      {
        updatingTemplateFields = false;
      }
    }

    private void ApplyTemplateFields()
    {
      if (updatingTemplateFields)
      {
        return;
      }
      ApplyTemplateTransform((float)templatePosX.Value, (float)templatePosY.Value,
        (float)templateScaleXUpDown.Value, (float)templateScaleYUpDown.Value);
    }

    private void ShowTemplateFields()
    {
      updatingTemplateFields = true;
      try
      {
        SetTemplateNumber(templatePosX, (decimal)offsetX);
        SetTemplateNumber(templatePosY, (decimal)offsetY);
        SetTemplateNumber(templateScaleXUpDown, (decimal)templateScaleX);
        SetTemplateNumber(templateScaleYUpDown, (decimal)templateScaleY);
      }
      finally
      {
        updatingTemplateFields = false;
      }
    }

    private static void SetTemplateNumber(NumericUpDown number, decimal value) =>
      number.Value = Math.Min(Math.Max(Math.Round(value, number.DecimalPlaces), number.Minimum), number.Maximum);

    #endregion

    #region theme

    private static readonly System.Drawing.Color AccentColor = System.Drawing.Color.FromArgb(0, 103, 192);
    private static readonly System.Drawing.Color BorderColor = System.Drawing.Color.FromArgb(220, 220, 220);
    private static readonly System.Drawing.Color HintColor = System.Drawing.Color.FromArgb(95, 95, 95);

        #endregion

        #region mouse zoom
        private float offsetX;
        private float offsetY;
        private double scale = 1;
        private float templateScaleX = 1f;
        private float templateScaleY = 1f;
        private System.Drawing.Point RectStartPoint;
        private System.Drawing.Rectangle Rect;
        private Graph? graph = null;

        private Settings settings = new Settings();
        private Template template = new Template();
        private QuantizationService _quantizationService;

        private sealed class ToolGroupPanel : System.Windows.Forms.Panel
        {
          private static readonly System.Drawing.Color Fill = System.Drawing.Color.FromArgb(238, 243, 250);
          private static readonly System.Drawing.Color Border = System.Drawing.Color.FromArgb(185, 203, 226);

            public ToolGroupPanel()
            {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
              | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Fill;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.Clear(Parent?.BackColor ?? System.Drawing.SystemColors.Control);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                int radius = Extensions.LogicalToDeviceUnits(5);
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, Width - 1, Height - 1);
                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    path.AddArc(bounds.X, bounds.Y, radius * 2, radius * 2, 180, 90);
                    path.AddArc(bounds.Right - radius * 2, bounds.Y, radius * 2, radius * 2, 270, 90);
                    path.AddArc(bounds.Right - radius * 2, bounds.Bottom - radius * 2, radius * 2, radius * 2, 0, 90);
                    path.AddArc(bounds.X, bounds.Bottom - radius * 2, radius * 2, radius * 2, 90, 90);
                    path.CloseFigure();
                    using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(Enabled ? Fill
                        : System.Drawing.Color.FromArgb(244, 244, 244)))
                {
                        g.FillPath(brush, path);
                    }
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(Enabled ? Border : System.Drawing.Color.FromArgb(214, 214, 214)))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }

            protected override void OnEnabledChanged(EventArgs e)
            {
                base.OnEnabledChanged(e);
                Invalidate();
            }
        }
        #endregion
    }
}
