// Stand-in for ComponentOne's C1.C1Preview render objects (not served by any registry here):
// written from the calls in EVVONEX.cs only. Sizes are measured with System.Drawing, in inches
// inside, and answered in the document's DefaultUnit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;

namespace C1.C1Preview
{
	public class RenderObjectCollection : List<RenderObject>
	{
		private readonly RenderObject owner;
		internal RenderObjectCollection(RenderObject owner) { this.owner = owner; }
		public new void Add(RenderObject item) { item.Parent = owner; base.Add(item); }
		public new bool Remove(RenderObject item) { item.Parent = null; return base.Remove(item); }
	}

	public abstract class RenderObject
	{
		private Style style;
		internal C1PrintDocument Doc;
		internal Style ParentStyle;

		protected RenderObject() { style = NewStyle(); }
		private Style NewStyle() => new Style(() => ParentStyle ?? Parent?.Style ?? Document?.Style);

		public Style Style => style;
		public RenderObject Parent { get; internal set; }
		internal C1PrintDocument Document => Doc ?? Parent?.Document;

		internal Unit? x, y, width, height;
		public Unit X { get => x ?? (Unit)"Auto"; set => x = value; }
		public Unit Y { get => y ?? (Unit)"Auto"; set => y = value; }
		public Unit Width { get => width ?? (Unit)"Auto"; set => width = value; }
		public Unit Height { get => height ?? (Unit)"Auto"; set => height = value; }
		public bool Clip { get; set; }
		public LayoutChangeBase LayoutChangeBefore { get; set; }
		public VisibilityEnum Visibility { get; set; }
		public BreakEnum BreakAfter { get; set; }

		public virtual RenderObject Clone()
		{
			RenderObject copy = (RenderObject)MemberwiseClone();
			copy.style = copy.NewStyle();
			copy.style.AssignNonInheritedFrom(style);
			copy.Parent = null;
			return copy;
		}

		/// <summary>Measures the object in its document's unit; Auto takes the natural size.</summary>
		public SizeD CalcSize(Unit width, Unit height)
		{
			Measure m = new Measure(Document);
			double parent = Parent is RenderArea area && area.IsBody ? m.AreaWidth : m.PageWidth;
			double w = width.IsAuto ? BlockWidth(m, parent, false) : m.In(width, parent);
			double h = height.IsAuto ? BlockHeight(m, w) : m.In(height, 0);
			return new SizeD(m.Out(w), m.Out(h));
		}

		/// <summary>The width the object takes in a parent this wide: its own, its natural or the parent's.</summary>
		internal double BlockWidth(Measure m, double parent, bool fill)
		{
			if (width.HasValue && !width.Value.IsAuto) return m.In(width.Value, parent);
			return fill && FillsWidth ? parent : Math.Min(NaturalWidth(m, parent), Math.Max(parent, 0.01));
		}

		/// <summary>The height the object takes at this width: its own, or what its content needs.</summary>
		internal double BlockHeight(Measure m, double width) => height.HasValue && !height.Value.IsAuto ? m.In(height.Value, 0) : HeightAt(m, width);

		internal virtual bool FillsWidth => false;
		internal abstract double NaturalWidth(Measure m, double parent);
		internal abstract double HeightAt(Measure m, double width);
		internal abstract void Draw(Painter p, RectangleF r);
	}

	public class RenderEmpty : RenderObject
	{
		internal override double NaturalWidth(Measure m, double parent) => 0;
		internal override double HeightAt(Measure m, double width) => 0;
		internal override void Draw(Painter p, RectangleF r) { }
	}

	public class RenderText : RenderObject
	{
		public RenderText(string text) { Text = text; }
		public string Text { get; set; }
		internal virtual string PlainText => Text ?? "";
		internal override bool FillsWidth => true;

		internal override double NaturalWidth(Measure m, double parent) =>
			m.Text(PlainText, Style, float.MaxValue).Width + m.In(Style.Padding.Left, 0) + m.In(Style.Padding.Right, 0);

