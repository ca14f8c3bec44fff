// Stand-in for ComponentOne's C1.C1Preview.C1PrintDocument (not served by any registry here):
// written from the calls in EVVONEX.cs only. It lays objects out on pages; the painter draws them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace C1.C1Preview
{
	public class DocumentInfo
	{
		public string Title { get; set; } = "";
	}

	public class PageSettings
	{
		private PaperKind paperKind = PaperKind.Letter;
		private Unit width = new Unit(8.5, UnitTypeEnum.Inch), height = new Unit(11, UnitTypeEnum.Inch);

		public Unit LeftMargin { get; set; } = new Unit(1, UnitTypeEnum.Inch);
		public Unit TopMargin { get; set; } = new Unit(1, UnitTypeEnum.Inch);
		public Unit RightMargin { get; set; } = new Unit(1, UnitTypeEnum.Inch);
		public Unit BottomMargin { get; set; } = new Unit(1, UnitTypeEnum.Inch);
		public bool Landscape { get; set; }

		/// <summary>The paper kind gives the size; a size set by hand makes it Custom.</summary>
		public PaperKind PaperKind
		{
			get => paperKind;
			set
			{
				SizeF size = PaperSize(value);
				if (size.IsEmpty) return;
				paperKind = value;
				width = new Unit(size.Width, UnitTypeEnum.Inch);
				height = new Unit(size.Height, UnitTypeEnum.Inch);
			}
		}
		public Unit Width { get => width; set { width = value; paperKind = PaperKind.Custom; } }
		public Unit Height { get => height; set { height = value; paperKind = PaperKind.Custom; } }

		/// <summary>Paper sizes in inches of the kinds the code and OI use.</summary>
		internal static SizeF PaperSize(PaperKind kind)
		{
			switch (kind)
			{
				case PaperKind.Letter: case PaperKind.LetterSmall: case PaperKind.Note: return new SizeF(8.5f, 11f);
				case PaperKind.Legal: return new SizeF(8.5f, 14f);
				case PaperKind.Executive: return new SizeF(7.25f, 10.5f);
				case PaperKind.Tabloid: return new SizeF(11f, 17f);
				case PaperKind.Ledger: return new SizeF(17f, 11f);
				case PaperKind.Statement: return new SizeF(5.5f, 8.5f);
				case PaperKind.Folio: return new SizeF(8.5f, 13f);
				case PaperKind.A3: return Mm(297, 420);
				case PaperKind.A4: case PaperKind.A4Small: return Mm(210, 297);
				case PaperKind.A5: return Mm(148, 210);
				case PaperKind.B4: return Mm(250, 353);
				case PaperKind.B5: return Mm(182, 257);
				case PaperKind.Quarto: return Mm(215, 275);
				case PaperKind.Number10Envelope: return new SizeF(4.125f, 9.5f);
				case PaperKind.DLEnvelope: return Mm(110, 220);
				case PaperKind.C5Envelope: return Mm(162, 229);
				default: return SizeF.Empty;
			}
		}
		private static SizeF Mm(float w, float h) => new SizeF(w / 25.4f, h / 25.4f);

		internal PageSettings Clone() => (PageSettings)MemberwiseClone();
	}

	public class ColumnDef { }

	public class ColumnDefCollection : List<ColumnDef>
	{
		public ColumnDef Add() { ColumnDef column = new ColumnDef(); Add(column); return column; }
	}

	public class PageLayout
	{
		public PageSettings PageSettings { get; set; } = new PageSettings();
		public RenderObject PageHeader { get; set; }
		public RenderObject PageFooter { get; set; }
		public RenderArea Watermark { get; set; }
		public RenderArea Overlay { get; set; }
		public ColumnDefCollection Columns { get; set; } = new ColumnDefCollection();

		/// <summary>This layout with other page settings.</summary>
		internal PageLayout With(PageSettings settings) => new PageLayout
		{
			PageSettings = settings, PageHeader = PageHeader, PageFooter = PageFooter,
			Watermark = Watermark, Overlay = Overlay, Columns = Columns
		};
	}

	public abstract class LayoutChangeBase
	{
		protected LayoutChangeBase(PageLayout pageLayout)
		{
			PageLayout = pageLayout.With(pageLayout.PageSettings.Clone());
		}
		public PageLayout PageLayout { get; }
	}

	/// <summary>Changes the page settings from its object on, without a page break.</summary>
	public class LayoutChangeNoBreak : LayoutChangeBase
	{
		public LayoutChangeNoBreak(PageLayout pageLayout) : base(pageLayout) { }
	}

	/// <summary>An object laid on a page, with its box in inches; a table piece names its rows.</summary>
	public class PlacedObject
	{
		internal RenderObject Object;
		internal RectangleF Bounds;
		internal List<int> Rows;
	}

	public class Page
	{
		internal Page(int pageNo, PageSettings settings) { PageNo = pageNo; Settings = settings; }
		public int PageNo { get; }
		internal PageSettings Settings;
		internal SizeF Size;
		internal RectangleF Area;
		internal float HeaderHeight, FooterHeight;
		internal List<PlacedObject> Objects = new List<PlacedObject>();
	}

	public class PageArea
	{
		internal PageArea(RectangleD bounds) { Bounds = bounds; }
		public RectangleD Bounds { get; }
	}

	/// <summary>Converts and measures for one document, in inches inside.</summary>
	internal class Measure
	{
		private static readonly Graphics shared = C1PrintDocument.NewMeasuringGraphics();
		internal readonly C1PrintDocument Doc;
		internal readonly Graphics Graphics;
		internal readonly UnitTypeEnum Unit;

		internal Measure(C1PrintDocument doc)
		{
			Doc = doc;
			Graphics = doc?.CreationGraphics ?? shared;
			Unit = doc?.DefaultUnit ?? UnitTypeEnum.Inch;
		}

		internal double In(Unit u, double parent) => u.ToInches(Unit, parent);
		internal double Out(double inches) => inches * C1Preview.Unit.PerInch(Unit);
		internal double AreaWidth => Doc != null ? Doc.Area().Width : 6.5;
		internal double PageWidth => Doc != null ? Doc.PageSize(Doc.CurrentSettings).Width : 8.5;

		internal SizeF Text(string text, Style style, float width)
		{
			using (StringFormat format = Painter.Format(style, width == float.MaxValue))
			{
				string measured = string.IsNullOrEmpty(text) ? " " : text.EndsWith("\n") ? text + " " : text;
				SizeF size;
				lock (Graphics) size = Graphics.MeasureString(measured, style.Font, new SizeF(Math.Min(width, 1000f) * 96f, 96000f), format);
				return new SizeF((size.Width + 1) / 96f, size.Height / 96f);
			}
		}
	}

	public class C1PrintDocument
	{
		private readonly List<Action> operations = new List<Action>();
		private PageSettings settings;
		private Page page;
		private int column;
		private float flowY;
		private Graphics creationGraphics;

		public C1PrintDocument()
		{
			Body = new RenderArea { IsBody = true, Doc = this };
			Style = new Style();
		}

		public DocumentInfo DocumentInfo { get; } = new DocumentInfo();
		public Style Style { get; }
		public PageLayout PageLayout { get; set; } = new PageLayout();
		public RenderArea Body { get; }
		public UnitTypeEnum DefaultUnit { get; set; } = UnitTypeEnum.Inch;
		public UnitTypeEnum ResolvedUnit { get; set; } = UnitTypeEnum.Inch;
		public bool IsGenerating { get; private set; }
		public List<Page> Pages { get; } = new List<Page>();

		internal static Graphics NewMeasuringGraphics()
		{
			Bitmap bitmap = new Bitmap(1, 1);
			bitmap.SetResolution(96, 96);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.PageUnit = GraphicsUnit.Pixel;
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			return graphics;
		}

		/// <summary>Measures for this document, in pixels of 1/96 inch (libgdiplus measures text in those whatever the page unit).</summary>
		public Graphics CreationGraphics => creationGraphics ?? (creationGraphics = NewMeasuringGraphics());

		public void Clear()
		{
			Body.Children.Clear();
			operations.Clear();
			Pages.Clear();
			page = null;
		}

		public double ConvertUnit(Unit unit, UnitTypeEnum type) => unit.ToInches(DefaultUnit) * Unit.PerInch(type == UnitTypeEnum.Document ? DefaultUnit : type);

		public bool StartDoc()
		{
			operations.Clear();
			IsGenerating = true;
			Restart();
			return true;
		}

		public void EndDoc() { IsGenerating = false; DocumentChanged?.Invoke(this, EventArgs.Empty); }

		/// <summary>Raised when the pages are laid out anew.</summary>
		public event EventHandler DocumentChanged;

		/// <summary>Lays out the body's children.</summary>
		public void Generate()
		{
			operations.Clear();
			foreach (RenderObject child in Body.Children) { RenderObject block = child; operations.Add(() => Block(block)); }
			Reflow();
		}

		/// <summary>Lays the whole document out again, with the page layout as it is now.</summary>
		public void Reflow()
		{
			Restart();
			foreach (Action operation in operations) operation();
			if (!IsGenerating) DocumentChanged?.Invoke(this, EventArgs.Empty);
		}

		private void Run(Action operation) { operations.Add(operation); operation(); }

		public void RenderBlock(RenderObject obj) => Run(() => Block(obj));
		public void RenderDirect(Unit x, Unit y, RenderObject obj) => Run(() => Direct(x, y, obj, null, null));
		public void RenderDirect(Unit x, Unit y, RenderObject obj, Unit width, Unit height) => Run(() => Direct(x, y, obj, width, height));
		public void AdvanceBlockFlow(Unit offset) => Run(() => Advance((float)offset.ToInches(DefaultUnit)));

		public double AvailableBlockFlowHeight => new Measure(this).Out(Area().Height - flowY);
		public PageArea CurrentPageArea { get { RectangleF a = Area(); Measure m = new Measure(this); return new PageArea(new RectangleD(m.Out(a.X), m.Out(a.Y), m.Out(a.Width), m.Out(a.Height))); } }
		public Page CurrentPage => page ?? new Page(0, PageLayout.PageSettings);
		public PageLayout CurrentPageLayout => PageLayout.With(CurrentSettings);
		internal PageSettings CurrentSettings => settings ?? PageLayout.PageSettings;

		// --- layout ---

		internal SizeF PageSize(PageSettings s)
		{
			float w = (float)s.Width.ToInches(DefaultUnit), h = (float)s.Height.ToInches(DefaultUnit);
			return s.Landscape ? new SizeF(h, w) : new SizeF(w, h);
		}

		internal RectangleF Area() => page != null ? ColumnArea() : PageArea(CurrentSettings, HeaderHeight(CurrentSettings), FooterHeight(CurrentSettings));

		private RectangleF PageArea(PageSettings s, float header, float footer)
		{
			SizeF size = PageSize(s);
			float left = (float)s.LeftMargin.ToInches(DefaultUnit), right = (float)s.RightMargin.ToInches(DefaultUnit);
			float top = (float)s.TopMargin.ToInches(DefaultUnit) + header, bottom = (float)s.BottomMargin.ToInches(DefaultUnit) + footer;
			return new RectangleF(left, top, size.Width - left - right, size.Height - top - bottom);
		}

		internal float HeaderHeight(PageSettings s) => MeasureArea(PageLayout.PageHeader, s);
		internal float FooterHeight(PageSettings s) => MeasureArea(PageLayout.PageFooter, s);

		private float MeasureArea(RenderObject area, PageSettings s)
		{
			if (area == null) return 0;
			area.Doc = this;
			SizeF size = PageSize(s);
			float width = size.Width - (float)s.LeftMargin.ToInches(DefaultUnit) - (float)s.RightMargin.ToInches(DefaultUnit);
			Measure m = new Measure(this);
			return (float)area.BlockHeight(m, area.BlockWidth(m, width, true));
		}

		private int Columns => Math.Max(1, PageLayout.Columns.Count);

		private RectangleF ColumnArea()
		{
			RectangleF area = page.Area;
			float left = (float)settings.LeftMargin.ToInches(DefaultUnit), right = (float)settings.RightMargin.ToInches(DefaultUnit);
			area = new RectangleF(left, area.Y, page.Size.Width - left - right, area.Height);
			float width = area.Width / Columns;
			return new RectangleF(area.X + width * column, area.Y, width, area.Height);
		}

		private void Restart()
		{
			Pages.Clear();
			settings = PageLayout.PageSettings;
			page = null;
			NewPage();
		}

		private void NewPage()
		{
			page = new Page(Pages.Count + 1, settings.Clone());
			page.Size = PageSize(settings);
			page.HeaderHeight = HeaderHeight(settings);
			page.FooterHeight = FooterHeight(settings);
			page.Area = PageArea(settings, page.HeaderHeight, page.FooterHeight);
			Pages.Add(page);
			column = 0;
			flowY = 0;
		}

		private void NextColumn()
		{
			if (column + 1 < Columns) { column++; flowY = 0; }
			else NewPage();
		}

		private void Advance(float offset)
		{
			flowY = Math.Max(0, flowY + offset);
			if (flowY > page.Area.Height) NewPage();
		}

		private void Block(RenderObject obj)
		{
			obj.Doc = this;
			if (obj.LayoutChangeBefore != null) settings = obj.LayoutChangeBefore.PageLayout.PageSettings.Clone();
			if (obj.Visibility != VisibilityEnum.Hidden)
			{
				Measure m = new Measure(this);
				if (obj is RenderTable table) BlockTable(m, table);
				else
				{
					RectangleF area = ColumnArea();
					float width = (float)obj.BlockWidth(m, area.Width, true);
					float height = (float)obj.BlockHeight(m, width);
					if (flowY > 0 && flowY + height > area.Height) { NextColumn(); area = ColumnArea(); }
					Place(obj, new RectangleF(area.X + FlowOffset(obj, area.Width, width), area.Y + flowY, width, height), null);
					flowY += height;
				}
			}
			if (obj.BreakAfter == BreakEnum.Page) NewPage();
		}

		private float FlowOffset(RenderObject obj, float areaWidth, float width)
		{
			switch (obj.Style.FlowAlign)
			{
				case FlowAlignEnum.Center: return (areaWidth - width) / 2;
				case FlowAlignEnum.Right: return areaWidth - width;
				default: return 0;
			}
		}

		/// <summary>Flows a table down the pages, splitting it between rows and repeating its header rows.</summary>
		private void BlockTable(Measure m, RenderTable table)
		{
			RectangleF area = ColumnArea();
			double[] widths = table.ColumnWidths(m, area.Width);
			float width = (float)widths.Sum();
			float[] heights = Enumerable.Range(0, table.RowList.Count).Select(r => (float)table.RowHeight(m, r, widths)).ToArray();
			List<int> headers = Enumerable.Range(0, heights.Length).Where(table.IsHeaderRow).ToList();
			float headerHeight = headers.Sum(r => heights[r]);
			float padding = (float)m.In(table.Style.Padding.Left, 0);

			if (flowY > 0 && flowY + heights.Sum() > area.Height && flowY + headerHeight + heights.Where((h, r) => !table.IsHeaderRow(r)).FirstOrDefault() > area.Height)
			{ NextColumn(); area = ColumnArea(); }

			List<int> rows = new List<int>();
			float top = flowY, height = 0;
			for (int r = 0; r < heights.Length; r++)
			{
				bool header = table.IsHeaderRow(r);
				if (!header && rows.Any(x => !table.IsHeaderRow(x)) && top + height + heights[r] > area.Height)
				{
					Place(table, new RectangleF(area.X + padding + FlowOffset(table, area.Width, width), area.Y + top, width, height), rows);
					NextColumn();
					area = ColumnArea();
					rows = new List<int>(headers.Where(h => h < r));
					top = 0;
					height = rows.Sum(x => heights[x]);
				}
				if (!rows.Contains(r)) { rows.Add(r); height += heights[r]; }
			}
			Place(table, new RectangleF(area.X + padding + FlowOffset(table, area.Width, width), area.Y + top, width, height), rows);
			flowY = top + height;
		}

		private void Direct(Unit x, Unit y, RenderObject obj, Unit? width, Unit? height)
		{
			obj.Doc = this;
			Measure m = new Measure(this);
			float left = (float)m.In(x, 0), top = (float)m.In(y, 0);
			float w = width.HasValue ? (float)m.In(width.Value, page.Size.Width) : (float)obj.BlockWidth(m, page.Size.Width - left, false);
			float h = height.HasValue ? (float)m.In(height.Value, 0) : (float)obj.BlockHeight(m, w);
			Place(obj, new RectangleF(left, top, w, h), null);
		}

		private void Place(RenderObject obj, RectangleF bounds, List<int> rows) =>
			page.Objects.Add(new PlacedObject { Object = obj, Bounds = bounds, Rows = rows });

		// --- output ---

		/// <summary>Draws one page (0-based) on a Graphics.</summary>
		internal void DrawPage(Graphics graphics, int index) => new Painter(graphics, this).PaintPage(Pages[index]);

		public void Print(PrinterSettings printerSettings) => Print(printerSettings, null, false);
		public void Print(PrinterSettings printerSettings, bool showProgress) => Print(printerSettings, null, showProgress);

		/// <summary>Prints the pages through System.Drawing.Printing straight away; no progress window is shown.</summary>
		public void Print(PrinterSettings printerSettings, System.Drawing.Printing.PageSettings pageSettings, bool showProgress)
		{
			using (PrintDocument print = new PrintDocument())
			{
				print.PrinterSettings = printerSettings ?? new PrinterSettings();
				print.DocumentName = DocumentInfo.Title;
				if (pageSettings != null) print.DefaultPageSettings = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
				int next = 0;
				// Each sheet takes its page's size and orientation; Mono sizes the sheet from the default page settings when printing starts.
				Action<System.Drawing.Printing.PageSettings> sheet = p =>
				{
					if (next >= Pages.Count) return;
					SizeF size = Pages[next].Size;
					p.Landscape = false;
					p.PaperSize = new PaperSize("Page", (int)Math.Round(size.Width * 100), (int)Math.Round(size.Height * 100));
				};
				sheet(print.DefaultPageSettings);
				print.QueryPageSettings += (s, e) => sheet(e.PageSettings);
				// Each page goes as a picture that the painter drew: printer graphics under Mono size fonts their own way.
				print.PrintPage += (s, e) =>
				{
					using (Bitmap bitmap = Painter.RenderPage(this, next, 200))
					{
						e.Graphics.PageUnit = GraphicsUnit.Inch;
						SizeF size = Pages[next].Size;
						e.Graphics.DrawImage(bitmap, new RectangleF(-e.PageSettings.HardMarginX / 100f, -e.PageSettings.HardMarginY / 100f, size.Width, size.Height));
					}
					next++;
					e.HasMorePages = next < Pages.Count;
				};
				print.Print();
			}
		}
	}

	public class PrintOptions
	{
		/// <summary>
		/// Nothing in this stub reads AutoRotate, so every page prints as laid out. In
		/// ComponentOne, setting it lets printing turn pages to match the paper's orientation.
		/// </summary>
		public bool AutoRotate { get; set; }
	}

	public class C1PrintManager
	{
		public C1PrintDocument Document { get; set; }
		public PrintOptions PrintOptions { get; } = new PrintOptions();
	}
}
