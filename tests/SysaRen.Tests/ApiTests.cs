/*
 * Tests that drive the EVVONEX API by command name, through the Set and Get helpers, and check the
 * answers that come back. The checks cover closing without a licence, reading back settings, how
 * POS moves as text is added, measuring, and the Error form. Every test except the first calls
 * Init before its commands.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.C1Preview;
using LANVELIN.Unicode.EVVONEX;
using Xunit;
using static SysaRen.Tests.OI;

namespace SysaRen.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other. That matters here
    /// because the tests read and close forms from Application.OpenForms, which the whole process
    /// shares.
    /// </summary>
    [Collection("EVVONEX")]
    public class ApiTests
    {
        [Fact]
        public void InitWithoutALicenceLeavesTheApiClosed()
        {
            Open(false);
            // Without a licence, INIT answers 0 and VERSION reads back as "", the same closed
            // state that Program reports.
            Api.Init(new string(new[] { (char)255, FM, VM }), "10.2", "");

            Assert.Equal(0, Set("INIT", "Doc"));
            Assert.Equal("", Get("VERSION"));
            // CheckLicense swallows any exception, so a licence that cannot be loaded also gives
            // false here.
            Assert.False(new License().CheckLicense());
        }

        [Fact]
        public void InitStartsADocument()
        {
            Assert.Equal(1, Init(page: F("0.75", "1", "0.5", "0.5", "", "", "1"), layout: F("1", "1")));

            // Margins come back with four decimals and no leading zero: 0.75 becomes ".7500" and 1
            // becomes "1.0000".
            Assert.Equal(F(".7500", "1.0000", ".5000", ".5000"), Get("MARGIN"));
            Assert.Equal("1", Get("ORIENTATION"));
            Assert.Equal(F("8.5000", "11.0000", "1"), Get("PAGESIZE"));
            Assert.Equal("1", Get("PAGE"));
            // An unknown command answers -4 from Set, and Get gives the same code as text.
            Assert.Equal(-4, Set("NOSUCHCOMMAND"));
            Assert.Equal("-4", Get("NOSUCHCOMMAND"));
        }

        [Fact]
        public void AFailingCommandOpensTheErrorForm()
        {
            Init();
            // A missing bitmap makes BMP answer 0 and opens exactly one Error form holding the
            // FileNotFoundException. The form is closed afterwards so that Single in a later test
            // does not find it still open.
            Assert.Equal(0, Set("BMP", "/no/such/file.bmp", F(0, 0, 1, 1)));

            Error error = Application.OpenForms.OfType<Error>().Single();
            Assert.IsType<FileNotFoundException>(error.Exception);
            error.Close();
        }

        [Fact]
        public void TextFlowsDownThePage()
        {
            Init();
            double start = Numbers(Get("POS"))[1];
            Set("TEXT", "First line");
            double after = Numbers(Get("POS"))[1];
            Set("TEXT", F("Two", "lines"));

            // The second number of POS is the vertical position. It starts at 0 and grows with
            // each TEXT, so two lines move it more than 1.5 times as far as one line.
            Assert.Equal(0, start);
            Assert.True(after > 0);
            Assert.True(Numbers(Get("POS"))[1] > after * 1.5);
            Assert.Equal(1, Set("TEXTXY", "At a place", F(1, 2), F("Arial", 12)));
            Assert.Equal(1, Set("TEXTBOX", "In a box", F(1, 3, 2, 1), "", "", F("C", "C", "1")));
            // TEXTXY and TEXTBOX place text at given coordinates and leave POS alone. After one
            // line plus two lines, POS stands at three line heights (after * 3), checked to three
            // decimals.
            Assert.Equal(after * 3, Numbers(Get("POS"))[1], 3);
        }

        [Fact]
        public void TextColFollowsTheHeaderColumns()
        {
            Init();
            Set("HEADER", "Title", F(1, 2), "", F("L", "R"));
            Set("TEXTCOL", F(V("a", "b"), V("c", "d")));

            // Header column widths of 1 and 2 inches read back in twips: 1 * 1440 = 1440 and 2 *
            // 1440 = 2880. The L and R alignments come back as "<" and ">".
            Assert.Equal(F("Title", V("~<1440", "~>2880"), ""), Get("HEADER"));
            Assert.True(Numbers(Get("POS"))[1] > 0);
        }

        [Fact]
        public void FontIndentAndRtfReadBack()
        {
            Init();
            Set("FONT", F("Arial", 12, "C", 1, 0, 1, 0, 255, 0, 1));
            Set("INDENT", F(0.5, 0.25, 0.1, "", 0.2, 0.3));
            Set("ENABLERTF", "1");
            Set("TEXTRTF", "{\\rtf1 {\\b Bold} text\\par}");

            // Ten font values go in and nine come back; the ninth value set, 0, is not in the
            // answer.
            Assert.Equal(F("Arial", 12, "C", 1, 0, 1, 0, 255, 1), Get("FONT"));
            // An empty fourth indent stays empty, while the other values are formatted to four
            // decimals.
            Assert.Equal(F(".5000", ".2500", ".1000", "", ".2000", ".3000"), Get("INDENT"));
            Assert.Equal("1", Get("ENABLERTF"));
            Assert.True(Numbers(Get("POS"))[1] > 0);
        }

        [Fact]
        public void MeasuringAnswersSizes()
        {
            Init();
            Set("CALCTEXT", "short");
            double[] small = Numbers(Get("CALCTEXT"));
            Set("CALCTEXT", "a much longer line of text");
            double[] wide = Numbers(Get("CALCTEXT"));
            Set("CALCTEXT", F("two", "lines"));
            double[] tall = Numbers(Get("CALCTEXT"));
            // The first number of CALCTEXT is the width and the second the height. A longer line
            // is wider, and two lines are taller than 1.5 times one line.
            Assert.True(wide[0] > small[0] && tall[1] > small[1] * 1.5);

            Set("CALCTEXTRTF", "{\\rtf1 rich\\par}");
            Assert.True(Numbers(Get("CALCTEXTRTF"))[0] > 0);

            Set("CALCTABLE", F(V("1440", "720"), V("a", "b")));
            double[] oneRow = Numbers(Get("CALCTABLE"));
            Set("CALCTABLE", F(V("1440", "720"), V("a", "b"), V("c", "d")));
            double[] twoRows = Numbers(Get("CALCTABLE"));
            // Columns of 1440 and 720 twips make 1440/1440 + 720/1440 = 1.5 inches, checked to two
            // decimals.
            Assert.Equal(1.5, oneRow[0], 2);
            Assert.True(twoRows[1] > oneRow[1] * 1.5);

            Set("CALCMAXLEN", new string('W', 400), "1");
            int fits = int.Parse(Get("CALCMAXLEN"));
            // Only the number of W characters that fit is checked, and it must fall between 3 and
            // 20.
            Assert.InRange(fits, 3, 20);

            string bmp = Path.Combine(Path.GetTempPath(), "evvonex-calc.bmp");
            // At 96 dpi, 192 by 96 pixels measure 192/96 = 2 by 96/96 = 1 inches, which CALCBMP
            // reports with four decimals.
            using (Bitmap bitmap = new Bitmap(192, 96)) { bitmap.SetResolution(96, 96); bitmap.Save(bmp); }
            Set("CALCBMP", bmp);
            Assert.Equal(F("2.0000", "1.0000"), Get("CALCBMP"));
        }
    }
}
