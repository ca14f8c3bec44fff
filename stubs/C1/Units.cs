// Stand-in for ComponentOne's C1.C1Preview units and enums (not served by any registry here):
// written from the calls in EVVONEX.cs only.
using System;
using System.Globalization;

namespace C1.C1Preview
{
	public enum UnitTypeEnum { Document, Inch, Twip, Point, Mm, Cm, Pixel, Display }
	public enum AlignHorzEnum { Left, Center, Right, Justify }
	public enum AlignVertEnum { Top, Center, Bottom }
	public enum FlowAlignEnum { Left, Center, Right }
	public enum TableHeaderEnum { None, Page }
	public enum BordersSplitMode { Empty, GrowAlways }
	public enum VisibilityEnum { Visible, Hidden }
	public enum BreakEnum { None, Page }

	public struct SizeD
	{
		public SizeD(double width, double height) { Width = width; Height = height; }
		public double Width { get; set; }
		public double Height { get; set; }
	}

	public struct RectangleD
	{
		public RectangleD(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
	}

	/// <summary>A length: a value in a unit, a percentage of the parent's width, or Auto.</summary>
	public struct Unit
	{
		public Unit(double value, UnitTypeEnum units) { Value = value; Units = units; IsAuto = false; IsPercent = false; }

		/// <summary>Parses "Auto", "50%", or a number with a suffix tw, in, pt, mm, cm, px (none: the document's unit).</summary>
		public Unit(string text)
		{
			this = default(Unit);
			string s = (text ?? "").Trim().ToLowerInvariant();
			if (s == "auto" || s == "") { IsAuto = true; return; }
			if (s.EndsWith("%")) { IsPercent = true; Value = Parse(s.TrimEnd('%')); return; }
			string[] suffixes = { "tw", "in", "pt", "mm", "cm", "px" };
			UnitTypeEnum[] types = { UnitTypeEnum.Twip, UnitTypeEnum.Inch, UnitTypeEnum.Point, UnitTypeEnum.Mm, UnitTypeEnum.Cm, UnitTypeEnum.Pixel };
			Units = UnitTypeEnum.Document;
			for (int i = 0; i < suffixes.Length; i++)
				if (s.EndsWith(suffixes[i])) { Units = types[i]; s = s.Substring(0, s.Length - 2); break; }
			Value = Parse(s);
		}

		private static double Parse(string s) => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

		public double Value { get; private set; }
		public UnitTypeEnum Units { get; private set; }
		public bool IsAuto { get; private set; }
		public bool IsPercent { get; private set; }

		public static implicit operator Unit(string text) => new Unit(text);

		/// <summary>Units of each kind in one inch.</summary>
		public static double PerInch(UnitTypeEnum type)
		{
			switch (type)
			{
				case UnitTypeEnum.Twip: return 1440;
				case UnitTypeEnum.Point: return 72;
				case UnitTypeEnum.Mm: return 25.4;
				case UnitTypeEnum.Cm: return 2.54;
				case UnitTypeEnum.Pixel: return 96;
				case UnitTypeEnum.Display: return 300;
				default: return 1;
			}
		}

		/// <summary>Converts to another unit; a Document unit counts as inches here (the document resolves its own).</summary>
		public double ConvertUnit(UnitTypeEnum type) => ToInches(UnitTypeEnum.Inch) * PerInch(type);

		internal double ToInches(UnitTypeEnum documentUnit, double parent = 0)
		{
			if (IsAuto) return 0;
			if (IsPercent) return parent * Value / 100.0;
			return Value / PerInch(Units == UnitTypeEnum.Document ? documentUnit : Units);
		}
	}

	public struct UnitPoint
	{
		public UnitPoint(Unit x, Unit y) { X = x; Y = y; }
		public Unit X { get; set; }
		public Unit Y { get; set; }
	}
}
