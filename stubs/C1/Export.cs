// Stand-in for ComponentOne's C1.C1Preview.Export exporters (not served by any registry here):
// written from the calls in EVVONEX.cs only. Each writes the pages that the painter draws:
// PDF through PDFsharp, RTF and HTML holding the pages as pictures, and C1D (ComponentOne's
// own format, not rebuilt) as a plain XML file of the same pictures.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace C1.C1Preview.Export
{
	public abstract class Exporter
	{
		/// <summary>
		/// Every exporter here writes each page as a picture at this resolution, the PDF included.
		/// Its pages therefore hold no text to select or search, unlike ComponentOne's PDF export,
		/// which writes text.
		/// </summary>
		protected const float Dpi = 150;

		public C1PrintDocument Document { get; set; }
		/// <summary>
		/// Nothing in this stub reads ShowOptions, so no options dialog ever appears. ComponentOne
		/// shows one before writing when this is true.
		/// </summary>
		public bool ShowOptions { get; set; }

		public void Export(string fileName)
		{
			using (Stream stream = File.Create(fileName)) Write(stream);
		}

		protected abstract void Write(Stream stream);

		/// <summary>Each page as PNG bytes, with its size in inches.</summary>
		protected void ForEachPage(Action<byte[], SizeF> write)
		{
			for (int i = 0; i < Document.Pages.Count; i++)
				using (Bitmap bitmap = Painter.RenderPage(Document, i, Dpi))
				using (MemoryStream png = new MemoryStream())
				{
					bitmap.Save(png, ImageFormat.Png);
					write(png.ToArray(), Document.Pages[i].Size);
				}
		}

		protected static string Html(string text) => System.Net.WebUtility.HtmlEncode(text ?? "");

		protected static void WriteText(Stream stream, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	public class PdfExporter : Exporter
	{
		protected override void Write(Stream stream)
		{
			using (PdfDocument pdf = new PdfDocument())
			{
				pdf.Info.Title = Document.DocumentInfo.Title ?? "";
				ForEachPage((png, size) =>
				{
					PdfPage page = pdf.AddPage();
					page.Width = XUnit.FromInch(size.Width);
					page.Height = XUnit.FromInch(size.Height);
					using (XGraphics graphics = XGraphics.FromPdfPage(page))
					using (XImage image = XImage.FromStream(new MemoryStream(png)))
						graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
				});
				pdf.Save(stream);
			}
		}
	}

	public class RtfExporter : Exporter
	{
		protected override void Write(Stream stream)
		{
			StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0\n");
			int n = 0;
			ForEachPage((png, size) =>
			{
				if (n++ > 0) rtf.Append("\\page\n");
				rtf.AppendFormat("{{\\pict\\pngblip\\picwgoal{0}\\pichgoal{1}\n", (int)(size.Width * 1440), (int)(size.Height * 1440));
				foreach (byte b in png) rtf.Append(b.ToString("x2"));
				rtf.Append("}\n");
			});
			rtf.Append("}");
			WriteText(stream, rtf.ToString());
		}
	}

	public class HtmlExporter : Exporter
	{
		protected override void Write(Stream stream)
		{
			StringBuilder html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + Html(Document.DocumentInfo.Title) + "</title></head><body>\n");
			ForEachPage((png, size) => html.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
				"<div class=\"page\"><img style=\"width:{0}in;height:{1}in\" src=\"data:image/png;base64,{2}\"></div>\n", size.Width, size.Height, Convert.ToBase64String(png)));
			html.Append("</body></html>\n");
			WriteText(stream, html.ToString());
		}
	}

	public class C1dExporter : Exporter
	{
		protected override void Write(Stream stream)
		{
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<C1PrintDocument title=\"" + Html(Document.DocumentInfo.Title) + "\">\n");
			int n = 0;
			ForEachPage((png, size) => xml.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
				"<Page no=\"{0}\" width=\"{1}in\" height=\"{2}in\">{3}</Page>\n", ++n, size.Width, size.Height, Convert.ToBase64String(png)));
			xml.Append("</C1PrintDocument>\n");
			WriteText(stream, xml.ToString());
		}
	}
}
