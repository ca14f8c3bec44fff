/*
 * Tests the LANVELIN types that read OpenInsight-style delimited strings and turn them into
 * values. The string types split text on field and value marks, and the record types parse those
 * parts into objects. A text value converts to numbers, colours, booleans and flags, with
 * fallbacks when it cannot. The generic array and map answer a default for missing entries.
 */
using System;
using System.Drawing;
using System.Linq;
using LANVELIN;
using Xunit;

namespace SysaRen.Tests
{
    public class CollectionTests
    {
        /// <summary>
        /// These are the field and value marks, the same characters as Program's FM and VM.
        /// </summary>
        const char FM = (char)254, VM = (char)253;

        [Fact]
        public void StringArrayAndTableReadOIStrings()
        {
            // The trailing FM makes an empty third item. Index 9 lies past the end, and ToInt(7)
            // on it still gives the fallback 7.
            StringArray array = new StringArray("a" + FM + "12" + FM, FM);
            Assert.Equal(3, array.Count);
            Assert.Equal(12, array[1].ToInt());
            Assert.True(array[2].IsEmpty());
            Assert.Equal(7, array[9].ToInt(7));

            string text = "r0c0" + VM + "r0c1" + FM + "r1c0";
            // With false, each FM part is a row and VM splits it into columns. The indexer takes
            // the column first, so [1, 0] is "r0c1", and the missing cell [1, 1] gives the "-"
            // fallback.
            StringTable rows = new StringTable(text, FM, VM, false);
            Assert.Equal(2, rows.RowCount);
            Assert.Equal(2, rows.ColumnCount);
            Assert.Equal("r0c1", (string)rows[1, 0]);
            Assert.Equal("-", rows[1, 1].ToString("-"));

            // With true the roles swap: each FM part becomes a column, so [0, 1] is again "r0c1".
            StringTable cols = new StringTable(text, FM, VM, true);
            Assert.Equal(2, cols.ColumnCount);
            Assert.Equal("r0c1", (string)cols[0, 1]);

            // Starting at 1 skips the leading "skip" field, so cell [0, 1] is "r1c0" from the
            // remaining text.
            StringTable part = new StringTable(new StringArray("skip" + FM + text, FM), 1, -1, VM, false);
            Assert.Equal("r1c0", (string)part[0, 1]);
        }

        [Fact]
        public void ObjectArrayParsesReportRecords()
        {
            // The test reads a width of 120 from the third value of the first record, and the
            // alignment and font from later values. The second record holds only "Total", and its
            // Visible comes back false.
            string column = string.Join(VM.ToString(), "Name", "S", "120", "0", "1", "0", "1", "1", "20", "R", "tip", "", "Arial");
            ObjectArray<ReportTableColumn> columns = new ObjectArray<ReportTableColumn>(column + FM + "Total", FM, VM);
            Assert.Equal(2, columns.Count);
            Assert.Equal(120, columns[0].Width);
            Assert.True(columns[0].Visible);
            Assert.Equal('R', columns[0].Alignment);
            Assert.Equal("Arial", columns[0].Font);
            Assert.False(columns[1].Visible);

            // From "Sum", "1" and "C", the footer gets its text, a Divider of true and an
            // Alignment of 'C'.
            ReportTableFooter footer = new ObjectArray<ReportTableFooter>("Sum" + VM + "1" + VM + "C", FM, VM).Cast<ReportTableFooter>().Single();
            Assert.Equal("Sum", footer.Text);
            Assert.True(footer.Divider);
            Assert.Equal('C', footer.Alignment);
        }

        [Fact]
        public void StringValueConversions()
        {
            // 1 + 2*256 + 3*65536 = 197121 gives red 1, green 2 and blue 3 with full alpha, so red
            // is the lowest byte.
            Assert.Equal(Color.FromArgb(255, 1, 2, 3), new StringValue((1 + 2 * 256 + 3 * 65536).ToString()).ToColor());
            Assert.Equal(Color.Red, new StringValue("red").ToColor(Color.Red));
            Assert.True(new StringValue("1").ToBool());
            Assert.True(new StringValue("true").ToBool());
            Assert.False(new StringValue("0").ToBool(true));
            // Flag names may be joined by "|" or "+" in any case, or given as a number: "8" is
            // Strikeout. An unknown name gives the fallback.
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, new StringValue("Bold|Italic").ToEnum(FontStyle.Regular));
            Assert.Equal(FontStyle.Bold | FontStyle.Underline, new StringValue("bold+underline").ToEnum(FontStyle.Regular));
            Assert.Equal(FontStyle.Strikeout, new StringValue("8").ToEnum(FontStyle.Regular));
            Assert.Equal(FontStyle.Regular, new StringValue("nothing").ToEnum(FontStyle.Regular));
            Assert.Equal(2.5, new StringValue("2.5").ToDouble());
            // Text that does not convert returns the fallback given, as "maybe", "-1" and "x" do
            // here.
            Assert.True(new StringValue("maybe").ToBool(true));
            Assert.Equal(Color.Red, new StringValue("-1").ToColor(Color.Red));
            Assert.Equal(7, new StringValue("x").ToInt(7));
            Assert.Equal((short)7, new StringValue("x").ToShort(7));
            Assert.Equal(7.5, new StringValue("x").ToDouble(7.5));
            Assert.Equal(7.5f, new StringValue("x").ToFloat(7.5f));
            Assert.False(new StringValue("2.5").IsInteger());
        }

        [Fact]
        public void ArraySetPastTheEndFillsWithDefaults()
        {
            Array<string> array = new Array<string>(() => "?");
            // Setting index 2 on an empty array fills the gap with the factory's "?". Reading
            // index 5 gives "?" without growing the array, and a negative index is ignored, so
            // Count stays 3.
            array.Set(2, "c");
            Assert.Equal(new[] { "?", "?", "c" }, array.ToArray());
            Assert.Equal("?", array[5]);
            array.Set(-1, "x");
            Assert.Equal(3, array.Count);
        }

        [Fact]
        public void MapKeepsOrderIgnoresCaseAndMovesOverwrittenKeys()
        {
            Map<int> map = new Map<int>(false, () => -1);
            map["b"] = 1;
            map["a"] = 2;
            map["c"] = 3;
            // With false, keys ignore case, so "B" replaces "b". The entry moves to the end under
            // the new spelling, and Values follow the same order.
            map["B"] = 4;

            Assert.Equal(new[] { "a", "c", "B" }, map.Keys.ToArray());
            Assert.Equal(4, map["b"]);
            Assert.Equal(-1, map["zz"]);
            Assert.Equal(new[] { 2, 3, 4 }, map.Values.ToArray());
            // A key that is not in the map, here on an empty map, answers the factory's -1.
            Assert.Equal(-1, new Map<int>(true, () => -1)["A"]);
        }
    }
}
