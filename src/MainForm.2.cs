/*
 * Loads a bitmap into the left picture box, lets the user pick pixels with the right mouse button
 * to build a palette, and quantizes the image into a ByteMatrix of palette indices that is shown
 * as an 8-bit indexed bitmap in the right picture box. Quantizing, gap repair and manual painting,
 * filling or re-quantizing all write into byteMatrix, and CreateDestImage then rebuilds bitmapDest
 * from it and the palette. Path finding turns byteMatrix into a Graph whose points are edited with
 * mouse selection, keys and toolbar commands. Triangulation combines that graph with a template
 * and writes the triangles as type 3 lines of an LDraw-format file. The shared zoom factor scale
 * is used by painting, hit testing and keyboard moves, so every screen coordinate is divided by it
 * before it indexes image data.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Img4Dat.PathFinder;
using Img4Dat.Triangulator;
using log4net;
using System.Reflection;
using Img4Dat.GapHandler;
#endregion

namespace Img4Dat
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Logger keyed to the declaring type; it records debug traces of file and palette actions
        /// and an info line at start-up.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Color buttons in palette order. Position i in this list is palette index i, so IndexOf
        /// on a clicked button gives the byte stored in byteMatrix. PutColorPanelsInArray fills it,
        /// and it must hold 16 entries before updateColors runs.
        /// </summary>
        private List<Button> buttonColor = new List<Button>(16);
        /// <summary>
        /// Indexed image rebuilt from byteMatrix by CreateDestImage. It is shown in pictureBox2 and
        /// written by SaveBitmap, and it is null until the first quantization after a bitmap is
        /// opened.
        /// </summary>
        private Bitmap bitmapDest;
        /// <summary>
        /// Path of the last opened file; the save and load dialogs derive their default file names
        /// from it.
        /// </summary>
        private string openFile;
        /// <summary>
        /// Palette; the position of a color in this list is the byte value that byteMatrix and
        /// bitmapDest store for it.
        /// </summary>
        private List<Color> colors = new List<Color>();
        /// <summary>
        /// Palette index that paint and fill write, chosen by left-clicking a color button.
        /// </summary>
        private byte drawColorIndex = 0x00;
        /// <summary>
        /// Zoom factor shared by both views, reset to 1.0 when a bitmap is opened; zooming out
        /// never takes it below 1.0.
        /// </summary>
        private double scale = 1.0;
        private Settings settings = new Settings();
        private Template template = new Template();
        /// <summary>
        /// Template offset and scale, mirrored from the up-down controls; they move the template
        /// points and are reversed again when triangle coordinates are written.
        /// </summary>
        private float offsetX;
        private float offsetY;
        private float templateScaleX = 1.0f;
        private float templateScaleY = 1.0f;
        /// <summary>
        /// Selection rectangle in pictureBox1 screen coordinates; it is empty while no drag is in
        /// progress and is drawn over the image while it has a size.
        /// </summary>
        private Rectangle Rect = new Rectangle();
        private Brush selectionBrush = new SolidBrush(Color.FromArgb(128, 72, 145, 220));
        /// <summary>
        /// Point where the current left-button drag in pictureBox1 began; MouseMove spans Rect
        /// between it and the cursor.
        /// </summary>
        private System.Drawing.Point RectStartPoint;
        /// <summary>
        /// When true, a press selects points inside a 20 by 20 square around the cursor instead of
        /// starting a rectangle drag.
        /// </summary>
        private bool drawSelect = false;
        private Graph graph = new Graph();
        /// <summary>
        /// Palette index for each image pixel, indexed as [x, y]; null until the first quantization
        /// after a bitmap is opened.
        /// </summary>
        private ByteMatrix byteMatrix;
        /// <summary>
        /// Copy of byteMatrix taken before each edit in pictureBox2; Ctrl+U swaps it back in.
        /// </summary>
        private ByteMatrix bakByteMatrix;
        /// <summary>
        /// Areas to re-quantize, accumulated from each ReQuant click and passed to ReQuantize.
        /// Their contents depend on the current palette, so they are cleared whenever the palette
        /// changes.
        /// </summary>
        private Dictionary<Int32, List<Byte>> rqAreas = new Dictionary<Int32, List<Byte>>();
        /// <summary>
        /// Copy of rqAreas taken before a ReQuant click. Paint and fill set it to null, so a
        /// following Ctrl+U leaves rqAreas as it is.
        /// </summary>
        private Dictionary<Int32, List<Byte>> bakRqAreas = new Dictionary<Int32, List<Byte>>();
        /// <summary>
        /// Path workers held for callers of the pathWorkers property.
        /// </summary>
        private IList<PathWorker.IPathWorker> m_PathWorkers;
        public IList<PathWorker.IPathWorker> pathWorkers
        {
            get { return m_PathWorkers; }
            set { m_PathWorkers = value; }
        }

        /// <summary>
        /// Triangulator used by createTriangles, which replaces it with a new instance on each run.
        /// </summary>
        private ITriangulator m_Triangulator;
        public ITriangulator Triangulator
        {
            get { return m_Triangulator; }
            set { m_Triangulator = value; }
        }

        /// <summary>
        /// InitializeComponent must run first because every later step uses the controls it
        /// creates. The wheel handler is attached here, and the button list is built before any
        /// palette update reads it.
        /// </summary>
        public MainForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
            pictureBox1.MouseWheel += new MouseEventHandler(pictureBox1_MouseWheel);
            PutColorPanelsInArray();
            settings.ReadSettingsFile();
		}
        /// <summary>
        /// The order of the Adds fixes the index mapping: buttonColor0 is index 0 and buttonColorF
        /// is index 15. updateColors then reads all 16 entries, so each Add has to happen before
        /// that call.
        /// </summary>
        private void PutColorPanelsInArray()
        {
            buttonColor.Add(buttonColor0);
            buttonColor.Add(buttonColor1);
            buttonColor.Add(buttonColor2);
            buttonColor.Add(buttonColor3);
            buttonColor.Add(buttonColor4);
            buttonColor.Add(buttonColor5);
            buttonColor.Add(buttonColor6);
            buttonColor.Add(buttonColor7);
            buttonColor.Add(buttonColor8);
            buttonColor.Add(buttonColor9);
            buttonColor.Add(buttonColorA);
            buttonColor.Add(buttonColorB);
            buttonColor.Add(buttonColorC);
            buttonColor.Add(buttonColorD);
            buttonColor.Add(buttonColorE);
            buttonColor.Add(buttonColorF);
            updateColors();
        }
        /// <summary>
        /// Opens an SVG through the shared open dialog and remembers its folder for later dialogs.
        /// FileName is cleared first, so on cancel the title shows only the version.
        /// </summary>
        private void openSVGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            log.Debug("OpenSVG");
            openFileDialog1.Filter = "SVG(*.svg)|*.svg|Alle(*.*)|*.*";
            openFileDialog1.FileName = "";
            if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath)) openFileDialog1.InitialDirectory = settings.oldPath;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                OpenSVG(openFileDialog1.FileName);
                settings.oldPath = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
            }
            pictureBox1.Invalidate();
            this.Text = "Img4Dat (beta) " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " " +
                System.IO.Path.GetFileNameWithoutExtension(openFileDialog1.FileName);
        }
        /// <summary>
        /// Records the chosen SVG path as openFile, which the later save dialogs use for their
        /// default names.
        /// </summary>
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
        /// On OK, the palette, color buttons, destination image and both matrices are cleared
        /// before loading, so no index data from the previous image is carried over. The title is
        /// updated with the chosen file name either way.
        /// </summary>
        private void OpenBitmap(object sender, EventArgs e)
		{
            log.Debug("OpenBitmap");
            openFileDialog1.Filter = "BMP(*.bmp)|*.bmp|Alle(*.*)|*.*";
            openFileDialog1.FileName = "";
            if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath)) openFileDialog1.InitialDirectory = settings.oldPath;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                colors.Clear();
                updateColors();
                bitmapDest = null;
                byteMatrix = null;
                bakByteMatrix = null;
                pictureBox2.Invalidate();
                OpenBitmap(openFileDialog1.FileName);
                settings.oldPath = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
                
            }
            pictureBox1.Invalidate();
            this.Text = "Img4Dat (beta) " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " " +
                System.IO.Path.GetFileNameWithoutExtension(openFileDialog1.FileName);
        }
        /// <summary>
        /// Copies the file's bitmap inside a using block, so the stream GDI+ holds open for the
        /// file is released as soon as the copy exists. Both picture boxes are sized to the image
        /// at scale 1 and Fixed is unchecked. An ArgumentException from an unreadable file is shown
        /// in a message box, and the previous image stays in place.
        /// </summary>
        private void OpenBitmap(string fileName)
        {
            log.DebugFormat("OpenBitmap({0})", fileName);
            openFile = fileName;
            try
            {
                Image bitmap;
                using (Bitmap bmp = new Bitmap(openFile))
                {
                  bitmap = new Bitmap(bmp);    
                }
                checkBoxFixed.Checked = false;
                int width = bitmap.Width;
                int height = bitmap.Height;
                pictureBox1.Width = width;
                pictureBox1.Height = height;
                pictureBox1.Image = bitmap;
                pictureBox2.Width = width;
                pictureBox2.Height = height;
                scale = 1.0;
              
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Template dialogs start in a Templates folder beside the executable, not in the last used
        /// folder.
        /// </summary>
        private void OpenTemplate(object sender, EventArgs e)
        {
            log.Debug("OpenTemplate");
            openFileDialog1.Filter = "DAT(*.dat)|*.dat|All(*.*)|*.*";
            openFileDialog1.InitialDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Templates";
            openFileDialog1.FileName = "";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                template.OpenTemplate(openFileDialog1.FileName);
                pictureBox1.Invalidate();
            }
        }
		/// <summary>
		/// Offers the opened file's path as the default name and writes bitmapDest as BMP.
		/// </summary>
		private void SaveBitmap(object sender, EventArgs e)
		{
            log.Debug("SaveBitmap");
            saveFileDialog1.Filter = "BMP(*.bmp)|*.bmp";
            saveFileDialog1.FileName = openFile;
            if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath)) saveFileDialog1.InitialDirectory = settings.oldPath;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SaveBitmap(saveFileDialog1.FileName);
            }
        }
        /// <summary>
        /// Writes nothing until a quantized image exists.
        /// </summary>
        private void SaveBitmap(string fileName)
        {
            log.DebugFormat("SaveBitmap({0})", fileName);
            if (bitmapDest != null)
            {
                bitmapDest.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }
        /// <summary>
        /// Suggests "&lt;image name&gt;_edges.dat" and lets the graph write its edges to the chosen
        /// file.
        /// </summary>
        private void SaveEdges(object sender, EventArgs e)
        {
            log.Debug("SaveEdges");
            saveFileDialog1.Filter = "DAT(*.dat)|*.dat";
            saveFileDialog1.FileName = System.IO.Path.GetFileNameWithoutExtension(openFile) + "_edges.dat";
            if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath)) saveFileDialog1.InitialDirectory = settings.oldPath;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                graph.SaveEdges(saveFileDialog1.FileName);
            }
        }
        /// <summary>
        /// A fresh Graph is created so the loaded edges don't mix with the current ones, and
        /// triangle creation is enabled because a graph now exists.
        /// </summary>
        private void LoadPaths(object sender, EventArgs e)
        {
            log.Debug("LoadPaths");
            openFileDialog1.Filter = "DAT(*.dat)|*.dat|All(*.*)|*.*";
            openFileDialog1.FileName = System.IO.Path.GetFileNameWithoutExtension(openFile) + "_edges.dat";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                graph = new Graph();
                LoadGraph(openFileDialog1.FileName);
                pictureBox1.Invalidate();
                toolStripButtonCreateTriangles.Enabled = true;
            }
        }
        /// <summary>
        /// Tokens are split on spaces with empty entries dropped, so runs of spaces are allowed.
        /// Only lines whose first token is "2" become edges; every other line is skipped.
        /// </summary>
        private void LoadGraph(String fileName)
        {
            String[] lines = System.IO.File.ReadAllLines(fileName);
            foreach (String line in lines)
            {
                String[] tokens = line.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length > 0)
                {
                    if (tokens[0] == "2")
                    {
                        ParseLineLine(tokens);
                    }
                }
            }
        }
        /// <summary>
        /// Expects at least eight tokens. Tokens 2 to 4 give the first point and tokens 5 to 7 the
        /// second, and tokens 4 and 7 are also read as the color indices on each side. For example,
        /// "2 24 10 20 1 30 40 2" links the points read from (10, 20, 1) and (30, 40, 2) with
        /// colors 1 and 2. A non-integer or a value above 255 in those positions makes Byte.Parse
        /// throw.
        /// </summary>
        private void ParseLineLine(String[] tokens)
        {
            Byte colIndex1 = Byte.Parse(tokens[4], System.Globalization.CultureInfo.InvariantCulture);
            Point p1 = graph.Points.ParsePointAndGetIndex(tokens[2], tokens[3], tokens[4]);
            Byte colIndex2 = Byte.Parse(tokens[7], System.Globalization.CultureInfo.InvariantCulture);
            Point p2 = graph.Points.ParsePointAndGetIndex(tokens[5], tokens[6], tokens[7]);
            graph.Edges.Add(new Edge(p1, p2, colIndex1, colIndex2, true));
        }

        /// <summary>
        /// Suggests "&lt;image name&gt;.dat" and writes the triangles only when the dialog returns
        /// OK.
        /// </summary>
        private void SaveTriangles(List<Triangle> triangles)
        {
            log.Debug("SaveTriangles");
            saveFileDialog1.Filter = "DAT(*.dat)|*.dat";
            saveFileDialog1.FileName = System.IO.Path.GetFileNameWithoutExtension(openFile) + ".dat";
            if (!string.IsNullOrEmpty(openFileDialog1.InitialDirectory = settings.oldPath)) saveFileDialog1.InitialDirectory = settings.oldPath;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SaveTriangles(saveFileDialog1.FileName, triangles);
            }
        }
        /// <summary>
        /// Writes the header lines, then one "3 color x1 y1 0 x2 y2 0 x3 y3 0" line per triangle.
        /// Without a template, the offset and scale fields are reset to identity, so image
        /// coordinates are written unchanged.
        /// </summary>
        private void SaveTriangles(string name, List<Triangle> triangles)
        {
            log.DebugFormat("Write paths ({0})", name);
            using System.IO.StreamWriter sw = new System.IO.StreamWriter(name);
            sw.WriteLine("0 Pattern " + System.IO.Path.GetFileNameWithoutExtension(name));
            sw.WriteLine("0 Name: " + System.IO.Path.GetFileName(name));
            sw.WriteLine("0 Author: Img4Dat [Img4Dat]");
            sw.WriteLine("0 !LDRAW_ORG Unofficial Pattern");
            sw.WriteLine("0 !LICENSE Redistributable under CCAL version 2.0 : see CAreadme.txt");
            sw.WriteLine("0 BFC CERTIFY CCW");
            sw.WriteLine("");
            if (!template.IsSet)
            {
                offsetX = 0;
                offsetY = 0;
                templateScaleX = 1;
                templateScaleY = 1;
            }
            foreach (Triangle p in triangles)
            {
                // Color 16 is rewritten to 0 in the triangle itself; the button list only covers
                // indices 0 to 15.
                if (p.Color == 16) p.Color = 0;
                // The written color code is the button's text when it isn't empty, otherwise the
                // palette index. Index 0 therefore writes "16" by default, and any digits typed on
                // a button replace its default code.
                sw.Write("3 {0} ", string.IsNullOrEmpty(buttonColor[p.Color].Text)?p.Color.ToString():buttonColor[p.Color].Text);
                // Undoes the template transform. With offsetX 50, templateScaleX 2 and X 70, the
                // written X is (70 - 50) / 2 = 10. Commas are turned into dots so cultures that
                // use a decimal comma still write dots.
                sw.Write(((p.P1.X - offsetX) / templateScaleX + " " + (p.P1.Y - offsetY)/ templateScaleY + " " + "0 ").Replace(",", "."));
                sw.Write(((p.P2.X - offsetX) / templateScaleX + " " + (p.P2.Y - offsetY)/ templateScaleY + " " + "0 ").Replace(",", "."));
                sw.WriteLine(((p.P3.X - offsetX) / templateScaleX + " " + (p.P3.Y - offsetY)/ templateScaleY + " " + "0").Replace(",", "."));
            }
            sw.Close();
        }
        /// <summary>
        /// The right button is left to MouseClick. In pictureBox2, paint mode colors a pixel as
        /// soon as the button is pressed. In pictureBox1, a press either selects around the cursor
        /// or records where a selection drag starts.
        /// </summary>
        void MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            if (e.Button == System.Windows.Forms.MouseButtons.Right) return;
            if (pb == pictureBox2)
            {
                if (radioButtonPaint.Checked) LeftMouseInPictureBox2(e, sender);
            }
            else
            {
                if (drawSelect)
                {
                    Rect.Location = new System.Drawing.Point(e.Location.X - 10, e.Location.Y - 10);
                    Rect.Size = new Size(20, 20);
                    graph.SetSelectedPointByRect(Rect, Control.ModifierKeys, scale);
                }
                else
                {
                    RectStartPoint = e.Location;
                }
            }
            pb.Invalidate();

        }
        /// <summary>
        /// Applies the dragged rectangle to the point selection and then empties it, so the next
        /// paint no longer draws it.
        /// </summary>
        void MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!Rect.IsEmpty)
            {
                graph.SetSelectedPointByRect(Rect, Control.ModifierKeys, scale);
                Rect.X = 0;
                Rect.Y = 0;
                Rect.Width = 0;
                Rect.Height = 0;
            }
            else if (Rect.Width != 0 && Rect.Height != 0) graph.SetSelectedPointByRect(Rect, Control.ModifierKeys, scale);
            pictureBox1.Invalidate();
        }
        /// <summary>
        /// Shows the cursor position and pixel color in the status bar. In pictureBox2, dragging
        /// with the left button in paint mode paints along the path. In pictureBox1, a left drag
        /// resizes the selection rectangle.
        /// </summary>
        void MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            if (e.Button == System.Windows.Forms.MouseButtons.Right) return;
            if (pb == pictureBox2)
            {
                if (e.Button == MouseButtons.Left)
                    if (radioButtonPaint.Checked) LeftMouseInPictureBox2(e, sender);
                if (bitmapDest == null) return;

                // Screen coordinates are divided by scale to reach the pixel, so at scale 1.5 a
                // cursor X of 30 reads pixel column 20.
                Color color = bitmapDest.GetPixel((int)(e.Location.X / scale), (int)(e.Location.Y / scale));
                colorPanel.Text = string.Format("X: {0};Y: {1}; RGB: {2}; {3}; {4}", e.Location.X / 1, e.Location.Y / 1, color.R, color.G, color.B);
                
            }
            else if (pb.Image != null && e.Location.X >= 0)
            {
                Bitmap bitmap = (Bitmap)pb.Image;
                // The picture box can be larger than the scaled image, so positions past its edge
                // show only coordinates and never reach GetPixel.
                if (e.Location.Y >= bitmap.Height * scale || e.Location.X >= bitmap.Width * scale)
                {
                    colorPanel.Text = string.Format("X: {0};Y: {1}", (int)(e.Location.X / scale), (int)(e.Location.Y / scale));
                }
                else
                {
                    if (e.Location.X >= 0 && e.Location.Y >= 0)
                    {
                        Color color = bitmap.GetPixel((int)(e.Location.X / scale), (int)(e.Location.Y / scale));

                        colorPanel.Text = string.Format("X: {0};Y: {1}; RGB: {2}; {3}; {4}", (int)(e.Location.X / scale), (int)(e.Location.Y / scale), color.R, color.G, color.B);
                    }
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        if (drawSelect)
                        {
                        }
                        else
                        {
                            System.Drawing.Point p = e.Location;
                            // Min and Abs normalise the rectangle so a drag in any direction gives
                            // a positive size. A start of (50, 40) and a cursor at (20, 60) give
                            // location (20, 40) and size (30, 20).
                            Rect.Location = new System.Drawing.Point(Math.Min(RectStartPoint.X, p.X), Math.Min(RectStartPoint.Y, p.Y));
                            Rect.Size = new Size(Math.Abs(RectStartPoint.X - p.X), Math.Abs(RectStartPoint.Y - p.Y));
                        }
                        pictureBox1.Invalidate();

                    }
                }
            }
            else
            {
            }
        }
        /// <summary>
        /// A right click changes the palette from the clicked pixel, then enables FindPaths only
        /// when at least two colors exist. A left click selects a graph point in pictureBox1 or
        /// edits the matrix in pictureBox2.
        /// </summary>
        void MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (sender == pictureBox1)
                {
                    RightMouseInPictureBox1(e, sender);
                }
                else if (sender == pictureBox2)
                {
                    RightMouseInPictureBox2(e, sender); 
                }
                pictureBox2.Invalidate();
                if (colors.Count > 1) toolStripButtonFindPaths.Enabled = true;
                else toolStripButtonFindPaths.Enabled = false;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (sender == pictureBox1)
                {
                    LeftMouseInPictureBox1(e, sender);
                }
                else if (sender == pictureBox2)
                {
                    LeftMouseInPictureBox2(e, sender);
                }
            }
        }
        /// <summary>
        /// Passes screen coordinates, the held modifier keys and scale to the graph, which applies
        /// the point selection.
        /// </summary>
        private void LeftMouseInPictureBox1(System.Windows.Forms.MouseEventArgs  e, object sender)
        {
            graph.SetSelectedPointByKoor(e.X, e.Y, Control.ModifierKeys, scale);
            pictureBox1.Invalidate();
        }
        /// <summary>
        /// Does nothing before the first quantization. Otherwise it clones the matrix before
        /// editing so Ctrl+U can restore it, and rebuilds the shown image afterwards.
        /// </summary>
        private void LeftMouseInPictureBox2(System.Windows.Forms.MouseEventArgs e, object sender)
        {
            if (byteMatrix == null) return;
            bakByteMatrix = byteMatrix.Clone();
            // The click is mapped to the matrix cell under it by truncating, as the view draws it.
            // For example, at scale 2.0 a click at screen X 3 gives 3 / 2 = 1.
            int x = (int)((double)e.X / scale);
            int y = (int)((double)e.Y / scale);
            // The checked mode radio button picks the edit: flood-recolor the area, recolor one
            // pixel, or re-quantize the clicked area.
            if (radioButtonFill.Checked)
            {
                byteMatrix.RecolorArea(x, y, drawColorIndex);
                bakRqAreas = null;
            }
            else if (radioButtonPaint.Checked)
            {
                byteMatrix.RecolorPixel(x, y, drawColorIndex);
                bakRqAreas = null;
            }
            else if (radioButtonReQuant.Checked)
            {
                // Each list is copied, so the Adds below don't also change the backup.
                bakRqAreas = new Dictionary<Int32, List<Byte>>();
                foreach (KeyValuePair<Int32, List<Byte>> entry in rqAreas)
                {
                    bakRqAreas.Add(entry.Key, new List<Byte>(entry.Value));
                }
                SimpleQuantizer simpleQuantizer = new SimpleQuantizer(pictureBox1.Image);
                simpleQuantizer.Palette = colors;
                simpleQuantizer.DestMatrix = byteMatrix;
                // Merges the clicked area's entries into rqAreas: an existing key gets the byte
                // appended, and a new key starts its own list. ReQuantize then receives every area
                // gathered since the palette last changed.
                foreach (KeyValuePair<Int32, Byte> entry in byteMatrix.GetAreaAsList(x, y))
                {
                    if (rqAreas.ContainsKey(entry.Key))
                    {
                        rqAreas[entry.Key].Add(entry.Value);
                    }
                    else
                    {
                        rqAreas.Add(entry.Key, new List<byte>() { entry.Value });
                    }
                }
                simpleQuantizer.ReQuantize(rqAreas);
                byteMatrix = simpleQuantizer.DestMatrix;
                SimpleGapFinder simpleGapFinder = new SimpleGapFinder();
                simpleGapFinder.GapList = rqAreas;
                // Gap repair runs at most once per palette color and stops as soon as FindGaps
                // reports none left. With four colors there are at most four rounds.
                for (int i = 0; i < colors.Count; i++)
                {
                    int remainingGaps = simpleGapFinder.FindGaps(byteMatrix);
                    if (remainingGaps > 0)
                    {
                        simpleQuantizer.ReQuantize(simpleGapFinder.GapList);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // The matrix is written to matrix.txt in the working directory after each edit.
            byteMatrix.ToFile("matrix.txt");
            CreateDestImage();
        }
        /// <summary>
        /// Removes the palette color of the clicked pixel and re-quantizes the whole image. Nothing
        /// changes while Fixed is checked or before a matrix exists.
        /// </summary>
        private void RightMouseInPictureBox2(System.Windows.Forms.MouseEventArgs e, object sender)
        {
            if (checkBoxFixed.Checked) return;
            if (pictureBox1.Image != null && byteMatrix != null && e.Location.X >= 0)
            {
                rqAreas.Clear();
                Byte colIndex = byteMatrix[(int)(e.Location.X / scale), (int)(e.Location.Y / scale)];
                RemoveColorFromQuantisation(colIndex);
            }
        }
        /// <summary>
        /// Adds the color of the clicked source pixel to the palette; nothing changes while Fixed
        /// is checked or when no image is loaded.
        /// </summary>
        private void RightMouseInPictureBox1(System.Windows.Forms.MouseEventArgs e, object sender)
        {
            if (pictureBox1.Image == null || e.Location.X < 0) return;
            if (checkBoxFixed.Checked) return;
            rqAreas.Clear();
            Bitmap bitmap = (Bitmap)((PictureBox)sender).Image;
            Color color = bitmap.GetPixel((int)(e.Location.X / scale), (int)(e.Location.Y / scale));

            AddColorToQuantisation(color);
        }
        /// <summary>
        /// A color already in the palette is ignored, so each color has one index. Any addition
        /// re-quantizes the whole image.
        /// </summary>
        private void AddColorToQuantisation(Color color)
        {
            if (colors.Contains(color)) return;
            log.DebugFormat("Add color ({0})", color);
            colors.Add(color);
            updateColors();
            QuantizeImage();
        }
        /// <summary>
        /// Removing an entry shifts every later index down by one, so the whole image is quantized
        /// again rather than patched. The index must be below colors.Count.
        /// </summary>
        private void RemoveColorFromQuantisation(Byte index)
        {
            log.DebugFormat("Remove color ({0})", colors[index]);
            colors.RemoveAt(index);
            updateColors();
            QuantizeImage();
        }
        /// <summary>
        /// Areas are cleared because their contents belong to the old palette. The image is
        /// quantized from scratch, and gaps are repaired in at most colors.Count rounds, as in the
        /// ReQuant branch.
        /// </summary>
        private void QuantizeImage()
        {
            rqAreas.Clear();
            SimpleQuantizer simpleQuantizer = new SimpleQuantizer(pictureBox1.Image);
            simpleQuantizer.Palette = colors;
            simpleQuantizer.Quantize();
            byteMatrix = simpleQuantizer.DestMatrix;
            SimpleGapFinder simpleGapFinder = new SimpleGapFinder();
            for (int i = 0; i < colors.Count; i++)
            {
                int remainingGaps = simpleGapFinder.FindGaps(byteMatrix);
                if (remainingGaps > 0)
                {
                    simpleQuantizer.ReQuantize(simpleGapFinder.GapList);
                }
                else
                {
                    break;
                }
            }
            CreateDestImage();
        }
        /// <summary>
        /// Rebuilds the indexed bitmap by writing one byte per pixel at offset y * Stride + x,
        /// because rows are padded. With Stride 12, pixel (3, 2) lands at byte 27. The palette is
        /// fetched, changed and assigned back, because the Palette property returns a copy. Entries
        /// past colors.Count keep their default values.
        /// </summary>
        private void CreateDestImage()
        {
            bitmapDest?.Dispose();
            bitmapDest = new Bitmap(pictureBox1.Image.Width, pictureBox1.Image.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Imaging.BitmapData bitmapData = bitmapDest.LockBits(new System.Drawing.Rectangle(0, 0, pictureBox1.Image.Width, pictureBox1.Image.Height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            IntPtr ptr = bitmapData.Scan0;
            for (int y = 0; y < pictureBox1.Image.Height; y++)
            {
                for (int x = 0; x < pictureBox1.Image.Width; x++)
                {
                    System.Runtime.InteropServices.Marshal.WriteByte(ptr, y * bitmapData.Stride + x, byteMatrix[x, y]);
                }
            }
            bitmapDest.UnlockBits(bitmapData);
            System.Drawing.Imaging.ColorPalette palette = bitmapDest.Palette;
            for (int i = 0; i < colors.Count; i++)
            {
                palette.Entries[i] = colors[i];
            }
            bitmapDest.Palette = palette;
            pictureBox2.Image = bitmapDest;
            pictureBox2.Invalidate();
        }
        /// <summary>
        /// Enables and colors a button for each palette entry; buttons beyond the palette are
        /// disabled and take the form's background. Labels turn white when the channel average is
        /// below 128, so (100, 100, 100) averages 100 and gets white text.
        /// </summary>
        void updateColors()
        {
            for (int i = 0; i < 16; i++)
            {
                if (i < colors.Count)
                {
                    buttonColor[i].BackColor = colors[i];
                    if (((int)colors[i].R + (int)colors[i].G + (int)colors[i].B) / 3 < 128) buttonColor[i].ForeColor = Color.White;
                    else buttonColor[i].ForeColor = Color.Black;
                    buttonColor[i].Enabled = true;
                }
                else
                {
                    buttonColor[i].BackColor = this.BackColor;
                    buttonColor[i].Enabled = false;
                }
            }
        }
        /// <summary>
        /// KeyPreview lets the form see keys before the focused control. Z and U act only with
        /// Control held. The single letters act whatever modifiers are held, and each one redraws
        /// pictureBox1.
        /// </summary>
        void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Z && Control.ModifierKeys == Keys.Control)
            {
                graph.Undo();
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.U)
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    if (byteMatrix != null && bakByteMatrix != null)
                    {
                        // byteMatrix now refers to the same object as the backup, until the next
                        // edit clones it again.
                        byteMatrix = bakByteMatrix;
                    }
                    if (bakRqAreas != null)
                    {
                        rqAreas = bakRqAreas;
                    }
                    if (byteMatrix != null)
                        CreateDestImage();
                    pictureBox2.Invalidate();
                }
            }
            else if (e.KeyCode == Keys.A)
            {
                graph.AddPointBetweenTwoSelectedPoints();
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.D)
            {
                graph.DeleteSelectedPoints();
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.M)
            {
                graph.MergeSelectedPoints();
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.P)
            {
                toolStripButtonMakePike_Click(this, new EventArgs());
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.C)
            {
                toolStripButtonCreateCircle_Click(this, new EventArgs());
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.S)
            {
                graph.SelectAllPointsBetweenTwoPoints();
                pictureBox1.Invalidate();
            }
            else if (e.KeyCode == Keys.L)
            {
                graph.PutPointsOnLine();
                pictureBox1.Invalidate();
            }
        }
        /// <summary>
        /// Wired to MouseDown on every color button. The left button makes the button's color the
        /// drawing color. Any other button removes that palette entry, unless Fixed is checked, and
        /// resets the drawing color to index 0, because the old index may now name another color or
        /// none.
        /// </summary>
        void buttonColor0_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Button actButton = (Button)sender;
            Byte colIndex = (byte)buttonColor.IndexOf(actButton);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                buttonColorAkt.BackColor = actButton.BackColor;
                drawColorIndex = colIndex;
            }
            else
            {
                if (!checkBoxFixed.Checked)
                {
                    RemoveColorFromQuantisation(colIndex);
                    buttonColorAkt.BackColor = buttonColor[0].BackColor;
                    drawColorIndex = 0;
                }
            }
        }
        /// <summary>
        /// While a color button has focus, digit keys append to its code text. Backspace removes
        /// the last character, and on empty text it restores the palette index as the text, so
        /// buttonColorC goes back to "12".
        /// </summary>
        private void buttonColor1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            Button actButton = (Button)sender;
            if (!actButton.Focused) return;
            Byte colIndex = (byte)buttonColor.IndexOf(actButton);
            if (e.KeyCode == Keys.D0 || e.KeyCode == Keys.NumPad0) actButton.Text += 0;
            else if (e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1) actButton.Text += 1;
            else if (e.KeyCode == Keys.D2 || e.KeyCode == Keys.NumPad2) actButton.Text += 2;
            else if (e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3) actButton.Text += 3;
            else if (e.KeyCode == Keys.D4 || e.KeyCode == Keys.NumPad4) actButton.Text += 4;
            else if (e.KeyCode == Keys.D5 || e.KeyCode == Keys.NumPad5) actButton.Text += 5;
            else if (e.KeyCode == Keys.D6 || e.KeyCode == Keys.NumPad6) actButton.Text += 6;
            else if (e.KeyCode == Keys.D7 || e.KeyCode == Keys.NumPad7) actButton.Text += 7;
            else if (e.KeyCode == Keys.D8 || e.KeyCode == Keys.NumPad8) actButton.Text += 8;
            else if (e.KeyCode == Keys.D9 || e.KeyCode == Keys.NumPad9) actButton.Text += 9;
            else if (e.KeyCode == Keys.Back)
            {
                if (actButton.Text.Length == 0) actButton.Text = colIndex.ToString();
                else actButton.Text = actButton.Text.Substring(0, actButton.Text.Length - 1);
            }

            
        }
        /// <summary>
        /// Replaces the graph with one traced from byteMatrix, then enables triangle creation.
        /// </summary>
        void toolStripButtonFindPaths_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Find paths", new object[0]);
            SimplePathFinder simpleEdgeFinder = new SimplePathFinder();
            graph = simpleEdgeFinder.CreateGraph(byteMatrix);
            toolStripButtonCreateTriangles.Enabled = true;
            pictureBox1.Invalidate();
        }
        /// <summary>
        /// Without a loaded template, a default one sized to the image is created before
        /// triangulating.
        /// </summary>
        void toolStripButtonCreateTriangles_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Create triangles", new object[0]);
            if (!template.IsSet)
            {
                template.CreateDefaultTemplate(pictureBox1.Image.Width, pictureBox1.Image.Height);
            }
            createTriangles();
        }
        /// <summary>
        /// Marking the wheel event handled stops the panel from scrolling, so the wheel only zooms.
        /// A positive delta zooms in and any other value zooms out.
        /// </summary>
        void pictureBox1_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
            if (e.Delta > 0)
            {
                toolStripButtonZoomIn_Click(sender, e);
            }
            else
            {
                toolStripButtonZoomOut_Click(sender, e);
            }
        }

        /// <summary>
        /// Each step adds 0.1 to scale and resizes both picture boxes and both panels' scroll areas
        /// to image size times scale, so a 200-pixel-wide image at 1.3 becomes 260 wide. Any
        /// exception is swallowed.
        /// </summary>
        void toolStripButtonZoomIn_Click(object sender, EventArgs e)
        {
            try
            {
                MouseEventArgs mouseArgs = e as MouseEventArgs;
                if (mouseArgs != null)
                    System.Console.WriteLine(mouseArgs.X + " " + mouseArgs.Y + " " +
                        splitContainer1.Panel1.HorizontalScroll.Value + " " + splitContainer1.Panel1.VerticalScroll.Value);
                scale += 0.1;
                pictureBox1.Width = (int)(pictureBox1.Image.Width * scale);
                pictureBox1.Height = (int)(pictureBox1.Image.Height * scale);
                splitContainer1.Panel1.AutoScrollMinSize = new Size((int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));
                pictureBox2.Width = (int)(pictureBox1.Image.Width * scale);
                pictureBox2.Height = (int)(pictureBox1.Image.Height * scale);
                splitContainer1.Panel2.AutoScrollMinSize = new Size((int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));
                pictureBox1.Invalidate();
                pictureBox2.Invalidate();
            }
            catch(Exception){}
        }
        /// <summary>
        /// Each step removes 0.1, clamped at 1.0, and the views are resized in the same way as when
        /// zooming in.
        /// </summary>
        void toolStripButtonZoomOut_Click(object sender, EventArgs e)
        {
            try
            {
                scale -= 0.1;
                if (scale < 1.0) scale = 1.0;
                pictureBox1.Width = (int)(pictureBox1.Image.Width * scale);
                pictureBox1.Height = (int)(pictureBox1.Image.Height * scale);
                splitContainer1.Panel1.AutoScrollMinSize = new Size((int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));
                pictureBox2.Width = (int)(pictureBox1.Image.Width * scale);
                pictureBox2.Height = (int)(pictureBox1.Image.Height * scale);
                splitContainer1.Panel2.AutoScrollMinSize = new Size((int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));
                pictureBox1.Invalidate();
                pictureBox2.Invalidate();
            }
            catch (Exception) { }
        }
        void toolStripButtonMergePoints_Click(object sender, EventArgs e)
        {
            graph.MergeSelectedPoints();
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// The circle argument comes from the toolbar text box, which starts at "-1". int.Parse
        /// throws on any non-integer text.
        /// </summary>
        void toolStripButtonCreateCircle_Click(object sender, EventArgs e)
        {
            graph.CreateCircle(int.Parse(toolStripTextBox1.Text));
            pictureBox1.Invalidate();
        }

        void toolStripButtonFit_Click(object sender, EventArgs e)
        {
            graph.Fit();
            pictureBox1.Invalidate();
        }

        void toolStripButtonMakeSmoother_Click(object sender, EventArgs e)
        {
            graph.MakeSmoother();
            pictureBox1.Invalidate();
        }

        void toolStripButtonPutPointsOnLine_Click(object sender, EventArgs e)
        {
            graph.PutPointsOnLine();
            pictureBox1.Invalidate();
        }

        void toolStripButtonMakePike_Click(object sender, EventArgs e)
        {
            graph.MakePike();
            pictureBox1.Invalidate();
        }

        void toolStripButtonPutPointsOnCircle_Click(object sender, EventArgs e)
        {
            graph.PutPointsOnCircle();
            pictureBox1.Invalidate();
        }
        /// <summary>
        /// Builds a new triangulator over the current template and graph, triangulates at the image
        /// size, then asks where to save the result.
        /// </summary>
        void createTriangles()
        {
            Triangulator = new Img4Dat.Triangulator.SimpleTriangulator();
            Triangulator.Template = template;
            Triangulator.Graph = graph;
            List<Triangle> triangles = Triangulator.Triangulate(pictureBox1.Image.Width, pictureBox1.Image.Height);
            pictureBox1.Invalidate();
            SaveTriangles(triangles);
        }
        /// <summary>
        /// Nearest-neighbour interpolation keeps zoomed pixels as sharp blocks. The image is drawn
        /// first, then the selection rectangle, then the graph and template on top.
        /// </summary>
        void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            if (pictureBox1.Image != null) gr.DrawImage(pictureBox1.Image,0,0,(int)(pictureBox1.Image.Width * scale), (int)(pictureBox1.Image.Height * scale));
            if (pictureBox1.Image != null)
            {
                if (!Rect.IsEmpty)
                {
                    e.Graphics.FillRectangle(selectionBrush, Rect);
                }
            }
            paint(gr);
        }
        /// <summary>
        /// Draws the indexed result at the same scale as the source, so both panes stay
        /// pixel-aligned.
        /// </summary>
        void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            if (bitmapDest == null) return;
            Graphics gr = e.Graphics;
            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            gr.DrawImage(bitmapDest, 0, 0, (int)(bitmapDest.Width * scale), (int)(bitmapDest.Height * scale));
        }
        /// <summary>
        /// The template is drawn after the graph, so it lies on top of it.
        /// </summary>
        void paint(Graphics gr)
        {
            graph.Paint(gr, scale);
            if (template.IsSet)
            {
                template.Paint(gr, scale);
            }
        }

        /// <summary>
        /// Arrow keys are caught here, before focused controls use them for navigation. Each press
        /// moves the selection by 1 / scale, so at scale 2 a press moves it 0.5. Returning true
        /// marks the key as consumed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Left)
            {
                graph.MoveSelectionHorizontal(-1.0 / scale);
                pictureBox1.Invalidate();
                return true;
            }
            else if (keyData == Keys.Right)
            {
                graph.MoveSelectionHorizontal(1.0 / scale);
                pictureBox1.Invalidate();
                return true;
            }
            else if (keyData == Keys.Down)
            {
                graph.MoveSelectionVertical(1.0 / scale);
                pictureBox1.Invalidate();
                return true;
            }
            else if (keyData == Keys.Up)
            {
                graph.MoveSelectionVertical(-1.0 / scale);
                pictureBox1.Invalidate();
                return true;
            }
            else return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Each template point is recomputed from its original ox as ox * templateScaleX + offsetX,
        /// so repeated changes don't accumulate. For example, ox 10, scale 2 and offset 5 give X
        /// 25.
        /// </summary>
        void offsetXUpDown_ValueChanged(object sender, EventArgs e)
        {
            offsetX = (float)offsetXUpDown.Value;
            foreach (Point point in template.Points)
            {
                point.X = point.ox * templateScaleX + offsetX;
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Same rule on Y, using oy, templateScaleY and offsetY.
        /// </summary>
        void offsetYUpDown_ValueChanged(object sender, EventArgs e)
        {
            offsetY = (float)offsetYUpDown.Value;
            foreach (Point point in template.Points)
            {
                point.Y = point.oy * templateScaleY + offsetY;
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Rescales X from the original ox, keeping the current offset.
        /// </summary>
        void scaleXUpDown_ValueChanged(object sender, EventArgs e)
        {
            templateScaleX = (float)scaleXUpDown.Value;
            foreach (Point point in template.Points)
            {
                point.X = point.ox * templateScaleX + offsetX;
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Rescales Y from the original oy, keeping the current offset.
        /// </summary>
        void scaleYUpDown_ValueChanged(object sender, EventArgs e)
        {
            templateScaleY = (float)scaleYUpDown.Value;
            foreach (Point point in template.Points)
            {
                point.Y = point.oy * templateScaleY + offsetY;
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// The title shows the assembly version, and start-up is logged with it.
        /// </summary>
        void MainForm_Load(object sender, EventArgs e)
        {
            this.Text = "Img4Dat (beta) " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            log.Info(this.Text + " started");
        }
        /// <summary>
        /// Persists the settings, including the last used folder, when the form closes.
        /// </summary>
        void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            settings.WriteSettingsFile();
        }

        /// <summary>
        /// Setting the up-down values fires their ValueChanged handlers, which update the scale and
        /// offset fields. Offsets move to the image centre, so a 300 by 200 image gives 150 and
        /// 100.
        /// </summary>
        void clearTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            template.Clear();
            scaleXUpDown.Value = 1;
            scaleYUpDown.Value = 1;
            if (pictureBox1.Image != null)
            {
                offsetXUpDown.Value = pictureBox1.Image.Width / 2.0M;
                offsetYUpDown.Value = pictureBox1.Image.Height / 2.0M;
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Palette handlers read checkBoxFixed.Checked directly, so a change needs no action here.
        /// </summary>
        private void checkBoxFixed_CheckedChanged(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Giving pictureBox1 focus when the cursor rests on it lets its wheel handler receive
		/// wheel input for zooming.
		/// </summary>
		void MouseHover(object sender, EventArgs e)
		{
            if (pictureBox1.Focused) return;
			pictureBox1.Focus();
        }

    }
}
