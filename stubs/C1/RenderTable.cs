// Stand-in for ComponentOne's C1.C1Preview tables (not served by any registry here):
// written from the calls in EVVONEX.cs only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace C1.C1Preview
{
	public class TableVector
	{
		internal TableVector(Style style) { Style = style; }
		public Style Style { get; }
		public Unit Width { get; set; } = "Auto";
		internal List<TableCell> Cells = new List<TableCell>();
	}

	public class TableVectorGroup
	{
		internal TableVectorGroup(int start, int count, Style style) { Start = start; Count = count; Style = style; }
		public Style Style { get; }
		public TableHeaderEnum Header { get; set; }
		internal int Start, Count;
		internal bool Contains(int row) => row >= Start && row < Start + Count;
	}

	public class TableVectorCollection
	{
		private readonly RenderTable table;
		private readonly bool rows;
		internal TableVectorCollection(RenderTable table, bool rows) { this.table = table; this.rows = rows; }

		public TableVector this[int index] { get { table.Grow(rows ? index : -1, rows ? -1 : index); return table.Vectors(rows)[index]; } }
		public int Count => table.Vectors(rows).Count;

		public void Insert(int index)
		{
			table.Grow(rows ? index - 1 : -1, rows ? -1 : index - 1);
			if (rows) table.RowList.Insert(index, table.NewVector());
			else
			{
				table.ColList.Insert(index, table.NewVector());
				foreach (TableVector row in table.RowList) if (row.Cells.Count > index) row.Cells.Insert(index, null);
			}
		}

		public void Delete(int index) => Delete(index, 1);
		public void Delete(int index, int count)
		{
			List<TableVector> list = table.Vectors(rows);
			count = Math.Max(0, Math.Min(count, list.Count - index));
			list.RemoveRange(index, count);
			if (!rows)
				foreach (TableVector row in table.RowList)
					if (row.Cells.Count > index) row.Cells.RemoveRange(index, Math.Min(count, row.Cells.Count - index));
		}
	}

	public class TableVectorGroupCollection
	{
		private readonly RenderTable table;
		internal TableVectorGroupCollection(RenderTable table) { this.table = table; }

		public TableVectorGroup this[int start, int count]
		{
			get
			{
				TableVectorGroup group = table.Groups.FirstOrDefault(g => g.Start == start && g.Count == count);
				if (group == null)
				{
					table.Grow(start + count - 1, -1);
					table.Groups.Add(group = new TableVectorGroup(start, count, new Style(() => table.Style)));
				}
				return group;
			}
		}
	}

	public class TableCell
	{
		private readonly RenderTable table;
		private RenderObject renderObject;
		internal int Row, Col;

		internal TableCell(RenderTable table)
		{
			this.table = table;
			Style = new Style(() => table.CellStyle, () => table.SiblingStyles(Row, Col));
		}

		public Style Style { get; }
		public Style CellStyle => Style;

		public RenderObject RenderObject
		{
			get => renderObject;
			set
			{
				renderObject = value;
				if (value != null) { value.Parent = table; value.ParentStyle = Style; }
			}
		}

		/// <summary>The text of the cell; setting it gives the cell a RenderText.</summary>
		public string Text
		{
			get => (renderObject as RenderText)?.Text ?? "";
			set => RenderObject = new RenderText(value);
		}
	}

	public class TableCellCollection
	{
		private readonly RenderTable table;
		internal TableCellCollection(RenderTable table) { this.table = table; }

		public TableCell this[int row, int col]
		{
			get
			{
				table.Grow(row, col);
				List<TableCell> cells = table.RowList[row].Cells;
				while (cells.Count <= col) cells.Add(null);
				if (cells[col] == null) cells[col] = new TableCell(table);
				cells[col].Row = row;
				cells[col].Col = col;
				return cells[col];
			}
		}
	}

	/// <summary>A table: Cells, Rows and Cols grow on use; its header rows repeat on each page it spans.</summary>
	public class RenderTable : RenderObject
	{
		internal List<TableVector> RowList = new List<TableVector>(), ColList = new List<TableVector>();
		internal List<TableVectorGroup> Groups = new List<TableVectorGroup>();

		public RenderTable()
		{
			CellStyle = new Style(() => Style);
			Cells = new TableCellCollection(this);
			Rows = new TableVectorCollection(this, true);
			Cols = new TableVectorCollection(this, false);
			RowGroups = new TableVectorGroupCollection(this);
			Width = "100%";
		}

		public TableCellCollection Cells { get; private set; }
		public TableVectorCollection Rows { get; private set; }
		public TableVectorCollection Cols { get; private set; }
		public TableVectorGroupCollection RowGroups { get; private set; }
		public Style CellStyle { get; private set; }
		public bool RepeatGridLinesHorz { get; set; }
		public BordersSplitMode BordersSplitHorzMode { get; set; }

		internal TableVector NewVector() => new TableVector(new Style(() => Style));
		internal List<TableVector> Vectors(bool rows) => rows ? RowList : ColList;

		internal void Grow(int row, int col)
		{
			while (RowList.Count <= row) RowList.Add(NewVector());
			while (ColList.Count <= col) ColList.Add(NewVector());
		}

		internal IEnumerable<Style> SiblingStyles(int row, int col)
		{
			if (row < RowList.Count) yield return RowList[row].Style;
			for (int i = Groups.Count - 1; i >= 0; i--)
				if (Groups[i].Contains(row)) yield return Groups[i].Style;
			if (col < ColList.Count) yield return ColList[col].Style;
		}

		internal TableCell CellAt(int row, int col)
		{
			List<TableCell> cells = RowList[row].Cells;
			if (col >= cells.Count || cells[col] == null) return null;
			cells[col].Row = row;
			cells[col].Col = col;
			return cells[col];
		}

		internal bool IsHeaderRow(int row) => Groups.Any(g => g.Header == TableHeaderEnum.Page && g.Contains(row));

		internal double CellPadding(Measure m, TableCell cell, bool horizontal)
		{
			Offsets a = CellStyle.Padding, b = cell?.Style.Padding ?? new Offsets();
			return horizontal
				? m.In(a.Left, 0) + m.In(a.Right, 0) + m.In(b.Left, 0) + m.In(b.Right, 0)
				: m.In(a.Top, 0) + m.In(a.Bottom, 0) + m.In(b.Top, 0) + m.In(b.Bottom, 0);
		}

		/// <summary>Column widths: set ones (a percentage is of the table's width), the rest share what is left or take their content's width.</summary>
		internal double[] ColumnWidths(Measure m, double parent)
		{
			int n = ColList.Count;
			double[] widths = new double[n];
			bool autoTable = Width.IsAuto;
			double tableWidth = autoTable ? 0 : m.In(Width, parent);
			double used = 0;
			List<int> autos = new List<int>();
			for (int c = 0; c < n; c++)
			{
				Unit w = ColList[c].Width;
				if (w.IsAuto) { autos.Add(c); continue; }
				widths[c] = w.IsPercent && autoTable ? 0 : m.In(w, tableWidth);
				used += widths[c];
			}
			foreach (int c in autos)
			{
				if (!autoTable) widths[c] = Math.Max(0, (tableWidth - used) / autos.Count);
				else
					for (int r = 0; r < RowList.Count; r++)
					{
						TableCell cell = CellAt(r, c);
						if (cell?.RenderObject != null)
							widths[c] = Math.Max(widths[c], cell.RenderObject.NaturalWidth(m, parent) + CellPadding(m, cell, true));
					}
			}
			return widths;
		}

		internal double RowHeight(Measure m, int row, double[] widths)
		{
			double height = m.Text("Ag", CellStyle, float.MaxValue).Height + CellPadding(m, null, false);
			bool any = false;
			for (int c = 0; c < widths.Length; c++)
			{
				TableCell cell = CellAt(row, c);
				if (cell?.RenderObject == null) continue;
				double h = cell.RenderObject.BlockHeight(m, Math.Max(widths[c] - CellPadding(m, cell, true), 0.01)) + CellPadding(m, cell, false);
				height = any ? Math.Max(height, h) : h;
				any = true;
			}
			return height;
		}

		internal override double NaturalWidth(Measure m, double parent) => ColumnWidths(m, parent).Sum();
		internal override double HeightAt(Measure m, double width)
		{
			double[] widths = ColumnWidths(m, width);
			return Enumerable.Range(0, RowList.Count).Sum(r => RowHeight(m, r, widths));
		}

		internal override void Draw(Painter p, RectangleF r) => p.DrawTable(this, r, Enumerable.Range(0, RowList.Count).ToList());
	}
}