		internal override double HeightAt(Measure m, double width)
		{
			double pad = m.In(Style.Padding.Left, 0) + m.In(Style.Padding.Right, 0);
			double text = m.Text(PlainText, Style, Style.WordWrap ? (float)Math.Max(width - pad, 0.01) : float.MaxValue).Height;
			return text + m.In(Style.Padding.Top, 0) + m.In(Style.Padding.Bottom, 0);
		}

		internal override void Draw(Painter p, RectangleF r) => p.DrawText(this, PlainText, r);
	}

	/// <summary>Rich text: measured and drawn as its plain text in the object's style.</summary>
	public class RenderRichText : RenderText
	{
		public RenderRichText(string rtf) : base(rtf) { }
		/// <summary>
		/// Only the text survives here: RtfToText drops fonts, colours, sizes and pictures, and
		/// skips the font table, colour table, stylesheet, info and starred groups. ComponentOne's
		/// RenderRichText lays out and draws the formatted RTF instead.
		/// </summary>
		internal override string PlainText => RtfToText(Text ?? "");

		internal static string RtfToText(string rtf)
		{
			StringBuilder text = new StringBuilder();
			Stack<bool> skip = new Stack<bool>();
			bool skipping = false;
			for (int i = 0; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '{') { skip.Push(skipping); continue; }
				if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); continue; }
				if (c == '\\' && i + 1 < rtf.Length)
				{
					char n = rtf[i + 1];
					if (n == '\\' || n == '{' || n == '}') { if (!skipping) text.Append(n); i++; continue; }
					if (n == '\'' && i + 3 < rtf.Length) { if (!skipping) text.Append((char)Convert.ToInt32(rtf.Substring(i + 2, 2), 16)); i += 3; continue; }
					int j = i + 1;
					while (j < rtf.Length && char.IsLetter(rtf[j])) j++;
					string word = rtf.Substring(i + 1, j - i - 1);
					while (j < rtf.Length && (char.IsDigit(rtf[j]) || rtf[j] == '-')) j++;
					if (j < rtf.Length && rtf[j] == ' ') j++;
					if (word == "fonttbl" || word == "colortbl" || word == "stylesheet" || word == "info" || n == '*') skipping = true;
					else if (!skipping && (word == "par" || word == "line")) text.Append("\r\n");
					else if (!skipping && word == "tab") text.Append('\t');
					i = j - 1;
					continue;
				}
				if (!skipping && c != '\r' && c != '\n') text.Append(c);
			}
			return text.ToString().TrimEnd('\r', '\n');
		}
	}

	public class RenderImage : RenderObject
	{
		public RenderImage(Image image) { Image = image; }
		public Image Image { get; set; }
		internal override double NaturalWidth(Measure m, double parent) => Image.Width / (double)(Image.HorizontalResolution > 0 ? Image.HorizontalResolution : 96);
		internal override double HeightAt(Measure m, double width)
		{
			double natural = NaturalWidth(m, 0);
			double h = Image.Height / (double)(Image.VerticalResolution > 0 ? Image.VerticalResolution : 96);
			return natural > 0 ? h * width / natural : h;
		}
		internal override void Draw(Painter p, RectangleF r) => p.Graphics.DrawImage(Image, r);
	}

	/// <summary>A shape: its size is its own Width and Height.</summary>
	public abstract class RenderShapeBase : RenderObject
	{
		internal override double NaturalWidth(Measure m, double parent) => 0;
		internal override double HeightAt(Measure m, double w) => 0;
		internal LineDef LineOrStyle(LineDef line) => line ?? Style.ShapeLine;
	}

	public class RenderLine : RenderShapeBase
	{
		public RenderLine(Unit x1, Unit y1, Unit x2, Unit y2, LineDef line) { X1 = x1; Y1 = y1; X2 = x2; Y2 = y2; Line = line; }
		public Unit X1 { get; set; }
		public Unit Y1 { get; set; }
		public Unit X2 { get; set; }
		public Unit Y2 { get; set; }
		public LineDef Line { get; set; }
		internal override double NaturalWidth(Measure m, double parent) => Math.Abs(m.In(X2, 0) - m.In(X1, 0));
		internal override double HeightAt(Measure m, double w) => Math.Abs(m.In(Y2, 0) - m.In(Y1, 0));
		internal override void Draw(Painter p, RectangleF r)
		{
			float dx = (float)(p.M.In(X2, 0) - p.M.In(X1, 0)), dy = (float)(p.M.In(Y2, 0) - p.M.In(Y1, 0));
			using (Pen pen = p.Pen(Line)) p.Graphics.DrawLine(pen, r.X, r.Y, r.X + dx, r.Y + dy);
		}
	}

	public class RenderRectangle : RenderShapeBase
	{
		public RenderRectangle(Unit width, Unit height, LineDef line, Brush fill) { Width = width; Height = height; Line = line; Fill = fill; }
		public LineDef Line { get; set; }
		public Brush Fill { get; set; }
		internal override void Draw(Painter p, RectangleF r)
		{
			p.Fill(Fill, path => path.AddRectangle(r));
			using (Pen pen = p.Pen(Line)) p.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
		}
	}

	public class RenderEllipse : RenderRectangle
	{
		public RenderEllipse(Unit width, Unit height, LineDef line, Brush fill) : base(width, height, line, fill) { }
		internal override void Draw(Painter p, RectangleF r)
		{
			p.Fill(Fill, path => path.AddEllipse(r));
			using (Pen pen = p.Pen(Line)) p.Graphics.DrawEllipse(pen, r);
		}
	}

	public class RenderArc : RenderShapeBase
	{
		public RenderArc(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line) { Width = width; Height = height; StartAngle = startAngle; SweepAngle = sweepAngle; Line = line; }
		public float StartAngle { get; set; }
		public float SweepAngle { get; set; }
		public LineDef Line { get; set; }
		internal override void Draw(Painter p, RectangleF r)
		{
			using (Pen pen = p.Pen(Line)) p.Graphics.DrawArc(pen, r, StartAngle, SweepAngle);
		}
	}

	public class RenderPie : RenderArc
	{
		public RenderPie(Unit width, Unit height, float startAngle, float sweepAngle, LineDef line, Brush fill) : base(width, height, startAngle, sweepAngle, line) { Fill = fill; }
		public Brush Fill { get; set; }
		internal override void Draw(Painter p, RectangleF r)
		{
			p.Fill(Fill, path => path.AddPie(r.X, r.Y, r.Width, r.Height, StartAngle, SweepAngle));
			using (Pen pen = p.Pen(Line)) p.Graphics.DrawPie(pen, r, StartAngle, SweepAngle);
		}
	}

	public class PolyLine
	{
		public UnitPoint[] Points { get; set; } = new UnitPoint[0];
		public bool Closed { get; set; }
	}

	/// <summary>A polygon or polyline; its points are measured from the object's own corner.</summary>
	public class RenderPolygon : RenderShapeBase
	{
		public PolyLine Line { get; private set; } = new PolyLine();
		internal override double NaturalWidth(Measure m, double parent) => Line.Points.Select(pt => m.In(pt.X, 0)).DefaultIfEmpty(0).Max();
		internal override double HeightAt(Measure m, double w) => Line.Points.Select(pt => m.In(pt.Y, 0)).DefaultIfEmpty(0).Max();
		public override RenderObject Clone()
		{
			RenderPolygon copy = (RenderPolygon)base.Clone();
			copy.Line = new PolyLine { Points = (UnitPoint[])Line.Points.Clone(), Closed = Line.Closed };
			return copy;
		}
		internal override void Draw(Painter p, RectangleF r)
		{
			if (Line.Points.Length < 2) return;
			PointF[] points = Line.Points.Select(pt => new PointF(r.X + (float)p.M.In(pt.X, 0), r.Y + (float)p.M.In(pt.Y, 0))).ToArray();
			using (Pen pen = p.Pen(Style.ShapeLine))
			{
				if (Line.Closed)
				{
					p.Fill(Style.ShapeFillBrush, path => path.AddPolygon(points));
					p.Graphics.DrawPolygon(pen, points);
				}
				else p.Graphics.DrawLines(pen, points);
			}
		}
	}

	/// <summary>
	/// Drawing on a Graphics: it draws on a transparent bitmap (in pixels of 1/96 inch, origin in the middle),
	/// and its size is the box of what was drawn. libgdiplus does not play back recorded metafiles.
	/// </summary>
	public class RenderGraphics : RenderObject
	{
		/// <summary>
		/// Here a 1536 by 1536 pixel bitmap at 96 dpi, with its origin at the centre, holds what is
		/// drawn, so only what falls within 768 pixels (8 inches) of the origin either way is kept,
		/// and it is kept as pixels. ComponentOne's RenderGraphics keeps the drawing as vector
		/// graphics instead.
		/// </summary>
		private const int Dpi = 96, Pixels = 1536;
		private Bitmap bitmap;
		private Graphics graphics;

		public Graphics Graphics
		{
			get
			{
				if (graphics == null)
				{
					bitmap = new Bitmap(Pixels, Pixels, PixelFormat.Format32bppArgb);
					bitmap.SetResolution(Dpi, Dpi);
					graphics = Graphics.FromImage(bitmap);
					graphics.PageUnit = GraphicsUnit.Pixel;
					graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					graphics.TranslateTransform(Pixels / 2f, Pixels / 2f);
				}
				return graphics;
			}
		}

		/// <summary>The pixels that were drawn on, or an empty box.</summary>
		internal Rectangle Drawn()
		{
			if (bitmap == null) return Rectangle.Empty;
			graphics.Flush();
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Pixels, Pixels), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int[] pixels = new int[Pixels * Pixels];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			bitmap.UnlockBits(data);
			int left = Pixels, top = Pixels, right = -1, bottom = -1;
			for (int y = 0; y < Pixels; y++)
				for (int x = 0; x < Pixels; x++)
					if ((pixels[y * Pixels + x] & unchecked((int)0xFF000000)) != 0)
					{
						left = Math.Min(left, x); right = Math.Max(right, x);
						top = Math.Min(top, y); bottom = Math.Max(bottom, y);
					}
			return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
		}

		internal override double NaturalWidth(Measure m, double parent) => Drawn().Width / (double)Dpi;
		internal override double HeightAt(Measure m, double width) => Drawn().Height / (double)Dpi;
		internal override void Draw(Painter p, RectangleF r)
		{
			Rectangle drawn = Drawn();
			if (!drawn.IsEmpty) p.Graphics.DrawImage(bitmap, r, drawn, GraphicsUnit.Pixel);
		}
	}

	/// <summary>An area: its children flow down it, or stand at their own X and Y.</summary>
	public class RenderArea : RenderObject
	{
		public RenderArea() { Children = new RenderObjectCollection(this); }
		public RenderObjectCollection Children { get; }
		internal bool IsBody;
		internal override bool FillsWidth => true;

		internal override double NaturalWidth(Measure m, double parent) => Children.Select(c => c.NaturalWidth(m, parent)).DefaultIfEmpty(0).Max();
		internal override double HeightAt(Measure m, double width)
		{
			return Children.Where(c => !c.y.HasValue).Sum(c => c.BlockHeight(m, c.BlockWidth(m, width, true)))
				+ m.In(Style.Padding.Top, 0) + m.In(Style.Padding.Bottom, 0);
		}

		internal override void Draw(Painter p, RectangleF r)
		{
			float top = r.Y + (float)p.M.In(Style.Padding.Top, 0);
			foreach (RenderObject child in Children)
			{
				if (child.Visibility == VisibilityEnum.Hidden) continue;
				float w = (float)child.BlockWidth(p.M, r.Width, true);
				if (child.y.HasValue || child.x.HasValue)
				{
					float cx = r.X + (float)p.M.In(child.X, 0), cy = r.Y + (float)p.M.In(child.Y, 0);
					p.DrawObject(child, new RectangleF(cx, cy, w, (float)child.BlockHeight(p.M, w)), null);
				}
				else
				{
					float h = (float)child.BlockHeight(p.M, w);
					p.DrawObject(child, new RectangleF(r.X, top, w, h), null);
					top += h;
				}
			}
		}
	}
}
