// Stand-in for ComponentOne's C1.Win.C1Preview preview control (not served by any registry here):
// written from the calls in EVVONEX.cs only. It shows the pages the painter draws.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using C1.C1Preview;

namespace C1.Win.C1Preview
{
	public enum ZoomModeEnum { Custom, PageWidth, WholePage }

	/// <summary>The pages of a document, one under another, at the zoom asked for.</summary>
	public class C1PreviewPane : ScrollableControl
	{
		private const int Gap = 12;
		private readonly Dictionary<int, Bitmap> cache = new Dictionary<int, Bitmap>();
		private float cachedDpi;
		private C1PrintDocument document;
		private ZoomModeEnum zoomMode = ZoomModeEnum.Custom;
		private double zoomFactor = 1.0;

		public C1PreviewPane()
		{
			AutoScroll = true;
			BackColor = Color.Gray;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public ZoomModeEnum ZoomMode { get => zoomMode; set { zoomMode = value; Invalidate(); } }
		public double ZoomFactor { get => zoomFactor; set { zoomFactor = value; Invalidate(); } }
		public PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
		public System.Drawing.Printing.PageSettings PageSettings { get; set; } = new System.Drawing.Printing.PageSettings();

		internal C1PrintDocument Document { get => document; set { document = value; cache.Clear(); Invalidate(); } }

		/// <summary>Screen pixels for one inch of paper, from the zoom mode.</summary>
		public float Dpi
		{
			get
			{
				if (document == null || document.Pages.Count == 0) return 96f * (float)zoomFactor;
				SizeF page = document.Pages[0].Size;
				switch (zoomMode)
				{
					case ZoomModeEnum.PageWidth: return Math.Max(8f, (ClientSize.Width - 2 * Gap - SystemInformation.VerticalScrollBarWidth) / page.Width);
					case ZoomModeEnum.WholePage: return Math.Max(8f, Math.Min((ClientSize.Width - 2 * Gap) / page.Width, (ClientSize.Height - 2 * Gap) / page.Height));
					default: return 96f * (float)zoomFactor;
				}
			}
		}

		/// <summary>Where each page stands in the pane, before scrolling.</summary>
		public Rectangle PageBounds(int index)
		{
			float dpi = Dpi;
			int y = Gap;
			for (int i = 0; i < index; i++) y += (int)(document.Pages[i].Size.Height * dpi) + Gap;
			SizeF size = document.Pages[index].Size;
			return new Rectangle(Gap, y, (int)(size.Width * dpi), (int)(size.Height * dpi));
		}

		public void ShowPage(int index)
		{
			if (document != null && index >= 0 && index < document.Pages.Count)
				AutoScrollPosition = new Point(0, PageBounds(index).Y - Gap);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (document == null || document.Pages.Count == 0) return;
			float dpi = Dpi;
			if (dpi != cachedDpi) { foreach (Bitmap b in cache.Values) b.Dispose(); cache.Clear(); cachedDpi = dpi; }
			Rectangle last = PageBounds(document.Pages.Count - 1);
			AutoScrollMinSize = new Size(last.Right + Gap, last.Bottom + Gap);
			for (int i = 0; i < document.Pages.Count; i++)
			{
				Rectangle bounds = PageBounds(i);
				bounds.Offset(AutoScrollPosition);
				if (!bounds.IntersectsWith(e.ClipRectangle)) continue;
				if (!cache.TryGetValue(i, out Bitmap bitmap)) cache[i] = bitmap = Painter.RenderPage(document, i, dpi);
				e.Graphics.DrawImage(bitmap, bounds);
				e.Graphics.DrawRectangle(Pens.Black, bounds);
			}
		}
	}

	/// <summary>A preview: the pages pane and, when asked, a list of the pages beside it.</summary>
	public class C1PrintPreviewControl : UserControl
	{
		private readonly ListBox pages = new ListBox { Dock = DockStyle.Left, Width = 110, IntegralHeight = false };
		private C1PrintDocument document;

		public C1PrintPreviewControl()
		{
			PreviewPane = new C1PreviewPane { Dock = DockStyle.Fill };
			Controls.Add(PreviewPane);
			Controls.Add(pages);
			pages.SelectedIndexChanged += (s, e) => PreviewPane.ShowPage(pages.SelectedIndex);
		}

		public C1PreviewPane PreviewPane { get; }

		public bool NavigationPanelVisible { get => pages.Visible; set => pages.Visible = value; }

		/// <summary>The list of pages in the navigation panel.</summary>
		public ListBox NavigationPanel => pages;

		public C1PrintDocument Document
		{
			get => document;
			set
			{
				if (document != null) document.DocumentChanged -= OnDocumentChanged;
				document = value;
				if (document != null) document.DocumentChanged += OnDocumentChanged;
				RefreshPages();
			}
		}

		private void OnDocumentChanged(object sender, EventArgs e)
		{
			if (InvokeRequired) BeginInvoke((Action)RefreshPages);
			else RefreshPages();
		}

		/// <summary>Shows the document's pages as they are now.</summary>
		public void RefreshPages()
		{
			pages.Items.Clear();
			if (document != null)
				foreach (Page page in document.Pages) pages.Items.Add("Page " + page.PageNo);
			PreviewPane.Document = document;
		}
	}
}
