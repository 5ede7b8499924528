namespace Img4Dat
{
    partial class MainForm
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveEdgesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadPathsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSVGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.templateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openTemplateToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.clearTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonFindPaths = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCreateCircle = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonFit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPutPointsOnCircle = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMakePike = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMakeSmoother = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCreateTriangles = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.colorPanel = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.buttonColor0 = new System.Windows.Forms.Button();
            this.buttonColor1 = new System.Windows.Forms.Button();
            this.buttonColor2 = new System.Windows.Forms.Button();
            this.buttonColor3 = new System.Windows.Forms.Button();
            this.buttonColor4 = new System.Windows.Forms.Button();
            this.buttonColor5 = new System.Windows.Forms.Button();
            this.buttonColor6 = new System.Windows.Forms.Button();
            this.buttonColor7 = new System.Windows.Forms.Button();
            this.buttonColor8 = new System.Windows.Forms.Button();
            this.buttonColor9 = new System.Windows.Forms.Button();
            this.buttonColorA = new System.Windows.Forms.Button();
            this.buttonColorB = new System.Windows.Forms.Button();
            this.buttonColorC = new System.Windows.Forms.Button();
            this.buttonColorD = new System.Windows.Forms.Button();
            this.buttonColorE = new System.Windows.Forms.Button();
            this.buttonColorF = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonColorAkt = new System.Windows.Forms.Button();
            this.radioButtonPaint = new System.Windows.Forms.RadioButton();
            this.radioButtonFill = new System.Windows.Forms.RadioButton();
            this.offsetXUpDown = new System.Windows.Forms.NumericUpDown();
            this.offsetYUpDown = new System.Windows.Forms.NumericUpDown();
            this.scaleXUpDown = new System.Windows.Forms.NumericUpDown();
            this.scaleYUpDown = new System.Windows.Forms.NumericUpDown();
            this.checkBoxFixed = new System.Windows.Forms.CheckBox();
            this.radioButtonReQuant = new System.Windows.Forms.RadioButton();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.offsetXUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.offsetYUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scaleXUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scaleYUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.templateToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(933, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveEdgesToolStripMenuItem,
            this.loadPathsToolStripMenuItem,
            this.openSVGToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.openToolStripMenuItem.Text = "Open Bitmap";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.OpenBitmap);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.saveToolStripMenuItem.Text = "Save Bitmap";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveBitmap);
            // 
            // saveEdgesToolStripMenuItem
            // 
            this.saveEdgesToolStripMenuItem.Name = "saveEdgesToolStripMenuItem";
            this.saveEdgesToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.saveEdgesToolStripMenuItem.Text = "Save Paths";
            this.saveEdgesToolStripMenuItem.Click += new System.EventHandler(this.SaveEdges);
            // 
            // loadPathsToolStripMenuItem
            // 
            this.loadPathsToolStripMenuItem.Name = "loadPathsToolStripMenuItem";
            this.loadPathsToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.loadPathsToolStripMenuItem.Text = "Load Paths";
            this.loadPathsToolStripMenuItem.Click += new System.EventHandler(this.LoadPaths);
            // 
            // openSVGToolStripMenuItem
            // 
            this.openSVGToolStripMenuItem.Enabled = false;
            this.openSVGToolStripMenuItem.Name = "openSVGToolStripMenuItem";
            this.openSVGToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.openSVGToolStripMenuItem.Text = "Open SVG";
            this.openSVGToolStripMenuItem.Click += new System.EventHandler(this.openSVGToolStripMenuItem_Click);
            // 
            // templateToolStripMenuItem
            // 
            this.templateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openTemplateToolStripMenuItem1,
            this.clearTemplateToolStripMenuItem});
            this.templateToolStripMenuItem.Name = "templateToolStripMenuItem";
            this.templateToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.templateToolStripMenuItem.Text = "Template";
            // 
            // openTemplateToolStripMenuItem1
            // 
            this.openTemplateToolStripMenuItem1.Name = "openTemplateToolStripMenuItem1";
            this.openTemplateToolStripMenuItem1.Size = new System.Drawing.Size(157, 22);
            this.openTemplateToolStripMenuItem1.Text = "Load Template";
            this.openTemplateToolStripMenuItem1.Click += new System.EventHandler(this.OpenTemplate);
            // 
            // clearTemplateToolStripMenuItem
            // 
            this.clearTemplateToolStripMenuItem.Name = "clearTemplateToolStripMenuItem";
            this.clearTemplateToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.clearTemplateToolStripMenuItem.Text = "Clear Template";
            this.clearTemplateToolStripMenuItem.Click += new System.EventHandler(this.clearTemplateToolStripMenuItem_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonZoomIn,
            this.toolStripButtonZoomOut,
            this.toolStripSeparator1,
            this.toolStripButtonFindPaths,
            this.toolStripButtonCreateCircle,
            this.toolStripTextBox1,
            this.toolStripButtonFit,
            this.toolStripButton1,
            this.toolStripButtonPutPointsOnCircle,
            this.toolStripButtonMakePike,
            this.toolStripButtonMakeSmoother,
            this.toolStripButton2,
            this.toolStripButtonCreateTriangles});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(933, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonZoomIn
            // 
            this.toolStripButtonZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZoomIn.Image")));
            this.toolStripButtonZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonZoomIn.Name = "toolStripButtonZoomIn";
            this.toolStripButtonZoomIn.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonZoomIn.Text = "+";
            this.toolStripButtonZoomIn.Click += new System.EventHandler(this.toolStripButtonZoomIn_Click);
            // 
            // toolStripButtonZoomOut
            // 
            this.toolStripButtonZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZoomOut.Image")));
            this.toolStripButtonZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonZoomOut.Name = "toolStripButtonZoomOut";
            this.toolStripButtonZoomOut.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonZoomOut.Text = "-";
            this.toolStripButtonZoomOut.Click += new System.EventHandler(this.toolStripButtonZoomOut_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonFindPaths
            // 
            this.toolStripButtonFindPaths.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonFindPaths.Enabled = false;
            this.toolStripButtonFindPaths.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFindPaths.Image")));
            this.toolStripButtonFindPaths.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFindPaths.Name = "toolStripButtonFindPaths";
            this.toolStripButtonFindPaths.Size = new System.Drawing.Size(58, 22);
            this.toolStripButtonFindPaths.Text = "FindPaths";
            this.toolStripButtonFindPaths.Click += new System.EventHandler(this.toolStripButtonFindPaths_Click);
            // 
            // toolStripButtonCreateCircle
            // 
            this.toolStripButtonCreateCircle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonCreateCircle.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCreateCircle.Image")));
            this.toolStripButtonCreateCircle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCreateCircle.Name = "toolStripButtonCreateCircle";
            this.toolStripButtonCreateCircle.Size = new System.Drawing.Size(112, 22);
            this.toolStripButtonCreateCircle.Text = "CreateCircleSegment";
            this.toolStripButtonCreateCircle.Click += new System.EventHandler(this.toolStripButtonCreateCircle_Click);
            // 
            // toolStripTextBox1
            // 
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            this.toolStripTextBox1.Size = new System.Drawing.Size(25, 25);
            this.toolStripTextBox1.Text = "-1";
            this.toolStripTextBox1.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // toolStripButtonFit
            // 
            this.toolStripButtonFit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonFit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFit.Name = "toolStripButtonFit";
            this.toolStripButtonFit.Size = new System.Drawing.Size(73, 22);
            this.toolStripButtonFit.Text = "CreateBezier";
            this.toolStripButtonFit.Click += new System.EventHandler(this.toolStripButtonFit_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(89, 22);
            this.toolStripButton1.Text = "PutPointsOnLine";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButtonPutPointsOnLine_Click);
            // 
            // toolStripButtonPutPointsOnCircle
            // 
            this.toolStripButtonPutPointsOnCircle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonPutPointsOnCircle.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPutPointsOnCircle.Image")));
            this.toolStripButtonPutPointsOnCircle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPutPointsOnCircle.Name = "toolStripButtonPutPointsOnCircle";
            this.toolStripButtonPutPointsOnCircle.Size = new System.Drawing.Size(96, 22);
            this.toolStripButtonPutPointsOnCircle.Text = "PutPointsOnCircle";
            this.toolStripButtonPutPointsOnCircle.Click += new System.EventHandler(this.toolStripButtonPutPointsOnCircle_Click);
            // 
            // toolStripButtonMakePike
            // 
            this.toolStripButtonMakePike.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonMakePike.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonMakePike.Image")));
            this.toolStripButtonMakePike.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMakePike.Name = "toolStripButtonMakePike";
            this.toolStripButtonMakePike.Size = new System.Drawing.Size(55, 22);
            this.toolStripButtonMakePike.Text = "MakePike";
            this.toolStripButtonMakePike.Click += new System.EventHandler(this.toolStripButtonMakePike_Click);
            // 
            // toolStripButtonMakeSmoother
            // 
            this.toolStripButtonMakeSmoother.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonMakeSmoother.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonMakeSmoother.Image")));
            this.toolStripButtonMakeSmoother.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMakeSmoother.Name = "toolStripButtonMakeSmoother";
            this.toolStripButtonMakeSmoother.Size = new System.Drawing.Size(82, 22);
            this.toolStripButtonMakeSmoother.Text = "MakeSmoother";
            this.toolStripButtonMakeSmoother.Click += new System.EventHandler(this.toolStripButtonMakeSmoother_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(70, 22);
            this.toolStripButton2.Text = "MergePoints";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButtonMergePoints_Click);
            // 
            // toolStripButtonCreateTriangles
            // 
            this.toolStripButtonCreateTriangles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonCreateTriangles.Enabled = false;
            this.toolStripButtonCreateTriangles.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCreateTriangles.Image")));
            this.toolStripButtonCreateTriangles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCreateTriangles.Name = "toolStripButtonCreateTriangles";
            this.toolStripButtonCreateTriangles.Size = new System.Drawing.Size(85, 22);
            this.toolStripButtonCreateTriangles.Text = "createTriangles";
            this.toolStripButtonCreateTriangles.Click += new System.EventHandler(this.toolStripButtonCreateTriangles_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.colorPanel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 632);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(933, 22);
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // colorPanel
            // 
            this.colorPanel.Name = "colorPanel";
            this.colorPanel.Size = new System.Drawing.Size(0, 17);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(12, 52);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pictureBox2);
            this.splitContainer1.Size = new System.Drawing.Size(909, 495);
            this.splitContainer1.SplitterDistance = 458;
            this.splitContainer1.TabIndex = 7;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(0, 0);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MouseClick);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            this.pictureBox1.MouseHover += new System.EventHandler(this.MouseHover);
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUp);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(3, 3);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(0, 0);
            this.pictureBox2.TabIndex = 3;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
            this.pictureBox2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MouseClick);
            this.pictureBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
            // 
            // buttonColor0
            // 
            this.buttonColor0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor0.Location = new System.Drawing.Point(575, 576);
            this.buttonColor0.Name = "buttonColor0";
            this.buttonColor0.Size = new System.Drawing.Size(38, 20);
            this.buttonColor0.TabIndex = 13;
            this.buttonColor0.Text = "16";
            this.buttonColor0.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            // 
            // buttonColor1
            // 
            this.buttonColor1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor1.Location = new System.Drawing.Point(619, 576);
            this.buttonColor1.Name = "buttonColor1";
            this.buttonColor1.Size = new System.Drawing.Size(38, 20);
            this.buttonColor1.TabIndex = 14;
            this.buttonColor1.Text = "1";
            this.buttonColor1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor2
            // 
            this.buttonColor2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor2.Location = new System.Drawing.Point(663, 576);
            this.buttonColor2.Name = "buttonColor2";
            this.buttonColor2.Size = new System.Drawing.Size(38, 20);
            this.buttonColor2.TabIndex = 15;
            this.buttonColor2.Text = "2";
            this.buttonColor2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor3
            // 
            this.buttonColor3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor3.Location = new System.Drawing.Point(707, 576);
            this.buttonColor3.Name = "buttonColor3";
            this.buttonColor3.Size = new System.Drawing.Size(38, 20);
            this.buttonColor3.TabIndex = 16;
            this.buttonColor3.Text = "3";
            this.buttonColor3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor4
            // 
            this.buttonColor4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor4.Location = new System.Drawing.Point(751, 575);
            this.buttonColor4.Name = "buttonColor4";
            this.buttonColor4.Size = new System.Drawing.Size(38, 20);
            this.buttonColor4.TabIndex = 17;
            this.buttonColor4.Text = "4";
            this.buttonColor4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor5
            // 
            this.buttonColor5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor5.Location = new System.Drawing.Point(795, 575);
            this.buttonColor5.Name = "buttonColor5";
            this.buttonColor5.Size = new System.Drawing.Size(38, 20);
            this.buttonColor5.TabIndex = 18;
            this.buttonColor5.Text = "5";
            this.buttonColor5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor6
            // 
            this.buttonColor6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor6.Location = new System.Drawing.Point(839, 575);
            this.buttonColor6.Name = "buttonColor6";
            this.buttonColor6.Size = new System.Drawing.Size(38, 20);
            this.buttonColor6.TabIndex = 18;
            this.buttonColor6.Text = "6";
            this.buttonColor6.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor7
            // 
            this.buttonColor7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor7.Location = new System.Drawing.Point(883, 576);
            this.buttonColor7.Name = "buttonColor7";
            this.buttonColor7.Size = new System.Drawing.Size(38, 20);
            this.buttonColor7.TabIndex = 18;
            this.buttonColor7.Text = "7";
            this.buttonColor7.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor8
            // 
            this.buttonColor8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor8.Location = new System.Drawing.Point(575, 598);
            this.buttonColor8.Name = "buttonColor8";
            this.buttonColor8.Size = new System.Drawing.Size(38, 20);
            this.buttonColor8.TabIndex = 18;
            this.buttonColor8.Text = "8";
            this.buttonColor8.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColor9
            // 
            this.buttonColor9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColor9.Location = new System.Drawing.Point(619, 598);
            this.buttonColor9.Name = "buttonColor9";
            this.buttonColor9.Size = new System.Drawing.Size(38, 20);
            this.buttonColor9.TabIndex = 18;
            this.buttonColor9.Text = "9";
            this.buttonColor9.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColor9.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColorA
            // 
            this.buttonColorA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColorA.Location = new System.Drawing.Point(663, 598);
            this.buttonColorA.Name = "buttonColorA";
            this.buttonColorA.Size = new System.Drawing.Size(38, 20);
            this.buttonColorA.TabIndex = 18;
            this.buttonColorA.Text = "10";
            this.buttonColorA.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColorA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColorB
            // 
            this.buttonColorB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColorB.Location = new System.Drawing.Point(707, 598);
            this.buttonColorB.Name = "buttonColorB";
            this.buttonColorB.Size = new System.Drawing.Size(38, 20);
            this.buttonColorB.TabIndex = 18;
            this.buttonColorB.Text = "11";
            this.buttonColorB.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColorB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColorC
            // 
            this.buttonColorC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColorC.Location = new System.Drawing.Point(751, 598);
            this.buttonColorC.Name = "buttonColorC";
            this.buttonColorC.Size = new System.Drawing.Size(38, 20);
            this.buttonColorC.TabIndex = 18;
            this.buttonColorC.Text = "12";
            this.buttonColorC.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColorC.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColorD
            // 
            this.buttonColorD.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColorD.Location = new System.Drawing.Point(795, 598);
            this.buttonColorD.Name = "buttonColorD";
            this.buttonColorD.Size = new System.Drawing.Size(38, 20);
            this.buttonColorD.TabIndex = 18;
            this.buttonColorD.Text = "13";
            this.buttonColorD.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColorD.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColorE
            // 
            this.buttonColorE.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColorE.Location = new System.Drawing.Point(839, 598);
            this.buttonColorE.Name = "buttonColorE";
            this.buttonColorE.Size = new System.Drawing.Size(38, 20);
            this.buttonColorE.TabIndex = 18;
            this.buttonColorE.Text = "14";
            this.buttonColorE.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColorE.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // buttonColorF
            // 
            this.buttonColorF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonColorF.Location = new System.Drawing.Point(883, 598);
            this.buttonColorF.Name = "buttonColorF";
            this.buttonColorF.Size = new System.Drawing.Size(38, 20);
            this.buttonColorF.TabIndex = 18;
            this.buttonColorF.Text = "15";
            this.buttonColorF.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonColor0_MouseClick);
            this.buttonColorF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonColor1_KeyDown);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.buttonColorAkt);
            this.panel1.Location = new System.Drawing.Point(531, 576);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(38, 38);
            this.panel1.TabIndex = 19;
            // 
            // buttonColorAkt
            // 
            this.buttonColorAkt.Enabled = false;
            this.buttonColorAkt.Location = new System.Drawing.Point(3, 3);
            this.buttonColorAkt.Name = "buttonColorAkt";
            this.buttonColorAkt.Size = new System.Drawing.Size(16, 16);
            this.buttonColorAkt.TabIndex = 0;
            this.buttonColorAkt.UseVisualStyleBackColor = true;
            // 
            // radioButtonPaint
            // 
            this.radioButtonPaint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonPaint.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonPaint.Checked = true;
            this.radioButtonPaint.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonPaint.Image")));
            this.radioButtonPaint.Location = new System.Drawing.Point(443, 576);
            this.radioButtonPaint.Name = "radioButtonPaint";
            this.radioButtonPaint.Size = new System.Drawing.Size(38, 38);
            this.radioButtonPaint.TabIndex = 24;
            this.radioButtonPaint.TabStop = true;
            this.radioButtonPaint.UseVisualStyleBackColor = true;
            // 
            // radioButtonFill
            // 
            this.radioButtonFill.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonFill.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonFill.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonFill.Image")));
            this.radioButtonFill.Location = new System.Drawing.Point(487, 576);
            this.radioButtonFill.Name = "radioButtonFill";
            this.radioButtonFill.Size = new System.Drawing.Size(38, 38);
            this.radioButtonFill.TabIndex = 25;
            this.radioButtonFill.UseVisualStyleBackColor = true;
            // 
            // offsetXUpDown
            // 
            this.offsetXUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.offsetXUpDown.DecimalPlaces = 3;
            this.offsetXUpDown.Location = new System.Drawing.Point(68, 577);
            this.offsetXUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.offsetXUpDown.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.offsetXUpDown.Name = "offsetXUpDown";
            this.offsetXUpDown.Size = new System.Drawing.Size(72, 20);
            this.offsetXUpDown.TabIndex = 26;
            this.offsetXUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.offsetXUpDown.ValueChanged += new System.EventHandler(this.offsetXUpDown_ValueChanged);
            // 
            // offsetYUpDown
            // 
            this.offsetYUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.offsetYUpDown.DecimalPlaces = 3;
            this.offsetYUpDown.Location = new System.Drawing.Point(68, 604);
            this.offsetYUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.offsetYUpDown.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.offsetYUpDown.Name = "offsetYUpDown";
            this.offsetYUpDown.Size = new System.Drawing.Size(72, 20);
            this.offsetYUpDown.TabIndex = 27;
            this.offsetYUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.offsetYUpDown.ValueChanged += new System.EventHandler(this.offsetYUpDown_ValueChanged);
            // 
            // scaleXUpDown
            // 
            this.scaleXUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.scaleXUpDown.DecimalPlaces = 3;
            this.scaleXUpDown.Increment = new decimal(new int[] {
            125,
            0,
            0,
            196608});
            this.scaleXUpDown.Location = new System.Drawing.Point(198, 577);
            this.scaleXUpDown.Name = "scaleXUpDown";
            this.scaleXUpDown.Size = new System.Drawing.Size(69, 20);
            this.scaleXUpDown.TabIndex = 28;
            this.scaleXUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.scaleXUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.scaleXUpDown.ValueChanged += new System.EventHandler(this.scaleXUpDown_ValueChanged);
            // 
            // scaleYUpDown
            // 
            this.scaleYUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.scaleYUpDown.DecimalPlaces = 3;
            this.scaleYUpDown.Increment = new decimal(new int[] {
            125,
            0,
            0,
            196608});
            this.scaleYUpDown.Location = new System.Drawing.Point(198, 603);
            this.scaleYUpDown.Name = "scaleYUpDown";
            this.scaleYUpDown.Size = new System.Drawing.Size(69, 20);
            this.scaleYUpDown.TabIndex = 29;
            this.scaleYUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.scaleYUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.scaleYUpDown.ValueChanged += new System.EventHandler(this.scaleYUpDown_ValueChanged);
            // 
            // checkBoxFixed
            // 
            this.checkBoxFixed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxFixed.AutoSize = true;
            this.checkBoxFixed.Location = new System.Drawing.Point(575, 553);
            this.checkBoxFixed.Name = "checkBoxFixed";
            this.checkBoxFixed.Size = new System.Drawing.Size(51, 17);
            this.checkBoxFixed.TabIndex = 30;
            this.checkBoxFixed.Text = "Fixed";
            this.checkBoxFixed.UseVisualStyleBackColor = true;
            this.checkBoxFixed.CheckedChanged += new System.EventHandler(this.checkBoxFixed_CheckedChanged);
            // 
            // radioButtonReQuant
            // 
            this.radioButtonReQuant.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonReQuant.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonReQuant.AutoSize = true;
            this.radioButtonReQuant.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonReQuant.Image")));
            this.radioButtonReQuant.Location = new System.Drawing.Point(399, 575);
            this.radioButtonReQuant.Name = "radioButtonReQuant";
            this.radioButtonReQuant.Size = new System.Drawing.Size(38, 38);
            this.radioButtonReQuant.TabIndex = 31;
            this.radioButtonReQuant.TabStop = true;
            this.radioButtonReQuant.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(933, 654);
            this.Controls.Add(this.radioButtonReQuant);
            this.Controls.Add(this.checkBoxFixed);
            this.Controls.Add(this.buttonColor8);
            this.Controls.Add(this.buttonColor0);
            this.Controls.Add(this.scaleYUpDown);
            this.Controls.Add(this.scaleXUpDown);
            this.Controls.Add(this.offsetYUpDown);
            this.Controls.Add(this.offsetXUpDown);
            this.Controls.Add(this.radioButtonFill);
            this.Controls.Add(this.radioButtonPaint);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonColorF);
            this.Controls.Add(this.buttonColorE);
            this.Controls.Add(this.buttonColorD);
            this.Controls.Add(this.buttonColorC);
            this.Controls.Add(this.buttonColorB);
            this.Controls.Add(this.buttonColorA);
            this.Controls.Add(this.buttonColor9);
            this.Controls.Add(this.buttonColor7);
            this.Controls.Add(this.buttonColor6);
            this.Controls.Add(this.buttonColor5);
            this.Controls.Add(this.buttonColor4);
            this.Controls.Add(this.buttonColor3);
            this.Controls.Add(this.buttonColor2);
            this.Controls.Add(this.buttonColor1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "Img2LDraw";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.offsetXUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.offsetYUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scaleXUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scaleYUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomIn;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomOut;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel colorPanel;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonFindPaths;
        private System.Windows.Forms.ToolStripButton toolStripButtonCreateTriangles;
        private System.Windows.Forms.Button buttonColor0;
        private System.Windows.Forms.Button buttonColor1;
        private System.Windows.Forms.Button buttonColor2;
        private System.Windows.Forms.Button buttonColor3;
        private System.Windows.Forms.Button buttonColor4;
        private System.Windows.Forms.Button buttonColor5;
        private System.Windows.Forms.Button buttonColor6;
        private System.Windows.Forms.Button buttonColor7;
        private System.Windows.Forms.Button buttonColor8;
        private System.Windows.Forms.Button buttonColor9;
        private System.Windows.Forms.Button buttonColorA;
        private System.Windows.Forms.Button buttonColorB;
        private System.Windows.Forms.Button buttonColorC;
        private System.Windows.Forms.Button buttonColorD;
        private System.Windows.Forms.Button buttonColorE;
        private System.Windows.Forms.Button buttonColorF;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonColorAkt;
        private System.Windows.Forms.RadioButton radioButtonPaint;
        private System.Windows.Forms.RadioButton radioButtonFill;
        private System.Windows.Forms.ToolStripMenuItem templateToolStripMenuItem;
        private System.Windows.Forms.NumericUpDown offsetXUpDown;
        private System.Windows.Forms.NumericUpDown offsetYUpDown;
        private System.Windows.Forms.NumericUpDown scaleXUpDown;
        private System.Windows.Forms.NumericUpDown scaleYUpDown;
        private System.Windows.Forms.ToolStripButton toolStripButtonCreateCircle;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
        private System.Windows.Forms.ToolStripButton toolStripButtonPutPointsOnCircle;
        private System.Windows.Forms.ToolStripButton toolStripButtonMakePike;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButtonMakeSmoother;
        private System.Windows.Forms.ToolStripMenuItem openTemplateToolStripMenuItem1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripMenuItem saveEdgesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearTemplateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openSVGToolStripMenuItem;
        private System.Windows.Forms.CheckBox checkBoxFixed;
        private System.Windows.Forms.ToolStripMenuItem loadPathsToolStripMenuItem;
        private System.Windows.Forms.RadioButton radioButtonReQuant;
        private System.Windows.Forms.ToolStripButton toolStripButtonFit;
    }
}
