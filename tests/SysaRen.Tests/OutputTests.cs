/*
 * Runs whole print jobs through EVVONEX and checks what comes out at TERM or from
 * PrintReportTableList. This covers exported PDF, RTF and HTML files, the preview viewer, and PDFs
 * written by the printers named PDF and PDF2. Printed output is detected by watching each
 * printer's output folder. Modal dialogs are answered by a timer that finds the open form and
 * works its controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using LANVELIN.Unicode.EVVONEX;
using Xunit;
using static SysaRen.Tests.OI;

namespace SysaRen.Tests
{
    [Collection("EVVONEX")]
    public class OutputTests
    {
        /// <summary>
        /// A new GUID for each file keeps runs from reading each other's output.
        /// </summary>
        private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "evvonex-" + Guid.NewGuid().ToString("N") + extension);

        /// <summary>
        /// Counts page objects in the PDF text. The negative lookahead skips /Type /Pages, which is
        /// the page tree node.
        /// </summary>
        private static int PdfPages(string path) => Regex.Matches(File.ReadAllText(path, System.Text.Encoding.ASCII), @"/Type\s*/Page\b(?!s)").Count;

        /// <summary>
        /// Writes a three-part header, the given number of text lines and a two-column table; 90
        /// lines are enough to reach several pages.
        /// </summary>
        private static void Job(int lines)
        {
            Set("HEADER", "Report" + VM + "" + VM + "Page 'P'");
            for (int i = 0; i < lines; i++) Set("TEXT", "Line " + i);
            Set("ADDTABLE", V("1440", "1440"), V("A", "B"), F(V(1, 2), V(3, 4)), "", "", "", "7");
        }

        [Fact]
        public void TermExportsAPdfWithTheReportedPages()
        {
            string pdf = TempFile(".pdf");
            // Export type 6 with a path makes TERM write a PDF there. The page count reported
            // before TERM must match the pages in the file.
            Init(doc: F("Report", "", 6, pdf), window: V("4", "", "", "2"));
            Job(90);
            string pages = Get("PAGE");
            Set("TERM");

            Assert.Equal("%PDF", File.ReadAllText(pdf).Substring(0, 4));
            Assert.Equal(int.Parse(pages), PdfPages(pdf));
            Assert.True(PdfPages(pdf) >= 2);
        }

        [Fact]
        public void TermExportsRtfAndHtml()
        {
            string rtf = TempFile(".rtf"), html = TempFile(".html");
            // Export types 1 and 2 give RTF and HTML. Pictures come out as PNG blips in RTF and as
            // img tags in HTML, and the HTML title is the document name.
            Init(doc: F("Report", "", 1, rtf));
            Job(3);
            Set("TERM");
            Init(doc: F("Report", "", 2, html));
            Job(3);
            Set("TERM");

            Assert.StartsWith("{\\rtf1", File.ReadAllText(rtf));
            Assert.Contains("\\pngblip", File.ReadAllText(rtf));
            Assert.Contains("<img ", File.ReadAllText(html));
            Assert.Contains("<title>Report</title>", File.ReadAllText(html));
        }

        [Fact]
        public void TermInPreviewModeShowsTheViewer()
        {
            // Window style 2 shows the viewer after TERM, and DoEvents lets it appear before the
            // checks run.
            Init(window: V("2", "", "", "0"));
            Job(90);
            Set("TERM");
            Viewer viewer = OI.Viewer;
            Application.DoEvents();

            Assert.True(viewer.Visible);
            Assert.Equal(int.Parse(Get("PAGE")), viewer.PrintPreview.NavigationPanel.Items.Count);
            Assert.True(viewer.NavPaneVisible);
            Assert.Equal("", Get("CANCEL"));
            Assert.Equal(1, Set("FOCUS"));
            viewer.Close();
            // CANCEL answers empty while the viewer is open and 1 once it has been closed.
            Assert.Equal("1", Get("CANCEL"));
        }

        /// <summary>Runs a job and waits for what CUPS's PDF printer writes to ~/PDF (~/PDF2 for PDF2); answers the new files once written.</summary>
        private static string[] FilesPrintedBy(Action job, string printer = "PDF")
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), printer);
            Directory.CreateDirectory(folder);
            string[] before = Directory.GetFiles(folder, "*.pdf"), printed;
            job();

            Stopwatch watch = Stopwatch.StartNew();
            while (((printed = Directory.GetFiles(folder, "*.pdf").Except(before).ToArray()).Length == 0 || !printed.All(f => File.ReadAllText(f).Contains("%%EOF"))) && watch.Elapsed < TimeSpan.FromSeconds(60)) Thread.Sleep(250);
            return printed;
        }

        [Fact]
        public void TermInPrintModePrintsToTheNamedPrinter()
        {
            Assert.Single(FilesPrintedBy(() =>
            {
                Init(doc: "Printed", window: V("0"), printer: "PDF");
                Job(3);
                Set("TERM");
            }));
        }

        [Fact]
        public void TermInWindowStyleFivePlacesTheViewerWhereInitSays()
        {
            Init(window: F(V("5", "0", "0", "0"), "100", "100", "80", "700", "600"));
            Job(3);
            Set("TERM");
            Viewer viewer = OI.Viewer;
            Application.DoEvents();

            // After the style, the second to fifth fields act as left, top, right and bottom. 700
            // − 100 gives width 600 and 600 − 80 gives height 520. The field straight after the
            // style does not enter the bounds.
            Assert.Equal(new System.Drawing.Rectangle(100, 80, 600, 520), viewer.Bounds);
            viewer.Close();
        }

        /// <summary>Opens the API and runs a one-column, one-row report to the given printer or export type (no save path).</summary>
        private static void OneRowReport(string preview, string printer, string export = "")
        {
            Open();
            // The printer name and the export type sit in the thirteenth and fourteenth option
            // fields. One column and one row follow, and the last two arguments stay empty.
            Api.PrintReportTableList(preview, F("Audit", "Example Mx", 0, 1, 15790320, 0, "", "", "", 0, "", "", printer, export), V("Name", "S", 200, 0, 1, 0, 0, 1, 0, "L"), V("Row", 1), "", "");
        }

        [Fact]
        public void PrintReportTableListDirectPrintsToTheNamedPrinter()
        {
            string pdf = Assert.Single(FilesPrintedBy(() => OneRowReport("Direct", "PDF")));
            // A box of 792 by 612 points is 11 by 8.5 inches with the width the larger side.
            Assert.Contains("/MediaBox [0 0 792 612]", File.ReadAllText(pdf));
        }

        /// <summary>Answers the next dialog as its user would, once it is open; closes it if the controls are not found.</summary>
        private static void Answer(Action<Form> user)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 250 };
            timer.Tick += (s, e) =>
            {
                // The WinForms timer ticks on the UI thread while the modal dialog runs, and it
                // takes the last modal form open. It stops before acting, so the answer runs once.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Stop();
                // First throws InvalidOperationException when no control matches, and the dialog
                // is then closed so the job can go on.
                try { user(dialog); } catch (InvalidOperationException) { dialog.Close(); }
            };
            timer.Start();
        }

        private static IEnumerable<Control> Controls(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        [Fact]
        public void PrintReportTableListDialogPrintsToThePrinterTheUserPicks()
        {
            Assert.Single(FilesPrintedBy(() =>
            {
                Answer(dialog =>
                {
                    // Files are awaited in the PDF2 folder, so the pick made in the dialog must
                    // win over the PDF named in the options.
                    Controls(dialog).OfType<ComboBox>().First().SelectedItem = "PDF2";
                    Controls(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                });
                OneRowReport("Dialog", "PDF");
            }, "PDF2"));
        }

        [Fact]
        public void PrintReportTableListSavesAnExportWithoutAPathUnderItsOwnType()
        {
            string path = TempFile("");
            Answer(dialog =>
            {
                Controls(dialog).OfType<ComboBox>().First(c => c.Text == "").Text = path;
                Controls(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
            OneRowReport("Direct", "", "RTF");

            // The path had no extension, so the export lands at the path with .rtf added.
            Assert.StartsWith("{\\rtf1", File.ReadAllText(path + ".rtf"));
        }

        private static int ReportPages(int rows, int groups = 1)
        {
            string pdf = TempFile(".pdf");
            // The groups argument goes in the fourth option field and the save path in the
            // fifteenth, so each call writes a fresh PDF to count.
            string options = F("Audit", "Example Mx", 0, groups, 15790320, 0, "", "", "", 0, "", "", "", "PDF", pdf);
            string columns = F(V("Name", "S", 200, 0, 1, 0, 0, 1, 0, "L"), V("Amount", "N", 100, 0, 1, 0, 0, 1, 0, "R"));
            string body = string.Join(FM.ToString(), Enumerable.Range(1, rows).Select(i => V("Row " + i, i * 10)));
            Open();
            Api.PrintReportTableList("Direct", options, columns, body, F(V("Total", 1)), "");
            return PdfPages(pdf);
        }

        [Fact]
        public void PrintReportTableListWritesAPdfThatGrowsWithTheRows()
        {
            // An empty body still gives one page. Ten rows fit on one page with or without
            // grouping, and 200 rows need more than two pages.
            Assert.Equal(1, ReportPages(0));
            int few = ReportPages(10), many = ReportPages(200);
            Assert.Equal(1, few);
            Assert.Equal(1, ReportPages(10, 0));
            Assert.True(many > 2);
        }

        [Fact]
        public void TestPreviewShowsTheSampleAcrossItsPages()
        {
            Open();
            Api.TestPreview(true);

            // TestPreview opens a viewer titled Sample, and the last such form is the one taken.
            Viewer viewer = Application.OpenForms.OfType<Viewer>().Last(v => v.Text == "Sample");
            Assert.True(viewer.Visible);
            Assert.True(viewer.Document.Pages.Count > 5);
            viewer.Close();
        }
    }
}
