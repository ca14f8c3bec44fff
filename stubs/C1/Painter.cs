// Part of the stand-in for ComponentOne's C1.C1Preview (not served by any registry here):
// one plain page painter that the preview, printing and every exporter use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace C1.C1Preview
{
	/// <summary>Draws a page of a document on a Graphics, in inches; text in pixels of 1/96 inch, as libgdiplus sizes fonts.</summary>
	internal class Painter
	{
		internal readonly Graphics Graphics;
		internal readonly Measure M;
		private readonly C1PrintDocument document;
		private Page page;

		internal Painter(Graphics graphics, C1PrintDocument document)
		{
			Graphics = graphics;
			this.document = document;
			M = new Measure(document);
		}

		/// <summary>A page as a bitmap at the given resolution, white behind.</summary>
		internal static Bitmap RenderPage(C1PrintDocument document, int index, float dpi)
		{
			SizeF size = document.Pages[index].Size;
			Bitmap bitmap = new Bitmap(Math.Max(1, (int)(size.Width * dpi)), Math.Max(1, (int)(size.Height * dpi)), PixelFormat.Format24bppRgb);
			bitmap.SetResolution(dpi, dpi);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.White);
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				document.DrawPage(graphics, index);
			}
			return bitmap;
		}

		internal void PaintPage(Page page)
		{
			this.page = page;
			GraphicsState state = Graphics.Save();
			Graphics.PageUnit = GraphicsUnit.Pixel;
			Graphics.ScaleTransform(Graphics.DpiX, Graphics.DpiY);
			PageSettings s = page.Settings;
			float left = (float)M.In(s.LeftMargin, 0), top = (float)M.In(s.TopMargin, 0), bottom = (float)M.In(s.BottomMargin, 0);
			float width = page.Size.Width - left - (float)M.In(s.RightMargin, 0);
			RectangleF whole = new RectangleF(0, 0, page.Size.Width, page.Size.Height);

			if (document.PageLayout.Watermark != null) DrawObject(document.PageLayout.Watermark, whole, null);
			if (document.PageLayout.PageHeader != null) DrawObject(document.PageLayout.PageHeader, new RectangleF(left, top, width, page.HeaderHeight), null);
			if (document.PageLayout.PageFooter != null) DrawObject(document.PageLayout.PageFooter, new RectangleF(left, page.Size.Height - bottom - page.FooterHeight, width, page.FooterHeight), null);
			foreach (PlacedObject placed in page.Objects)
				if (placed.Object.Visibility != VisibilityEnum.Hidden) DrawObject(placed.Object, placed.Bounds, placed.Rows);
			if (document.PageLayout.Overlay != null) DrawObject(document.PageLayout.Overlay, whole, null);
			Graphics.Restore(state);
		}

		internal void DrawObject(RenderObject obj, RectangleF r, List<int> rows)
		{
			obj.Doc = obj.Doc ?? document;
			Color back = obj.Style.BackColor;
			if (back.A > 0) using (Brush brush = new SolidBrush(back)) Graphics.FillRectangle(brush, r);
			GraphicsState state = Graphics.Save();
			if (obj.Clip) Graphics.IntersectClip(r);
			if (obj is RenderTable table) DrawTable(table, r, rows ?? Enumerable.Range(0, table.RowList.Count).ToList());
			else obj.Draw(this, r);
			Graphics.Restore(state);
			Lines b = obj.Style.Borders;
			Line(b.Left, r.Left, r.Top, r.Left, r.Bottom);
			Line(b.Right, r.Right, r.Top, r.Right, r.Bottom);
			Line(b.Top, r.Left, r.Top, r.Right, r.Top);
			Line(b.Bottom, r.Left, r.Bottom, r.Right, r.Bottom);
		}

		/// <summary>Fills a shape; a hatch is filled in device pixels, as libgdiplus stretches hatches with the transform.</summary>
		internal void Fill(Brush brush, Action<GraphicsPath> shape)
		{
			if (brush == null) return;
			using (GraphicsPath path = new GraphicsPath())
			{
				shape(path);
				if (!(brush is HatchBrush)) { Graphics.FillPath(brush, path); return; }
				using (Matrix matrix = Graphics.Transform) path.Transform(matrix);
				GraphicsState state = Graphics.Save();
				Graphics.ResetTransform();
				Graphics.FillPath(brush, path);
				Graphics.Restore(state);
			}
		}

		internal Pen Pen(LineDef line)
		{
			line = line ?? LineDef.Default;
			return new Pen(line.Color, Math.Max((float)M.In(line.Width, 0), 0.003f)) { DashStyle = line.DashStyle };
		}

		private void Line(LineDef line, float x1, float y1, float x2, float y2)
		{
			if (line == null) return;
			using (Pen pen = Pen(line)) Graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		internal static StringFormat Format(Style style, bool noWrap)
		{
			// Not from StringFormat.GenericTypographic: Mono shares that one, and the callers change it.
			StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip | StringFormatFlags.MeasureTrailingSpaces) { Trimming = StringTrimming.None };
			if (noWrap || !style.WordWrap) format.FormatFlags |= StringFormatFlags.NoWrap;
			format.Alignment = style.TextAlignHorz == AlignHorzEnum.Center ? StringAlignment.Center : style.TextAlignHorz == AlignHorzEnum.Right ? StringAlignment.Far : StringAlignment.Near;
			format.LineAlignment = style.TextAlignVert == AlignVertEnum.Center ? StringAlignment.Center : style.TextAlignVert == AlignVertEnum.Bottom ? StringAlignment.Far : StringAlignment.Near;
			return format;
		}

		internal void DrawText(RenderText obj, string text, RectangleF r)
		{
			Style style = obj.Style;
			// Only these two tags are replaced, as plain text. ComponentOne evaluates any
			// bracketed expression in a text.
			text = text.Replace("[PageNo]", (page?.PageNo ?? 1).ToString()).Replace("[PageCount]", document.Pages.Count.ToString());
			RectangleF inner = RectangleF.FromLTRB(r.Left + (float)M.In(style.Padding.Left, 0), r.Top + (float)M.In(style.Padding.Top, 0),
				r.Right - (float)M.In(style.Padding.Right, 0), r.Bottom - (float)M.In(style.Padding.Bottom, 0));
			// Text that fits on one line as measured is drawn unwrapped: scaled fonts come out a little wider.
			bool oneLine = text.IndexOf('\n') < 0 && M.Text(text, style, float.MaxValue).Width <= inner.Width + 0.01;
			using (StringFormat format = Format(style, oneLine))
			using (Brush brush = new SolidBrush(style.TextColor))
			{
				GraphicsState state = Graphics.Save();
				if (style.TextAngle != 0)
				{
					Graphics.TranslateTransform(inner.X + inner.Width / 2, inner.Y + inner.Height / 2);
					Graphics.RotateTransform(-style.TextAngle);
					inner = new RectangleF(-inner.Width / 2, -inner.Height / 2, inner.Width, inner.Height);
				}
				Graphics.ScaleTransform(1 / 96f, 1 / 96f);
				Graphics.DrawString(text, style.Font, brush, new RectangleF(inner.X * 96, inner.Y * 96, inner.Width * 96, inner.Height * 96), format);
				Graphics.Restore(state);
			}
		}

		/// <summary>Draws the given rows of a table: backgrounds, cells, grid lines of the table and its row groups.</summary>
		internal void DrawTable(RenderTable table, RectangleF r, List<int> rows)
		{
			double[] widths = table.ColumnWidths(M, r.Width);
			float[] xs = new float[widths.Length + 1];
			xs[0] = r.X;
			for (int c = 0; c < widths.Length; c++) xs[c + 1] = xs[c] + (float)widths[c];
			float[] ys = new float[rows.Count + 1];
			ys[0] = r.Y;
			for (int i = 0; i < rows.Count; i++) ys[i + 1] = ys[i] + (float)table.RowHeight(M, rows[i], widths);

			for (int i = 0; i < rows.Count; i++)
				for (int c = 0; c < widths.Length; c++)
				{
					RectangleF cellBox = RectangleF.FromLTRB(xs[c], ys[i], xs[c + 1], ys[i + 1]);
					TableCell cell = table.CellAt(rows[i], c);
					Color back = cell != null ? cell.Style.BackColor : Style.BackColorOf(table.SiblingStyles(rows[i], c));
					if (back.A > 0) using (Brush brush = new SolidBrush(back)) Graphics.FillRectangle(brush, cellBox);
					if (cell?.RenderObject == null) continue;
					Offsets a = table.CellStyle.Padding, b = cell.Style.Padding;
					RectangleF inner = RectangleF.FromLTRB(cellBox.Left + (float)(M.In(a.Left, 0) + M.In(b.Left, 0)), cellBox.Top + (float)(M.In(a.Top, 0) + M.In(b.Top, 0)),
						cellBox.Right - (float)(M.In(a.Right, 0) + M.In(b.Right, 0)), cellBox.Bottom - (float)(M.In(a.Bottom, 0) + M.In(b.Bottom, 0)));
					GraphicsState state = Graphics.Save();
					Graphics.IntersectClip(cellBox);
					DrawObject(cell.RenderObject, inner, null);
					Graphics.Restore(state);
				}

			GridLines(table.Style.GridLines, xs, ys, 0, rows.Count);
			foreach (TableVectorGroup group in table.Groups)
			{
				int first = rows.FindIndex(group.Contains), last = rows.FindLastIndex(group.Contains);
				if (first >= 0) GridLines(group.Style.GridLines, xs, ys, first, last + 1);
			}
		}

		private void GridLines(Lines lines, float[] xs, float[] ys, int first, int end)
		{
			float top = ys[first], bottom = ys[end], left = xs[0], right = xs[xs.Length - 1];
			for (int c = 1; c < xs.Length - 1; c++) Line(lines.Vert, xs[c], top, xs[c], bottom);
			for (int i = first + 1; i < end; i++) Line(lines.Horz, left, ys[i], right, ys[i]);
			Line(lines.Left, left, top, left, bottom);
			Line(lines.Right, right, top, right, bottom);
			Line(lines.Top, left, top, right, top);
			Line(lines.Bottom, left, bottom, right, bottom);
		}
	}
}
