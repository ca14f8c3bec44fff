// Stand-in for ComponentOne's C1.C1Preview styles and line definitions (not served by any registry here):
// written from the calls in EVVONEX.cs only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace C1.C1Preview
{
	public class LineDef
	{
		public LineDef(Unit width, Color color) : this(width, color, DashStyle.Solid) { }
		public LineDef(Unit width, Color color, DashStyle dashStyle) { Width = width; Color = color; DashStyle = dashStyle; }

		public static LineDef Default => new LineDef(new Unit(1, UnitTypeEnum.Point), Color.Black);

		public Unit Width { get; }
		public Color Color { get; }
		public DashStyle DashStyle { get; }
	}

	/// <summary>Padding of a style: each side unset is zero.</summary>
	public class Offsets
	{
		public Unit Left { get; set; }
		public Unit Top { get; set; }
		public Unit Right { get; set; }
		public Unit Bottom { get; set; }
		internal void CopyFrom(Offsets o) { Left = o.Left; Top = o.Top; Right = o.Right; Bottom = o.Bottom; }
	}

	/// <summary>Lines around an object (Borders) or between a table's cells (GridLines).</summary>
	public class Lines
	{
		public LineDef Left { get; set; }
		public LineDef Top { get; set; }
		public LineDef Right { get; set; }
		public LineDef Bottom { get; set; }
		public LineDef Vert { get; set; }
		public LineDef Horz { get; set; }
		public LineDef All { set { Left = Top = Right = Bottom = Vert = Horz = value; } }
		internal void CopyFrom(Lines o) { Left = o.Left; Top = o.Top; Right = o.Right; Bottom = o.Bottom; Vert = o.Vert; Horz = o.Horz; }
	}

	/// <summary>
	/// A style: each property is its own once set, else inherited from the parent style
	/// (document, table, column or row, cell). Padding, borders, grid lines and the
	/// background belong to the style alone.
	/// </summary>
	public class Style
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly Func<Style> parent;
		private readonly Func<IEnumerable<Style>> siblings;

		internal Style(Func<Style> parent = null, Func<IEnumerable<Style>> siblings = null)
		{
			this.parent = parent ?? (() => null);
			this.siblings = siblings ?? (() => new Style[0]);
		}

		public Offsets Padding { get; } = new Offsets();
		public Lines Borders { get; } = new Lines();
		public Lines GridLines { get; } = new Lines();

		private T Get<T>(string key, T defaultValue)
		{
			if (values.TryGetValue(key, out object value)) return (T)value;
			foreach (Style s in siblings())
				if (s.values.TryGetValue(key, out value)) return (T)value;
			Style p = parent();
			return p != null ? p.Get(key, defaultValue) : defaultValue;
		}

		private T Own<T>(string key, T defaultValue) => values.TryGetValue(key, out object value) ? (T)value : defaultValue;
		private void Set(string key, object value) => values[key] = value;

		public string FontName { get => Get("FontName", "Arial"); set => Set("FontName", value); }
		public float FontSize { get => Get("FontSize", 10f); set => Set("FontSize", value); }
		public bool FontBold { get => Get("FontBold", false); set => Set("FontBold", value); }
		public bool FontItalic { get => Get("FontItalic", false); set => Set("FontItalic", value); }
		public bool FontUnderline { get => Get("FontUnderline", false); set => Set("FontUnderline", value); }
		public bool FontStrikeout { get => Get("FontStrikeout", false); set => Set("FontStrikeout", value); }
		public Color TextColor { get => Get("TextColor", Color.Black); set => Set("TextColor", value); }
		public float TextAngle { get => Get("TextAngle", 0f); set => Set("TextAngle", value); }
		public AlignHorzEnum TextAlignHorz { get => Get("TextAlignHorz", AlignHorzEnum.Left); set => Set("TextAlignHorz", value); }
		public AlignVertEnum TextAlignVert { get => Get("TextAlignVert", AlignVertEnum.Top); set => Set("TextAlignVert", value); }
		public bool WordWrap { get => Get("WordWrap", true); set => Set("WordWrap", value); }
		public Unit TextIndent { get => Get("TextIndent", new Unit(0, UnitTypeEnum.Document)); set => Set("TextIndent", value); }
		public LineDef ShapeLine { get => Get("ShapeLine", LineDef.Default); set => Set("ShapeLine", value); }
		public Brush ShapeFillBrush { get => Get<Brush>("ShapeFillBrush", null); set => Set("ShapeFillBrush", value); }
		public FlowAlignEnum FlowAlign { get => Own("FlowAlign", FlowAlignEnum.Left); set => Set("FlowAlign", value); }

		/// <summary>The background: the style's own, or a row's, group's or column's for a cell.</summary>
		public Color BackColor { get => BackColorOf(new[] { this }.Concat(siblings())); set => Set("BackColor", value); }

		/// <summary>The first background that one of the styles has set.</summary>
		internal static Color BackColorOf(IEnumerable<Style> styles)
		{
			foreach (Style s in styles)
				if (s.values.TryGetValue("BackColor", out object value)) return (Color)value;
			return Color.Transparent;
		}

		public Font Font
		{
			get
			{
				FontStyle style = (FontBold ? FontStyle.Bold : 0) | (FontItalic ? FontStyle.Italic : 0)
					| (FontUnderline ? FontStyle.Underline : 0) | (FontStrikeout ? FontStyle.Strikeout : 0);
				string key = FontName + "|" + FontSize + "|" + style;
				lock (fonts)
				{
					if (!fonts.TryGetValue(key, out Font font))
						fonts[key] = font = new Font(FontName, FontSize, style, GraphicsUnit.Point);
					return font;
				}
			}
			set
			{
				FontName = value.Name;
				FontSize = value.SizeInPoints;
				FontBold = value.Bold;
				FontItalic = value.Italic;
				FontUnderline = value.Underline;
				FontStrikeout = value.Strikeout;
			}
		}
		private static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

		/// <summary>Copies every property the other style has set, padding, borders and grid lines included.</summary>
		public void AssignNonInheritedFrom(Style other)
		{
			foreach (var pair in other.values) values[pair.Key] = pair.Value;
			Padding.CopyFrom(other.Padding);
			Borders.CopyFrom(other.Borders);
			GridLines.CopyFrom(other.GridLines);
		}
	}
}
