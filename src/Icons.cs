/*
 * Draws each toolbar icon into a fresh transparent bitmap from vector shapes rather than scaling a
 * stored image. Both Create overloads lead to Create(icon, size), which scales the 24-unit viewbox
 * to the requested pixel size and then calls Draw. Draw picks the shapes for the AppIcon and
 * paints them through small helpers. Each helper builds its own pen or brush through MakePen or
 * SolidBrush and disposes it once the shape is drawn. The caller owns the returned bitmap and must
 * dispose it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Img4Dat
{
	/// <summary>
	/// The toolbar's icons, drawn from flat vector shapes rather than bitmaps, fresh at the size
	/// the toolbar asks for. Every icon sits on a 24×24 viewbox.
	/// </summary>
	internal static class Icons
	{
		private static readonly Color Ink = Color.FromArgb(59, 59, 59);
		private static readonly Color Accent = Color.FromArgb(0, 103, 192);
		private static readonly Color Muted = Color.FromArgb(154, 154, 154);
		private static readonly Color Danger = Color.FromArgb(196, 43, 28);

		/// <summary>
		/// The default pen width, in viewbox units, so it shrinks and grows with the icon: at 20
		/// pixels it is 1.6 × 20 / 24 ≈ 1.33 pixels.
		/// </summary>
		private const float Stroke = 1.6f;

		/// <summary>The icon size for this screen: 20 pixels at 100% scale.</summary>
		public static int DefaultSize { get; } = ScaleForScreen(20);

		public static Bitmap Create(AppIcon icon)
		{
			// DefaultSize is computed once, when the class is first used, so a later DPI change is
			// not picked up here.
			return Create(icon, DefaultSize);
		}

		/// <summary>
		/// Draws an icon at <paramref name="size"/> pixels, restated at that size rather than read
		/// from a bitmap scaled up.
		/// </summary>
		public static Bitmap Create(AppIcon icon, int size)
		{
			// Ownership passes to the caller; only the Graphics drawing on it is disposed here.
			Bitmap bitmap = new Bitmap(size, size);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				// A transparent background lets the toolbar's own colour show around the strokes.
				g.Clear(Color.Transparent);
				// ViewBox is a float, so this is float division: size 20 gives a factor of about
				// 0.833, and size 30 gives 1.25. It must come before Draw, because every
				// coordinate in Draw is in viewbox units.
				g.ScaleTransform(size / ViewBox, size / ViewBox);
				Draw(g, icon);
			}
			return bitmap;
		}

		// The 24×24 viewbox every icon is drawn on.
		private const float ViewBox = 24f;

		/// <summary>
		/// The size at 100% scale, scaled to the screen's DPI; the size unchanged when the screen
		/// cannot be read.
		/// </summary>
		private static int ScaleForScreen(int size)
		{
			try
			{
				// A Graphics made from a zero window handle measures the screen, and it is
				// disposed right after the DPI is read.
				using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
				{
					// 96 DPI is 100% scale, so at 144 DPI a size of 20 becomes 20 × 144 / 96 = 30.
					return (int)Math.Round(size * screen.DpiX / 96f);
				}
			}
			catch (Exception)
			{
				// Any failure to read the screen leaves the icon at its 100% size instead of
				// stopping startup.
				return size;
			}
		}

		private static void Draw(Graphics g, AppIcon icon)
		{
			// Every coordinate below is on the 24×24 viewbox; the transform set in Create maps it
			// to pixels.
			switch (icon)
			{
				case AppIcon.OpenImage:
					Folder(g);
					break;

				case AppIcon.LoadGraph:
					// A folder holding a graph: its points and the lines between them.
					Folder(g);
					Lines(g, Accent, new PointF(8, 16), new PointF(12, 12), new PointF(16, 15));
					Dot(g, Accent, 8, 16, 1.3f);
					Dot(g, Accent, 12, 12, 1.3f);
					Dot(g, Accent, 16, 15, 1.3f);
					break;

				case AppIcon.SaveGraph:
					// A tray with something going into it: saving, not opening.
					Lines(g, Ink, new PointF(4, 15), new PointF(4, 20), new PointF(20, 20), new PointF(20, 15));
					// The vertical stroke and the chevron below it form an arrow pointing down
					// into the tray.
					Line(g, Accent, 12, 3, 12, 14);
					Lines(g, Accent, new PointF(8, 10), new PointF(12, 14), new PointF(16, 10));
					break;

				case AppIcon.FindPaths:
					// The path found through the points: what solving the graph produces.
					using (Pen edge = MakePen(Muted))
					{
						// GDI+ dash lengths are multiples of the pen width, so 1.25 × 1.6 gives
						// dashes and gaps of 2 viewbox units each.
						edge.DashPattern = new float[] { 1.25f, 1.25f };
						edge.DashCap = DashCap.Flat; // round caps would turn these dashes into dots
						// A staircase between the same two corners that the straight accent line
						// joins next.
						g.DrawLines(edge, new PointF[]
						{
							new PointF(4, 20), new PointF(4, 16), new PointF(8, 16),
							new PointF(8, 12), new PointF(12, 12), new PointF(12, 8),
							new PointF(16, 8), new PointF(16, 4), new PointF(20, 4)
						});
					}
					Line(g, Accent, 4, 20, 20, 4);
					Dot(g, Accent, 4, 20, Stroke);
					Dot(g, Accent, 20, 4, Stroke);
					break;

				case AppIcon.Template:
					Polygon(g, Ink, new PointF(8, 4), new PointF(16, 4), new PointF(20, 20), new PointF(4, 20));
					using (Pen frame = MakePen(Accent))
					{
						frame.DashPattern = new float[] { 1.25f, 1.25f };
						g.DrawRectangle(frame, 9, 9, 6, 6);
					}
					break;

				case AppIcon.Triangulate:
					Polygon(g, Ink, new PointF(3, 20), new PointF(12, 4), new PointF(21, 20));
					Line(g, Accent, 7.5f, 12, 16.5f, 12);
					Line(g, Accent, 12, 20, 7.5f, 12);
					Line(g, Accent, 12, 20, 16.5f, 12);
					break;

				case AppIcon.Undo:
					Lines(g, Ink, new PointF(9, 14), new PointF(4, 9), new PointF(9, 4));
					using (GraphicsPath r = new GraphicsPath())
					{
						r.AddLine(4, 9, 14, 9);
						// The arc's box is centred at (14, 15) with radius 6. Starting at 270° and
						// sweeping 180° runs from (14, 9) round the right side to (14, 21), so it
						// continues the line that ends at (14, 9).
						r.AddArc(8, 9, 12, 12, 270, 180);
						r.AddLine(14, 21, 11, 21);
						using (Pen rim = MakePen(Ink))
						{
							g.DrawPath(rim, r);
						}
					}
					break;

				case AppIcon.SelectPath:
					// A Bézier curve and the two points that shape it.
					using (GraphicsPath curve = new GraphicsPath())
					{
						curve.AddBezier(4, 18, 7, 10, 10, 20, 13, 12);
						curve.AddBezier(13, 12, 16, 4, 18, 8, 20, 6);
						using (Pen rim = MakePen(Accent, 2.2f))
						{
							g.DrawPath(rim, curve);
						}
					}
					Dot(g, Accent, 4, 18, 2f);
					Dot(g, Accent, 20, 6, 2f);
					break;

				case AppIcon.AddPoint:
					Line(g, Ink, 3, 17, 21, 17);
					Dot(g, Ink, 3.5f, 17, Stroke);
					Dot(g, Ink, 20.5f, 17, Stroke);
					Dot(g, Accent, 12, 17, 2.6f);
					Line(g, Accent, 12, 4, 12, 11);
					Line(g, Accent, 8.5f, 7.5f, 15.5f, 7.5f);
					break;

				case AppIcon.DeletePoints:
					Line(g, Ink, 3, 17, 8, 17);
					Line(g, Ink, 16, 17, 21, 17);
					Circle(g, Ink, 12, 17, 2.4f);
					Line(g, Danger, 8.5f, 4, 15.5f, 11);
					Line(g, Danger, 15.5f, 4, 8.5f, 11);
					break;

				case AppIcon.MergePoints:
					// Two points flowing into the one below.
					Dot(g, Ink, 4, 6, 1.8f);
					Dot(g, Ink, 20, 6, 1.8f);
					Line(g, Ink, 6, 8, 10.5f, 14);
					Line(g, Ink, 18, 8, 13.5f, 14);
					Dot(g, Accent, 12, 18, 2.8f);
					break;

				case AppIcon.PointsOnLine:
					Line(g, Accent, 3, 19, 21, 5);
					Dot(g, Ink, 3.5f, 18.6f, Stroke);
					Dot(g, Ink, 9.5f, 13.9f, Stroke);
					Dot(g, Ink, 15, 9.6f, Stroke);
					Dot(g, Ink, 20.5f, 5.4f, Stroke);
					break;

				case AppIcon.PointsOnCircle:
					Circle(g, Accent, 12, 12, 8);
					Dot(g, Ink, 12, 4, Stroke);
					Dot(g, Ink, 20, 12, Stroke);
					Dot(g, Ink, 6.3f, 17.7f, Stroke);
					Dot(g, Ink, 4, 12, Stroke);
					break;

				case AppIcon.CircularArc:
					using (Pen chord = MakePen(Muted))
					{
						chord.DashPattern = new float[] { 1.25f, 1.25f };
						g.DrawLine(chord, 4, 18, 20, 18);
					}
					using (Pen arc = MakePen(Accent))
					{
						// The box puts the centre at (12, 24) with radius 10. At 216.87° the
						// cosine is −0.8 and the sine is −0.6, giving (4, 18). The arc passes (12,
						// 14) at 270° and ends at 323.13°, which is (20, 18). So it runs through
						// all three dots drawn below.
						g.DrawArc(arc, 2f, 14f, 20f, 20f, 216.87f, 106.26f);
					}
					Dot(g, Ink, 4, 18, Stroke);
					Dot(g, Ink, 12, 14, Stroke);
					Dot(g, Ink, 20, 18, Stroke);
					break;

				case AppIcon.FitBezier:
					// Thin muted lines run from each end of the curve towards its control points.
					Line(g, Muted, 4, 19, 8, 8, 1f);
					Line(g, Muted, 20, 5, 16, 16, 1f);
					using (Pen curve = MakePen(Accent))
					{
						// The control points (6, 6) and (18, 18) make the curve swing out to
						// either side of the straight line between its ends.
						g.DrawBezier(curve, 4, 19, 6, 6, 18, 18, 20, 5);
					}
					Handle(g, 6.6f, 6.6f);
					Handle(g, 14.4f, 14.4f);
					break;

				case AppIcon.MakePeak:
					using (Pen top = MakePen(Muted))
					{
						top.DashPattern = new float[] { 1.25f, 1.25f };
						g.DrawLine(top, 9, 10, 15, 10);
					}
					Lines(g, Accent, new PointF(3, 19), new PointF(12, 5), new PointF(21, 19));
					Dot(g, Accent, 12, 5, 2f);
					break;

				case AppIcon.Pencil:
					Polygon(g, Ink, new PointF(4, 20), new PointF(5, 16), new PointF(16, 5), new PointF(19, 8), new PointF(8, 19));
					Line(g, Accent, 14, 7, 17, 10);
					break;

				case AppIcon.Fill:
					Polygon(g, Ink, new PointF(5, 11), new PointF(12, 4), new PointF(19, 11), new PointF(12, 18));
					Line(g, Ink, 5, 11, 19, 11);
					using (GraphicsPath raindrop = new GraphicsPath())
					using (SolidBrush accent = new SolidBrush(Accent))
					{
						raindrop.AddPolygon(new PointF[]
						{
							new PointF(18.6f, 18.2f), new PointF(20f, 14.5f), new PointF(21.4f, 18.2f)
						});
						g.FillPath(accent, raindrop);
						g.FillEllipse(accent, 18.4f, 16.6f, 3.2f, 3.2f);
					}
					break;

				case AppIcon.Requantize:
					using (Pen segment = MakePen(Ink))
					{
						g.DrawRectangle(segment, 7, 7, 10, 10);
					}
					using (Pen arrows = MakePen(Accent))
					{
						// A negative sweep runs the other way round the circle. The two arcs start
						// 180° apart, so they are opposite halves of one ring, and the polylines
						// below put arrowheads at their ends.
						g.DrawArc(arrows, 3.5f, 3.5f, 17f, 17f, -20f, -115f);
						g.DrawArc(arrows, 3.5f, 3.5f, 17f, 17f, 160f, -115f);
					}
					Lines(g, Accent, new PointF(20, 4), new PointF(20, 9), new PointF(15, 9));
					Lines(g, Accent, new PointF(4, 20), new PointF(4, 15), new PointF(9, 15));
					break;

				case AppIcon.LockPalette:
					// A padlock: its body and its shackle.
					using (Pen door = MakePen(Ink))
					{
						g.DrawRectangle(door, 5, 11, 14, 9);
						using (GraphicsPath latch = new GraphicsPath())
						{
							latch.AddLine(8, 11, 8, 8);
							// The 8-unit box with a 180° start and a 180° sweep draws the upper
							// half of the circle, from (8, 8) over the top to (16, 8).
							latch.AddArc(8, 4, 8, 8, 180, 180);
							g.DrawPath(door, latch);
						}
					}
					break;

				default:
					// An AppIcon value with no case here throws instead of giving back an empty
					// bitmap.
					throw new ArgumentOutOfRangeException("icon", icon, null);
			}
		}

		/// <summary>
		/// Round caps and joins soften the ends and corners of every stroke. The caller must
		/// dispose the pen it gets back.
		/// </summary>
		private static Pen MakePen(Color color, float width = Stroke)
		{
			return new Pen(color, width)
			{
				StartCap = LineCap.Round,
				EndCap = LineCap.Round,
				LineJoin = LineJoin.Round
			};
		}

		/// <summary>A folder outline with rounded corners and a tab at its top left.</summary>
		private static void Folder(Graphics g)
		{
			// Each corner is a 90° arc of a 4-unit box, so the corners have a radius of 2.
			// CloseFigure joins the last arc back to the first.
			using (GraphicsPath outline = new GraphicsPath())
			{
				outline.AddArc(3, 5, 4, 4, 180, 90);
				outline.AddLine(5, 5, 9, 5);
				outline.AddLine(9, 5, 11, 7);
				outline.AddLine(11, 7, 19, 7);
				outline.AddArc(17, 7, 4, 4, 270, 90);
				outline.AddArc(17, 15, 4, 4, 0, 90);
				outline.AddArc(3, 15, 4, 4, 90, 90);
				outline.CloseFigure();
				using (Pen ink = MakePen(Ink))
				{
					g.DrawPath(ink, outline);
				}
			}
		}

		private static void Line(Graphics g, Color color, float x1, float y1, float x2, float y2, float width = Stroke)
		{
			using (Pen pen = MakePen(color, width))
			{
				g.DrawLine(pen, x1, y1, x2, y2);
			}
		}

		private static void Lines(Graphics g, Color color, params PointF[] points)
		{
			Lines(g, color, Stroke, points);
		}

		private static void Lines(Graphics g, Color color, float width, params PointF[] points)
		{
			using (Pen pen = MakePen(color, width))
			{
				g.DrawLines(pen, points);
			}
		}

		private static void Polygon(Graphics g, Color color, params PointF[] points)
		{
			using (Pen pen = MakePen(color))
			{
				g.DrawPolygon(pen, points);
			}
		}

		private static void Circle(Graphics g, Color color, float cx, float cy, float r)
		{
			using (Pen pen = MakePen(color))
			{
				// Takes a centre and a radius and turns them into the bounding box that
				// DrawEllipse expects.
				g.DrawEllipse(pen, cx - r, cy - r, 2 * r, 2 * r);
			}
		}

		private static void Dot(Graphics g, Color color, float cx, float cy, float r)
		{
			using (SolidBrush brush = new SolidBrush(color))
			{
				// Filled rather than stroked, so r is the whole radius of the dot and no pen width
				// is added to it.
				g.FillEllipse(brush, cx - r, cy - r, 2 * r, 2 * r);
			}
		}

		/// <summary>A Bézier handle: a small white square with an outline.</summary>
		private static void Handle(Graphics g, float x, float y)
		{
			// x and y are the square's top-left corner, not its centre. The white fill comes first
			// so the outline is drawn over it.
			g.FillRectangle(Brushes.White, x, y, 3f, 3f);
			using (Pen pen = MakePen(Ink, 1f))
			{
				g.DrawRectangle(pen, x, y, 3f, 3f);
			}
		}
	}
}
