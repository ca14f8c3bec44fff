/*
 * Drives the EVVONEX printing API through the OI helpers and checks the document it builds:
 * tables, cell properties, shapes, page layout, headers and printer settings. Every argument is
 * passed as a string, with fields joined by FM and values by VM. Each test starts with Init, which
 * reopens the shared singleton and begins a new document. The EVVONEX collection stops these tests
 * from running at the same time as the output tests, which use the same instance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using C1.C1Preview;
using Xunit;
using static SysaRen.Tests.OI;

namespace SysaRen.Tests
{
    [Collection("EVVONEX")]
    public class LayoutTests
    {
        /// <summary>
        /// Builds count body rows, each holding the text Item i and the number i, joined by FM as
        /// ADDTABLE expects.
        /// </summary>
        private static string Rows(int count) => string.Join(FM.ToString(), Enumerable.Range(1, count).Select(i => V("Item " + i, i)));

        [Fact]
        public void AddTablePutsATableInTheFlow()
        {
            Init();
            Assert.Equal(1, Set("ADDTABLE", V("<2880", ">1440"), V("Item", "Qty"), Rows(3), "255", "", "", F(7, "C")));

            Assert.True(Numbers(Get("POS"))[1] > 0);
            // Without STARTTABLE, the table goes straight into the flow and moves the position
            // down. A TABLECELL query afterwards answers -4 instead of a cell value.
            Assert.Equal("-4", Get("TABLECELL", F(19, 1, 1)));
        }

        [Fact]
        public void TableCellsSetAndGetAsOIcountsThem()
        {
            Init();
            Set("STARTTABLE");
            Set("ADDTABLE", V("<2880", ">1440"), V("Item", "Qty"), Rows(2), "", "", "", "");
            // The second ADDTABLE, with blank widths and headers, adds its rows to the open table.
            // The table then has a header row and four body rows, which read back as 5 rows.
            Set("ADDTABLE", "", "", Rows(2), "", "", "1", "");

            Assert.Equal(1, Set("TABLECELL", F(25, 1, 1, "", "", 1)));
            Assert.Equal("1", Get("TABLECELL", F(25, 1, 1)));
            Assert.Equal("0", Get("TABLECELL", F(25, 1, 2)));
            // After the property code come start row, start column, end row, end column and value.
            // The read at row 3, column 2 shows that the whole range took the value.
            Set("TABLECELL", F(20, 2, 2, 3, 2, 255));
            Set("TABLECELL", F(21, 2, 1, "", "", 65280));
            Set("TABLECELL", F(23, 0, 1, 0, 2, "Arial"));
            Set("TABLECELL", F(24, 0, 1, 0, 2, 14));
            Assert.Equal("255", Get("TABLECELL", F(20, 3, 2)));
            Assert.Equal("65280", Get("TABLECELL", F(21, 2, 1)));
            Assert.Equal("Arial", Get("TABLECELL", F(23, 0, 2)));
            Assert.Equal("14", Get("TABLECELL", F(24, 0, 1)));
            Assert.Equal("5", Get("TABLECELL", F(1, 0, 1)));
            Assert.Equal("2", Get("TABLECELL", F(2, 0, 1)));
            Assert.Equal(-9, Set("TABLECELL", F(99, 1, 1)));

            double before = Numbers(Get("POS"))[1];
            // ENDTABLE places the collected table in the flow and moves the position down. A
            // second ENDTABLE, with no table open, answers 0.
            Assert.Equal(1, Set("ENDTABLE"));
            Assert.True(Numbers(Get("POS"))[1] > before);
            Assert.Equal(0, Set("ENDTABLE"));
        }

        [Fact]
        public void TableCellRowsAndColumnsGrowAndShrink()
        {
            Init();
            Set("STARTTABLE");
            Set("ADDTABLE", V("1440", "1440"), V("A", "B"), Rows(3), "", "", "", "");

            // Code 3 inserts a row, taking the count from 4 to 5, and code 6 deletes a column,
            // leaving 1.
            Set("TABLECELL", F(3, 2, 1));
            Assert.Equal("5", Get("TABLECELL", F(1, 0, 1)));
            Set("TABLECELL", F(6, 0, 2));
            Assert.Equal("1", Get("TABLECELL", F(2, 0, 1)));
            // Setting 2 rows reads back as 3, while setting 3 columns reads back as 3, so the row
            // count that is set and the one that is read differ by one.
            Set("TABLECELL", F(1, 0, 1, "", "", 2));
            Assert.Equal("3", Get("TABLECELL", F(1, 0, 1)));
            Set("TABLECELL", F(2, 0, 1, "", "", 3));
            Assert.Equal("3", Get("TABLECELL", F(2, 0, 1)));
        }

        [Fact]
        public void ShapesAndPicturesTakeTheLineAndFillStyles()
        {
            Init(page: F(0.5, 1, 0.5, 0.5));
            Set("LINESTYLE", F(1, "", 255), "1");
            Assert.Equal(F(1, 0, 255), Get("LINESTYLE"));
            // The API fills in a blank width from the style and the last argument. Style 0 gives 5
            // without that argument and 40 with "2", while styles 1 and 5 give 0.
            Set("LINESTYLE", F(0, "", 16711680));
            Assert.Equal(F(0, 5, 16711680), Get("LINESTYLE"));
            Set("LINESTYLE", F(5));
            Assert.Equal(F(5, 0, 0), Get("LINESTYLE"));
            Set("LINESTYLE", F(0, "", 255), "2");
            Assert.Equal(F(0, 40, 255), Get("LINESTYLE"));
            Set("FILLSTYLE", F(4, 255));

            string bmp = Path.Combine(Path.GetTempPath(), "evvonex-shape.bmp");
            using (Bitmap bitmap = new Bitmap(96, 96)) bitmap.Save(bmp);
            // The trailing "1" puts the shape in the page watermark. The POLYLINE call without it
            // is missing from the watermark list checked below.
            Assert.Equal(1, Set("LINE", F(0, 1, 5, 1), "1"));
            Assert.Equal(1, Set("RECT", F(0, 2, 1, 3), "1"));
            Assert.Equal(1, Set("ELLIPSE", F(1, 2, 2, 3, 0, 0), "1"));
            Assert.Equal(1, Set("ELLIPSE", F(1, 2, 2, 3, 90, 180), "1"));
            Assert.Equal(1, Set("DRAWCIRCLE", F(3, 3, 0.5, 0, 0), "1"));
            Assert.Equal(1, Set("POLYGON", F(V(0, 0), V(1, 0), V(1, 1)), "1"));
            Assert.Equal(1, Set("POLYLINE", F(V(0, 0), V(1, 1)), ""));
            Assert.Equal(1, Set("BMP", bmp, F(1, 1, 2, 2), "", "1"));

            var repeated = Document.PageLayout.Watermark.Children;
            Assert.Equal(new[] { "RenderLine", "RenderRectangle", "RenderEllipse", "RenderPie", "RenderEllipse", "RenderPolygon", "RenderImage" }, repeated.Select(o => o.GetType().Name));
            RenderLine line = (RenderLine)repeated[0];
            // Coordinates are shifted by the first two INIT page values, 0.5 across and 1 down.
            // The line at y 1 lands at 2, the rectangle at y 2 lands at 3, and the circle centred
            // at 3,3 with radius 0.5 has its corner at 2.5,2.5, giving 3.0,3.5.
            Assert.Equal(line.Y1.Value, line.Y2.Value);
            Assert.Equal(2.0, line.Y1.Value);
            Assert.Equal(3.0, repeated[1].Y.Value);
            Assert.Equal(new[] { 3.0, 3.5 }, new[] { repeated[4].X.Value, repeated[4].Y.Value });
        }

        [Fact]
        public void PageLayoutCommands()
        {
            Init();
            Set("TEXT", "First page");
            Set("PAGESIZE", F("", "", 5));
            // Paper code 5 answers 8.5 by 14 with four decimals. Margins are shown without the
            // leading zero, as in .7500.
            Assert.Equal(F("8.5000", "14.0000", "5"), Get("PAGESIZE"));
            Set("MARGIN", F(1, 0.75, 1.25, 0.6));
            Assert.Equal(F("1.0000", ".7500", "1.2500", ".6000"), Get("MARGIN"));
            Set("ORIENTATION", "1");
            Assert.Equal("1", Get("ORIENTATION"));
            Assert.Equal(F("8.5000", "14.0000", "5"), Get("PAGESIZE"));

            Set("POS", F(0, 2));
            Assert.Equal(2.0, Numbers(Get("POS"))[1], 3);
            Set("PAGEBREAK");
            Assert.Equal("2", Get("PAGE"));
            // A page break moves to the next page and resets the vertical position to 0. Eighty
            // lines of text then overflow onto a third page.
            Assert.Equal(0, Numbers(Get("POS"))[1]);
            for (int i = 0; i < 80; i++) Set("TEXT", "Line " + i);
            Assert.Equal("3", Get("PAGE"));
        }

        [Fact]
        public void PageColumnsFillBeforeANewPage()
        {
            // With this layout, 100 lines stay on page 1, while the default layout of the second
            // Init needs a second page.
            Init(layout: F(0, 1, "", V(2)));
            for (int i = 0; i < 100; i++) Set("TEXT", "Line " + i);
            Assert.Equal("1", Get("PAGE"));

            Init();
            for (int i = 0; i < 100; i++) Set("TEXT", "Line " + i);
            Assert.Equal("2", Get("PAGE"));
        }

        [Fact]
        public void HeadersAndFootersWithPageAndDateCodes()
        {
            Init();
            Set("HEADER", F("'D'" + VM + "Report" + VM + "Page 'P' of 'PP'"));
            Set("FOOTER", "Footer 'P'");
            Set("FONTHEADFOOT", F("DejaVu Sans", 9, "", 1, 0, 0, 0, 255), "");

            Assert.Equal(F("'D'" + VM + "Report" + VM + "Page 'P' of 'PP'", "", ""), Get("HEADER"));
            Assert.Equal(F("Footer 'P'", ""), Get("FOOTER"));
            Assert.Equal(F("DejaVu Sans", 9, "", 1, 0, 0, 0, 255, ""), Get("FONTHEADFOOT"));

            RenderTable header = (RenderTable)((RenderArea)Document.PageLayout.PageHeader).Children.Single();
            // The header splits on VM into the three cells of a one-row table. 'D' is already
            // today's date in the cell text, 'P' becomes [PageNo] and 'PP' becomes [PageCount].
            Assert.Equal(DateTime.Now.ToString("MM/dd/yyyy"), header.Cells[0, 0].Text);
            Assert.Equal("Page [PageNo] of [PageCount]", header.Cells[0, 2].Text);
            Assert.True(header.Cells[0, 0].RenderObject.Style.FontBold);
            RenderTable footer = (RenderTable)((RenderArea)Document.PageLayout.PageFooter).Children.Single();
            Assert.Equal("Footer [PageNo]", footer.Cells[0, 0].Text);
        }

        [Fact]
        public void PrinterSettingsReadBack()
        {
            Init(printer: "PDF");
            Set("COPIES", "3");
            Set("COLLATE", "1");
            Set("DUPLEX", "2");

            Assert.Equal("3", Get("COPIES"));
            Assert.Equal("2", Get("DUPLEX"));
            Assert.Equal("PDF", Get("CURRENTDEVICE"));
            Assert.Contains("PDF", Get("DEVICES").Split(FM));
            Assert.NotEmpty(Get("FONTS").Split(FM));
            Assert.All(Get("PAGESIZES").Split(FM), s => Assert.True(int.TryParse(s, out _)));
            Assert.NotNull(Get("PAPERBINS"));
            Assert.Contains(Get("SUPPORTCOPIES"), new[] { "0", "1" });
            Assert.Equal(F("BETA", "LANVELIN Print Utility"), Get("VERSION"));
            Set("DUPLEX", "9");
            // An unsupported duplex value reads back as 1.
            Assert.Equal("1", Get("DUPLEX"));
        }
    }
}
