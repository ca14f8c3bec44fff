/*
 * Drives a print engine built on the C1 preview library through string commands. Init unlocks the
 * API and sets the delimiter characters and the caller's version; SetPrinter and GetPrinter then
 * trim and upper-case a command name and dispatch it through dictionaries of delegates. SetPrinter
 * INIT creates the shared document, viewer and printer settings and starts generation. Drawing,
 * text, table and layout commands then add content to that open document, and TERM closes it and
 * previews, prints or exports it. The table commands share addTable and startTable, so TABLECELL
 * reaches a table only when ADDTABLE ran after STARTTABLE; without STARTTABLE the table is
 * rendered and dropped at once. PrintReportTableList instead builds a whole tabular report in one
 * call on a separate document, then shows it and prints or exports it.
 */
using C1.C1Preview;
using C1.C1Preview.Export;
using C1.Win.C1Preview;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Printing = System.Drawing.Printing;

namespace LANVELIN.Unicode.EVVONEX
{
	/// <summary>
	/// Singleton that holds all engine state. Every command works on the fields below, so a result
	/// depends on the order of earlier calls and not only on the arguments.
	/// </summary>
	public sealed class EVVONEX
	{
        /// <summary>
        /// Parsed by name from PrintReportTableList's first argument. Enum.Parse also accepts digit
        /// strings, so "1" selects Dialog. An undefined number such as "7" parses without error to
        /// a value that is neither Show nor Dialog, and that value takes the direct-print path.
        /// </summary>
        private enum PreviewOptions
        {
            Show,
            Dialog,
            Direct
        }
		
		/// <summary>
		/// Handler shape for SetPrinter commands: the nine raw parameters wrapped in a StringArray,
		/// returning the numeric status that goes back to the caller.
		/// </summary>
		private delegate int SetPrinterDelegate(StringArray paramArray);
		/// <summary>
		/// Handler shape for GetPrinter commands: one StringValue in, the text reply out.
		/// </summary>
		private delegate string GetPrinterDelegate(StringValue param);

		/// <summary>
		/// Handler shape for TABLECELL actions. It receives a cell range with zero-based columns,
		/// already swapped into ascending order, plus the raw value.
		/// </summary>
		private delegate int SetTableCell(int row1, int col1, int row2, int col2, StringValue value);
		/// <summary>
		/// Read counterpart of SetTableCell; it takes the same normalized range and answers with
		/// text.
		/// </summary>
		private delegate string GetTableCell(int row1, int col1, int row2, int col2);

		/// <summary>
		/// Created once when the type initializes. The constructor is private, so every caller
		/// shares this one document, viewer and table state.
		/// </summary>
		public static readonly EVVONEX Instance = new EVVONEX();

		/// <summary>
		/// Stays false until Init passes the license check. While it is false, SetPrinter returns
		/// 0, GetPrinter returns an empty string and PrintReportTableList renders nothing.
		/// </summary>
		private bool apiInit;

		private string productVersion = "0.9";
		/// <summary>
		/// Cleared by Init. When it holds text, SetPrinter_Init places it as a centered banner in
		/// the page overlay, so it shows on every page.
		/// </summary>
		private string evalMsg = "";

		/// <summary>
		/// Chosen by SetPrinter_Init from a numeric code. SetPrinter_Term uses it to export to
		/// exportFileName, and null means no export.
		/// </summary>
		private Exporter exporter = null;
		/// <summary>
		/// Given the INIT document with auto-rotation turned on.
		/// </summary>
		private C1PrintManager printManager = null;
		private C1PrintDocument document = null;
		/// <summary>
		/// Preview window created by SetPrinter_Init. TERM, FOCUS and GetPrinter CANCEL read its
		/// state, so they depend on an earlier INIT.
		/// </summary>
		private Viewer viewer = null;
		/// <summary>
		/// Replaced on every INIT and given the requested printer name. COPIES, COLLATE and DUPLEX
		/// change it, and TERM prints with it.
		/// </summary>
		private Printing.PrinterSettings printerSettings = new Printing.PrinterSettings();
		/// <summary>
		/// Target path for the export done at TERM. INIT sets it from its document parameters, and
		/// PrintReportTableList also overwrites it with the report title.
		/// </summary>
		private string exportFileName = "";

		/// <summary>
		/// First VM part of INIT's window parameter. It decides how INIT shows the viewer and how
		/// TERM prints or reveals it: 0 and 99 print, 1 prints passing a true flag, and 2 to 5 are
		/// preview layouts.
		/// </summary>
		private int printSetupStyle = 0;
		/// <summary>
		/// Fourth VM part of the same parameter. A value of 1 starts the viewer minimized, 2 defers
		/// showing it until TERM, and any other value below 2 shows it at INIT.
		/// </summary>
		private int printSetupStartMode = 0;

		private LineDef thinBlackLine = new LineDef((Unit)"5tw", Color.Black);
		/// <summary>
		/// Current pen for lines and shape outlines. LINESTYLE sets it and INIT resets it to a
		/// 5-twip black solid line.
		/// </summary>
		private LineDef lineStyle = new LineDef((Unit)"5tw", Color.Black);
		/// <summary>
		/// Current fill for closed shapes. A SolidBrush of Color.Transparent is the no-fill state;
		/// DrawEllipse checks for it and then draws an open arc instead of a pie.
		/// </summary>
		private Brush fillStyle = new SolidBrush(Color.Transparent);

		/// <summary>
		/// Results of the SetPrinter CALC commands, held until the matching GetPrinter CALC command
		/// formats them. Each GetPrinter CALC reply reflects whatever the last matching SetPrinter
		/// CALC measured, so the set call must come first.
		/// </summary>
		private SizeD sizeBMP;
		/// <summary>
		/// Number of characters of the last CALCMAXLEN string that fit on one line of the requested
		/// width.
		/// </summary>
		private int maxLen;
		private SizeD sizeTable;
		private SizeD sizeText;
		private SizeD sizeTextRTF;
		
		/// <summary>
		/// Header and footer fonts and colors from FONTHEADFOOT. Null and Color.Transparent mean
		/// the band keeps the document style. The footer falls back to the header values when its
		/// own are unset.
		/// </summary>
		private Font headerFont = null;
		private Font footerFont = null;
		private Color headerColor = Color.Transparent;
		private Color footerColor = Color.Transparent;

		/// <summary>
		/// Raw HEADER and FOOTER arguments. They are kept so FONTHEADFOOT can rebuild the bands
		/// with a new font, and so GetPrinter HEADER and FOOTER can return them.
		/// </summary>
		private string cacheHeader = "";
		private string cacheHeaderColumn = "";
		private string cacheHeaderColumnLengths = "";
		private string cacheHeaderJustifications = "";
		private string cacheFooter = "";
		private string cacheFooterColumn = "";

		/// <summary>
		/// Logical top and bottom margins in the document's default unit. Positioned drawing adds
		/// topMargin to every y. The page's real top margin is topMargin minus headerHeight, so the
		/// header band sits inside the logical margin.
		/// </summary>
		private double topMargin = 0.5;
		private double bottomMargin = 0.5;
		/// <summary>
		/// Measured heights of the current header and footer bands. SetHeader and SetFooter
		/// recompute them, and MARGIN subtracts them when it applies new margins.
		/// </summary>
		private double headerHeight = 0;
		private double footerHeight = 0;

		/// <summary>
		/// Column widths and alignments parsed from HEADER. AddHeaderColumns and TEXTCOL both use
		/// them, so body columns line up under the header columns.
		/// </summary>
		private List<float> headerColumnLengths = new List<float>();
		private List<AlignHorzEnum> headerColumnAlignments = new List<AlignHorzEnum>();
		
		/// <summary>
		/// Set whenever a header or footer band is rebuilt. When it is true, TERM reflows the
		/// document after EndDoc.
		/// </summary>
		private bool reflowNeeded = false;

		/// <summary>
		/// Four decimals with no forced integer digit, so 0.5 is written as ".5000" and 2.25 as
		/// "2.2500". Callers pass the invariant culture, so the separator is always a period.
		/// </summary>
		private const string decimalFormat = "#.0000";

		/// <summary>
		/// Default delimiter characters. Init replaces them by position from its delimList, so a
		/// three-character list changes RM, FM and VM and leaves SVM, TM and STM at these defaults.
		/// </summary>
		private char RM = (char)255;
		private char FM = (char)254;
		private char VM = (char)253;
		private char SVM = (char)252;
		private char TM = (char)251;
		private char STM = (char)250;

		/// <summary>
		/// Set by STARTTABLE so that ADDTABLE keeps adding to addTable instead of rendering it.
		/// ENDTABLE and TERM render the accumulated table and clear the flag.
		/// </summary>
		private bool startTable = false;
		/// <summary>
		/// The table under construction. TABLECELL and GetPrinter TABLECELL act on it, and answer
		/// -9 and "-4" respectively while it is null.
		/// </summary>
		private RenderTable addTable = null;

		/// <summary>
		/// When true, text and table cells go through CreateRTFObject, so strings are taken as RTF
		/// or wrapped into RTF in the current style.
		/// </summary>
		private bool enableRTF = false;
		/// <summary>
		/// True when the first eight INIT parameters were all empty. TERM then skips the automatic
		/// print of setup style 0.
		/// </summary>
		private bool initEmpty = false;

		/// <summary>
		/// Caller's version from Init. Strikeout, and the pass-through of ready-made RTF, are
		/// honoured only when it is at least 7.0.
		/// </summary>
		private Version versionOI;
		private Version versionOI_70 = new Version(7, 0, 0, 0);

		/// <summary>
		/// Command-name dispatch tables filled by the constructor. Keys are upper case because
		/// SetPrinter and GetPrinter trim and upper-case the incoming name before the lookup.
		/// </summary>
		private Dictionary<string, SetPrinterDelegate> setPrinterTable = new Dictionary<string, SetPrinterDelegate>();
		private Dictionary<string, GetPrinterDelegate> getPrinterTable = new Dictionary<string, GetPrinterDelegate>();

		/// <summary>
		/// Positional dispatch for TABLECELL: the numeric action code is the list index, so the set
		/// list and the get list must keep the same order.
		/// </summary>
		private List<SetTableCell> setTableCellList = new List<SetTableCell>();
		private List<GetTableCell> getTableCellList = new List<GetTableCell>();

        /// <summary>
        /// Registers every command handler. Dictionary.Add throws on a repeated key; that would
        /// make the static Instance initializer fail and leave the whole type unusable.
        /// </summary>
        private EVVONEX()
        {
            setPrinterTable.Add("ADDTABLE", SetPrinter_AddTable);
            setPrinterTable.Add("BMP", SetPrinter_BMP);
            setPrinterTable.Add("CALCBMP", SetPrinter_CalcBMP);
            setPrinterTable.Add("CALCMAXLEN", SetPrinter_CalcMaxLen);
            setPrinterTable.Add("CALCTABLE", SetPrinter_CalcTable);
            setPrinterTable.Add("CALCTEXT", SetPrinter_CalcText);
            setPrinterTable.Add("CALCTEXTRTF", SetPrinter_CalcTextRTF);
            setPrinterTable.Add("COLLATE", SetPrinter_Collate);
            setPrinterTable.Add("COPIES", SetPrinter_Copies);
            setPrinterTable.Add("DRAWCIRCLE", SetPrinter_DrawCircle);
            setPrinterTable.Add("DUPLEX", SetPrinter_Duplex);
            setPrinterTable.Add("ELLIPSE", SetPrinter_Ellipse);
            setPrinterTable.Add("ENABLERTF", SetPrinter_EnableRTF);
            setPrinterTable.Add("ENDTABLE", SetPrinter_EndTable);
            setPrinterTable.Add("FILLSTYLE", SetPrinter_FillStyle);
            setPrinterTable.Add("FOCUS", SetPrinter_Focus);
            setPrinterTable.Add("FONT", SetPrinter_Font);
            setPrinterTable.Add("FONTHEADFOOT", SetPrinter_FontHeadFoot);
            setPrinterTable.Add("FOOTER", SetPrinter_Footer);
            setPrinterTable.Add("HEADER", SetPrinter_Header);
            setPrinterTable.Add("INDENT", SetPrinter_Indent);
            setPrinterTable.Add("INIT", SetPrinter_Init);
            setPrinterTable.Add("LINESTYLE", SetPrinter_LineStyle);
            setPrinterTable.Add("LINE", SetPrinter_Line);
            setPrinterTable.Add("MARGIN", SetPrinter_Margin);
            setPrinterTable.Add("ORIENTATION", SetPrinter_Orientation);
            setPrinterTable.Add("PAGEBREAK", SetPrinter_PageBreak);
            setPrinterTable.Add("PAGESIZE", SetPrinter_PageSize);
            setPrinterTable.Add("POLYGON", SetPrinter_Polygon);
            setPrinterTable.Add("POLYLINE", SetPrinter_Polyline);
            setPrinterTable.Add("POS", SetPrinter_Pos);
            setPrinterTable.Add("RECT", SetPrinter_Rect);
            setPrinterTable.Add("STARTTABLE", SetPrinter_StartTable);
            setPrinterTable.Add("TABLECELL", SetPrinter_TableCell);
            setPrinterTable.Add("TERM", SetPrinter_Term);
            setPrinterTable.Add("TEXT", SetPrinter_Text);
            setPrinterTable.Add("TEXTBOX", SetPrinter_TextBox);
            setPrinterTable.Add("TEXTCOL", SetPrinter_TextCol);
            setPrinterTable.Add("TEXTRTF", SetPrinter_TextRTF);
            setPrinterTable.Add("TEXTXY", SetPrinter_TextXY);

            getPrinterTable.Add("CALCBMP", GetPrinter_CalcBMP);
            getPrinterTable.Add("CALCMAXLEN", GetPrinter_CalcMaxLen);
            getPrinterTable.Add("CALCTABLE", GetPrinter_CalcTable);
            getPrinterTable.Add("CALCTEXT", GetPrinter_CalcText);
            getPrinterTable.Add("CALCTEXTRTF", GetPrinter_CalcTextRTF);
            getPrinterTable.Add("CANCEL", GetPrinter_Cancel);
            getPrinterTable.Add("COPIES", GetPrinter_Copies);
            getPrinterTable.Add("CURRENTDEVICE", GetPrinter_CurrentDevice);
            getPrinterTable.Add("DEVICES", GetPrinter_Devices);
            getPrinterTable.Add("DUPLEX", GetPrinter_Duplex);
            getPrinterTable.Add("ENABLERTF", GetPrinter_EnableRTF);
            getPrinterTable.Add("FONT", GetPrinter_Font);
            getPrinterTable.Add("FONTS", GetPrinter_Fonts);
            getPrinterTable.Add("FONTHEADFOOT", GetPrinter_FontHeadFoot);
            getPrinterTable.Add("FOOTER", GetPrinter_Footer);
            getPrinterTable.Add("HEADER", GetPrinter_Header);
            getPrinterTable.Add("INDENT", GetPrinter_Indent);
            getPrinterTable.Add("LINESTYLE", GetPrinter_LineStyle);
            getPrinterTable.Add("MARGIN", GetPrinter_Margin);
            getPrinterTable.Add("ORIENTATION", GetPrinter_Orientation);
            getPrinterTable.Add("PAGE", GetPrinter_Page);
            getPrinterTable.Add("PAGESIZE", GetPrinter_PageSize);
            getPrinterTable.Add("PAGESIZES", GetPrinter_PageSizes);
            getPrinterTable.Add("PAPERBIN", GetPrinter_PaperBin);
            getPrinterTable.Add("PAPERBINS", GetPrinter_PaperBins);
            getPrinterTable.Add("POS", GetPrinter_Pos);
            getPrinterTable.Add("PREVIEWMODE", GetPrinter_PreviewMode);
            getPrinterTable.Add("SUPPORTCOPIES", GetPrinter_SupportCopies);
            getPrinterTable.Add("TABLECELL", GetPrinter_TableCell);
            getPrinterTable.Add("VERSION", GetPrinter_Version);

            // The order fixes the TABLECELL codes: 0 Indent, 1 Rows, 2 Cols, 3 InsertRow, 4
            // InsertCol, 5 DeleteRow, 6 DeleteCol, 19 Align, 20 BackColor, 21 ForeColor, 23
            // FontName, 24 FontSize, and 25 to 28 bold, italic, underline and strikeout. Inserting
            // an entry shifts every later code.
            setTableCellList.Add(SetTableCell_Indent);
            setTableCellList.Add(SetTableCell_Rows);
            setTableCellList.Add(SetTableCell_Cols);
            setTableCellList.Add(SetTableCell_InsertRow);
            setTableCellList.Add(SetTableCell_InsertCol);
            setTableCellList.Add(SetTableCell_DeleteRow);
            setTableCellList.Add(SetTableCell_DeleteCol);
            setTableCellList.Add(SetTableCell_RowHeight);
            setTableCellList.Add(SetTableCell_RowBorder);
            setTableCellList.Add(SetTableCell_RowData);
            setTableCellList.Add(SetTableCell_RowSource);
            setTableCellList.Add(SetTableCell_RowKeepWithNext);
            setTableCellList.Add(SetTableCell_RowIsSubHeader);
            setTableCellList.Add(SetTableCell_ColWidth);
            setTableCellList.Add(SetTableCell_ColBorder);
            setTableCellList.Add(SetTableCell_ColData);
            setTableCellList.Add(SetTableCell_ColSource);
            setTableCellList.Add(SetTableCell_ColSpan);
            setTableCellList.Add(SetTableCell_Text);
            setTableCellList.Add(SetTableCell_Align);
            setTableCellList.Add(SetTableCell_BackColor);
            setTableCellList.Add(SetTableCell_ForeColor);
            setTableCellList.Add(SetTableCell_Font);
            setTableCellList.Add(SetTableCell_FontName);
            setTableCellList.Add(SetTableCell_FontSize);
            setTableCellList.Add(SetTableCell_FontBold);
            setTableCellList.Add(SetTableCell_FontItalic);
            setTableCellList.Add(SetTableCell_FontUnderline);
            setTableCellList.Add(SetTableCell_FontStrikeout);
            setTableCellList.Add(SetTableCell_Picture);
            setTableCellList.Add(SetTableCell_PictureAlign);
            setTableCellList.Add(SetTableCell_ColAlign);
            setTableCellList.Add(SetTableCell_ColNoWrap);
            setTableCellList.Add(SetTableCell_ColSkipRepeats);
            setTableCellList.Add(SetTableCell_RowSpaceBefore);
            setTableCellList.Add(SetTableCell_RowSpaceAfter);
            setTableCellList.Add(SetTableCell_RowBorderAbove);
            setTableCellList.Add(SetTableCell_RowBorderBelow);
            setTableCellList.Add(SetTableCell_RowBorderColor);
            setTableCellList.Add(SetTableCell_RowNewPage);
            setTableCellList.Add(SetTableCell_RowKeepTogether);
            setTableCellList.Add(SetTableCell_RowSpan);
            setTableCellList.Add(SetTableCell_Vertical);
            setTableCellList.Add(SetTableCell_ColBorderLeft);
            setTableCellList.Add(SetTableCell_ColBorderRight);
            setTableCellList.Add(SetTableCell_ColBorderColor);

            // Read handlers in exactly the order of setTableCellList, so one code means the same
            // property in both directions.
            getTableCellList.Add(GetTableCell_Indent);
            getTableCellList.Add(GetTableCell_Rows);
            getTableCellList.Add(GetTableCell_Cols);
            getTableCellList.Add(GetTableCell_InsertRow);
            getTableCellList.Add(GetTableCell_InsertCol);
            getTableCellList.Add(GetTableCell_DeleteRow);
            getTableCellList.Add(GetTableCell_DeleteCol);
            getTableCellList.Add(GetTableCell_RowHeight);
            getTableCellList.Add(GetTableCell_RowBorder);
            getTableCellList.Add(GetTableCell_RowData);
            getTableCellList.Add(GetTableCell_RowSource);
            getTableCellList.Add(GetTableCell_RowKeepWithNext);
            getTableCellList.Add(GetTableCell_RowIsSubHeader);
            getTableCellList.Add(GetTableCell_ColWidth);
            getTableCellList.Add(GetTableCell_ColBorder);
            getTableCellList.Add(GetTableCell_ColData);
            getTableCellList.Add(GetTableCell_ColSource);
            getTableCellList.Add(GetTableCell_ColSpan);
            getTableCellList.Add(GetTableCell_Text);
            getTableCellList.Add(GetTableCell_Align);
            getTableCellList.Add(GetTableCell_BackColor);
            getTableCellList.Add(GetTableCell_ForeColor);
            getTableCellList.Add(GetTableCell_Font);
            getTableCellList.Add(GetTableCell_FontName);
            getTableCellList.Add(GetTableCell_FontSize);
            getTableCellList.Add(GetTableCell_FontBold);
            getTableCellList.Add(GetTableCell_FontItalic);
            getTableCellList.Add(GetTableCell_FontUnderline);
            getTableCellList.Add(GetTableCell_FontStrikeout);
            getTableCellList.Add(GetTableCell_Picture);
            getTableCellList.Add(GetTableCell_PictureAlign);
            getTableCellList.Add(GetTableCell_ColAlign);
            getTableCellList.Add(GetTableCell_ColNoWrap);
            getTableCellList.Add(GetTableCell_ColSkipRepeats);
            getTableCellList.Add(GetTableCell_RowSpaceBefore);
            getTableCellList.Add(GetTableCell_RowSpaceAfter);
            getTableCellList.Add(GetTableCell_RowBorderAbove);
            getTableCellList.Add(GetTableCell_RowBorderBelow);
            getTableCellList.Add(GetTableCell_RowBorderColor);
            getTableCellList.Add(GetTableCell_RowNewPage);
            getTableCellList.Add(GetTableCell_RowKeepTogether);
            getTableCellList.Add(GetTableCell_RowSpan);
            getTableCellList.Add(GetTableCell_Vertical);
            getTableCellList.Add(GetTableCell_ColBorderLeft);
            getTableCellList.Add(GetTableCell_ColBorderRight);
            getTableCellList.Add(GetTableCell_ColBorderColor);
        }

		#region --- Main OI Calls ---
		/// <summary>
		/// Unlocks the API only when License.CheckLicense succeeds. Otherwise nothing changes and
		/// every later call stays inert.
		/// </summary>
		public void Init(string delimList, string version, string aux)
		{
			License license = new License();
			if (license.CheckLicense())
			{
				// Each delimiter is replaced only if delimList is long enough to reach its
				// position, so an empty string keeps all the defaults.
				if (delimList.Length > 0) RM = delimList[0];
				if (delimList.Length > 1) FM = delimList[1];
				if (delimList.Length > 2) VM = delimList[2];
				if (delimList.Length > 3) SVM = delimList[3];
				if (delimList.Length > 4) TM = delimList[4];
				if (delimList.Length > 5) STM = delimList[5];

				// System.Version needs at least major.minor, so a value like "7" throws here. By
				// then the delimiters have already been replaced, but apiInit is not yet set.
				versionOI = new Version(version);
				evalMsg = "";
				apiInit = true;
			}
		}

		/// <summary>
		/// Runs one drawing or setup command. It returns the handler's status, -4 for an unknown
		/// command name, and 0 when the API is not initialized or the handler throws.
		/// </summary>
		public int SetPrinter(string command, string param1, string param2, string param3, string param4, string param5, string param6, string param7, string param8, string param9)
		{
			int returnValue = 0;

			if (apiInit)
			{
				// All nine slots are always passed, so each handler reads fixed positions however
				// many it actually uses.
				string[] paramArray = new string[] { param1, param2, param3, param4, param5, param6, param7, param8, param9 };

				try
				{
                    SetPrinterDelegate d;
                    // Trimming and upper-casing lets " text " and "Text" both reach the TEXT
                    // handler. A null command throws inside the try and is reported like any
                    // handler failure.
                    if (setPrinterTable.TryGetValue(command.Trim().ToUpper(), out d))
                    {
                        returnValue = d(new StringArray(paramArray));
                    }
                    else
                    {
                        returnValue = -4;
                    }
                }
                catch (Exception ex)
				{
					// Failures are reported through an Error object and swallowed. returnValue
					// stays 0, which the caller can tell apart from the 1 most handlers return and
					// from -4 for an unknown command.
					Error error = new Error { Exception = ex };
					error.Show();
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Answers one query. It returns the handler's text, "-4" for an unknown name, and an empty
		/// string when the API is uninitialized or the handler throws.
		/// </summary>
		public string GetPrinter(string command, string param)
		{
			string returnValue = "";

			if (apiInit)
			{
				try
				{
                    GetPrinterDelegate d;
                    if (getPrinterTable.TryGetValue(command.Trim().ToUpper(), out d))
                    {
                        returnValue = d(new StringValue(param)).ToString();
                    }
                    else
                    {
						returnValue = "-4";
					}
				}
				catch (Exception ex)
				{
					Error error = new Error { Exception = ex };
					error.Show();
				}
			}

			return returnValue;
		}

        /// <summary>
        /// Builds a complete report on its own document and viewer: title, subtitle and date bands,
        /// a column-header row repeated on each page, striped body rows and an optional footer row.
        /// It then previews, prints or exports the report, and always returns an empty string.
        /// </summary>
        public string PrintReportTableList(string previewOptions, string options, string columns, string body, string footers, string columnWidths)
        {
            // Convert options to enum
            PreviewOptions previewOption;
            try
            {
                // An invalid or missing name falls back to Show, which opens the maximized viewer.
                previewOption = (PreviewOptions)Enum.Parse(typeof(PreviewOptions), previewOptions);
            }
            catch
            {
                previewOption = PreviewOptions.Show;
            }

            // Set option variables.
            StringArray optionsArray = new StringArray(options, FM);

            string title = (string)optionsArray[0];
			string subtitle = (string)optionsArray[1];

			bool noPageBreaks = optionsArray[2].ToBool();
			int maxGroups = optionsArray[3].ToInt();
			Color altRowColor = optionsArray[4].ToColor();
			bool clampedTableWidth = optionsArray[5].ToBool();
			string fontName = (string)optionsArray[6];
			string fontNameBody = (string)optionsArray[7];
			// Empty padding falls back to 0.025 inch, applied on the left and right of every cell.
			Unit cellPad = new Unit(optionsArray[8].ToDouble(0.025), UnitTypeEnum.Inch);
			// Window handle given as an integer. It only becomes the owner of the print dialog in
			// Dialog mode.
			Win32Window printWindowOwner = new Win32Window(new IntPtr(optionsArray[9].ToInt()));

			bool useCustomPaperSettings = false;
			Printing.PaperKind paperKind = Printing.PaperKind.Letter;
			// A paper kind given by enum name, for example "Legal", overrides the automatic
			// width-based choice. An unknown name is swallowed and the automatic choice applies.
			if (!optionsArray[10].IsEmpty())
			{
				try
				{
					paperKind = (Printing.PaperKind)Enum.Parse(typeof(Printing.PaperKind), (string)optionsArray[10]);
					useCustomPaperSettings = true;
				}
				catch
				{
				}
			}

			bool paperLandscape = false;
			// The landscape flag is applied only together with a valid paper kind; on its own it
			// has no effect.
			if (!optionsArray[11].IsEmpty())
			{
				try
				{
					paperLandscape = optionsArray[11].ToBool();
				}
				catch
				{
				}
			}

			// Optional printer name, preselected in the print dialog or used for direct printing.
			string printerName = (string)optionsArray[12];

			// Local variable, so choosing RTF, HTML or PDF here never alters the INIT exporter
			// field. Any other text leaves it null, and the report is printed or previewed
			// instead.
			Exporter exporter = null;
			switch (((string)optionsArray[13]).ToUpper())
			{
				case "RTF":
					exporter = new RtfExporter();
					break;
				case "HTML":
					exporter = new HtmlExporter();
					break;
				case "PDF":
					exporter = new PdfExporter();
					break;
			}

			string savePath = (string)optionsArray[14];

			// Options are parsed before this check, but nothing is built or shown unless Init
			// succeeded.
			if (apiInit)
			{
				try
				{
					// A fresh document and viewer on every call keep this report separate from any
					// document opened by INIT.
					C1PrintDocument reportDocument = new C1PrintDocument();
					Viewer reportViewer = new Viewer();
					LineDef thinBlackLine = new LineDef(new Unit(5, UnitTypeEnum.Twip), Color.Black);

					reportDocument.DocumentInfo.Title = title;
					// Also overwrites the shared export name, so a later TERM exports under this
					// title.
					exportFileName = title;

					reportDocument.Clear();

					// Base style that every band and table inherits: 10-point Tahoma, black, left
					// and top aligned, no rotation or emphasis.
					reportDocument.Style.FontName = "Tahoma";
					reportDocument.Style.FontSize = 10.0f;
					reportDocument.Style.FontBold = false;
					reportDocument.Style.FontItalic = false;
					reportDocument.Style.FontUnderline = false;
					reportDocument.Style.FontStrikeout = false;
					reportDocument.Style.TextColor = Color.Black;
					reportDocument.Style.TextAngle = 0;
					reportDocument.Style.TextAlignHorz = AlignHorzEnum.Left;
					reportDocument.Style.TextAlignVert = AlignVertEnum.Top;

					// Starting layout: quarter-inch margins on Letter landscape. The width checks
					// further down may switch to Legal, or the custom paper options may replace
					// it.
					Unit tempMargin = new Unit(0.25, UnitTypeEnum.Inch);
					reportDocument.PageLayout.PageSettings.LeftMargin = tempMargin;
					reportDocument.PageLayout.PageSettings.TopMargin = tempMargin;
					reportDocument.PageLayout.PageSettings.RightMargin = tempMargin;
					reportDocument.PageLayout.PageSettings.BottomMargin = tempMargin;
					reportDocument.PageLayout.PageSettings.PaperKind = Printing.PaperKind.Letter;
					reportDocument.PageLayout.PageSettings.Landscape = true;

					reportDocument.DefaultUnit = UnitTypeEnum.Inch;

					// In Show mode the viewer opens before the document is generated, and receives
					// the document once Generate finishes.
					if (previewOption == PreviewOptions.Show)
					{
						reportViewer.Text = title;
						reportViewer.NavPaneVisible = false;
						reportViewer.PrintPreview.PreviewPane.ZoomMode = ZoomModeEnum.PageWidth;
						reportViewer.WindowState = FormWindowState.Maximized;
						reportViewer.Show();
						BringToFront(reportViewer);
					}

					// Page header band: the bold centered title over a three-cell row. That row
					// holds a fixed label, the centered subtitle and a blank right-aligned cell,
					// and the band repeats on every page.
					RenderArea header = new RenderArea();
					header.Style.AssignNonInheritedFrom(reportDocument.Style);
					// The header font name defaults to Tahoma. The band uses 8 points and the
					// title 12-point bold.
					if (fontName.Length > 0)
					{
						header.Style.FontName = fontName;
					}
					else
					{
						header.Style.FontName = "Tahoma";
					}
					header.Style.FontSize = 8.0f;

					RenderText titleText = new RenderText(title);
					titleText.Style.AssignNonInheritedFrom(header.Style);
					titleText.Style.FontSize = 12.0f;
					titleText.Style.FontBold = true;
					titleText.Style.TextAlignHorz = AlignHorzEnum.Center;
					header.Children.Add(titleText);

					RenderTable companyInfo = new RenderTable();
					companyInfo.Style.AssignNonInheritedFrom(header.Style);
					companyInfo.Cells[0, 0].Text = "Example Legal Group";
					companyInfo.Cells[0, 1].Text = subtitle;
					companyInfo.Cells[0, 2].Text = " ";
					companyInfo.Cells[0, 1].Style.TextAlignHorz = AlignHorzEnum.Center;
					companyInfo.Cells[0, 2].Style.TextAlignHorz = AlignHorzEnum.Right;
					companyInfo.Style.Padding.Bottom = new Unit(0.05, UnitTypeEnum.Inch);
					header.Children.Add(companyInfo);

					reportDocument.PageLayout.PageHeader = header;

					// Page footer band with the generation time on the left and the page number on
					// the right. [PageNo] is a tag the document replaces with each page's number.
					RenderArea footer = new RenderArea();
					footer.Style.AssignNonInheritedFrom(header.Style);
					footer.Style.FontSize = 8.0f;

					RenderTable pageInfo = new RenderTable();
					pageInfo.Style.AssignNonInheritedFrom(footer.Style);
					pageInfo.Cells[0, 0].Text = string.Format("Date: {0:MM/dd/yyyy h:mmtt}", DateTime.Now);
					pageInfo.Cells[0, 1].Text = "Page: [PageNo]";
					pageInfo.Cells[0, 1].Style.TextAlignHorz = AlignHorzEnum.Right;
					pageInfo.Style.Padding.Top = new Unit(0.05, UnitTypeEnum.Inch);
					footer.Children.Add(pageInfo);

					reportDocument.PageLayout.PageFooter = footer;

					// Body table; its font defaults to Arial Narrow when no body font is given.
					RenderTable mainTable = new RenderTable();
					if (fontNameBody.Length > 0)
					{
						mainTable.Style.FontName = fontNameBody;
					}
					else
					{
						mainTable.Style.FontName = "Arial Narrow";
					}
					reportDocument.Body.Children.Add(mainTable);

					// Column descriptions are split by FM into columns and by VM into their
					// properties. The body is split the same way and indexed as [column, row].
					ObjectArray<ReportTableColumn> colArray = new ObjectArray<ReportTableColumn>(columns, FM, VM);
                    StringTable strTable = new StringTable(body, FM, VM, false);

                    StringArray strWidths = new StringArray(columnWidths, FM);

					// Widths are summed in pixels at 96 per inch. includedCol keeps the source
					// indexes of the visible columns that fit, and later loops map them to
					// consecutive table columns.
					double totalWidth = 0;
					int totalCols = colArray.Count;
					List<int> includedCol = new List<int>();

					// With clamping, the test runs before each column is added, so the column that
					// crosses 1296 pixels (13.5 inches) is still included and only the ones after
					// it are dropped. For widths 700, 600 and 100, the first two are kept for a
					// total of 1300.
					for (int i = 0; i < totalCols && (!clampedTableWidth || totalWidth <= 1296); i++)
					{
                            if (!colArray[i].Visible) continue;
                            if (!strWidths[i].IsEmpty())
                            {
                                // An explicit width such as "1.5in" replaces the column's own
                                // width and is truncated to whole pixels, so 1.5 inches becomes
                                // 144.
                                Unit colWidth = new Unit((string)strWidths[i]);
                                colArray[i].Width = (int)(colWidth.ConvertUnit(UnitTypeEnum.Inch) * 96.0);
                            }
                            totalWidth += colArray[i].Width;
                            includedCol.Add(i);
					}

					// Without custom paper, more than 768 pixels (8 inches) of columns keeps
					// landscape, and more than 1008 pixels (10.5 inches) also switches to Legal.
					if (useCustomPaperSettings)
					{
						reportDocument.PageLayout.PageSettings.PaperKind = paperKind;
						reportDocument.PageLayout.PageSettings.Landscape = paperLandscape;
					}
					else if (totalWidth > 768)
                    {
                        reportDocument.PageLayout.PageSettings.Landscape = true;
                        if (totalWidth > 1008)
                        {
                            reportDocument.PageLayout.PageSettings.PaperKind = Printing.PaperKind.Legal;
                        }
                    }

                    // x is the position in the rendered table, separate from the source index i,
                    // because hidden and dropped columns leave gaps in the source numbering.
                    int x = 0;
                    foreach(int i in includedCol)
                    {
                        // 'C' centers and 'R' right-aligns; any other code keeps the left default.
                        switch (colArray[i].Alignment)
                        {
                            case 'C':
                                mainTable.Cols[x].Style.TextAlignHorz = AlignHorzEnum.Center;
                                break;
                            case 'R':
                                mainTable.Cols[x].Style.TextAlignHorz = AlignHorzEnum.Right;
                                break;
                        }
                        // Column widths are percentages of the included total. They are written
                        // with the invariant culture so the decimal separator is always a period;
                        // widths of 96 and 288 pixels give 25% and 75%.
                        mainTable.Cols[x].Width = (Unit)string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "{0}%", (colArray[i].Width / totalWidth) * 100);

                        mainTable.Cells[0, x].Text = colArray[i].Title;
                        x++;
                    }

                    // Row 0 holds the titles and is marked as a page header, so it repeats at the
                    // top of every page the table spans.
                    TableVectorGroup headerGroup = mainTable.RowGroups[0, 1];
                    headerGroup.Style.BackColor = Color.LightGray;
                    headerGroup.Style.FontBold = true;
                    headerGroup.Style.GridLines.Top = thinBlackLine;
                    headerGroup.Style.GridLines.Bottom = thinBlackLine;
                    headerGroup.Header = TableHeaderEnum.Page;
					
                    mainTable.Style.WordWrap = false;

                    mainTable.Style.Borders.Left = thinBlackLine;
                    mainTable.Style.Borders.Right = thinBlackLine;
                    mainTable.Style.Borders.Bottom = thinBlackLine;

                    mainTable.CellStyle.Padding.Left = cellPad;
                    mainTable.CellStyle.Padding.Right = cellPad;

                    mainTable.Style.GridLines.Vert = thinBlackLine;

                    // Stripes come in runs of maxGroups rows. With maxGroups 3, data rows 0-2 are
                    // plain, 3-5 get altRowColor and 6-8 are plain again; maxGroups 0 turns
                    // striping off.
                    int totalRows = strTable.RowCount;
                    int groupSize = maxGroups * 2;

					// Data starts at table row 1 because row 0 holds the titles.
					int rowLoc = 1;
					for (int i = 0; i < totalRows; i++)
                    {
                        x = 0;
						foreach(int j in includedCol)
                        {
                            // Empty values become a single space. Each cell is clipped, so text
                            // that does not fit is cut at the cell edge.
                            mainTable.Cells[rowLoc, x].Text = strTable[j, i].ToString(" ");
                            mainTable.Cells[rowLoc, x++].RenderObject.Clip = true;
                        }

                        if (groupSize > 0 && (i % groupSize) >= maxGroups)
                        {
                            mainTable.Rows[rowLoc].Style.BackColor = altRowColor;
                        }

                        rowLoc++;
                    }

                    // Footer items fill consecutive table columns from the left in the order
                    // given. They do not go through the visibility mapping used for body columns.
                    if (footers.Length > 0)
					{
                        x = 0;
						foreach (ReportTableFooter item in new ObjectArray<ReportTableFooter>(footers, FM, VM))
						{
							mainTable.Cells[rowLoc, x].Text = item.Text;
							x++;
						}
					}

					// The row after the data gets the same gray, bold, ruled style as the header
					// row.
					TableVectorGroup footerGroup = mainTable.RowGroups[rowLoc, 1];
					footerGroup.Style.BackColor = Color.LightGray;
					footerGroup.Style.FontBold = true;
					footerGroup.Style.GridLines.Top = thinBlackLine;
					footerGroup.Style.GridLines.Bottom = thinBlackLine;

					// Generate lays out all pages before the document goes to the viewer, the
					// exporter or the printer.
					reportDocument.Generate();

					reportViewer.Document = reportDocument;

					// When an export type was chosen, the report is exported and never printed,
					// whatever the preview option says.
					if (exporter != null)
					{
						exporter.Document = reportDocument;
						exporter.ShowOptions = false;

						// Without a save path the user picks a file, and cancelling the dialog
						// exports nothing. The default extension is the export type in lower case,
						// and the filter matches the exporter's type.
						if (string.IsNullOrEmpty(savePath))
						{
							System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
							saveDialog.DefaultExt = ((string)optionsArray[13]).ToLower();
							saveDialog.Filter = exporter is RtfExporter ? "Rich Text Format (*.rtf)|*.rtf" : exporter is HtmlExporter ? "HTML Document (*.html)|*.html" : "Adobe Acrobat Document (*.pdf)|*.pdf";
							saveDialog.InitialDirectory = Environment.CurrentDirectory;

							if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
							{
								exporter.Export(saveDialog.FileName);
							}
						}
						else
						{
							exporter.Export(savePath);
						}
					}
					else
					{
						// Show needs nothing more here because the viewer is already open. Dialog
						// asks for a printer first, and any other parsed value prints at once.
						if (previewOption != PreviewOptions.Show)
						{
							if (previewOption == PreviewOptions.Dialog)
							{
								System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
								// The dialog starts from the preview pane's printer settings, with
								// the requested printer name applied on top when one is given.
								printDialog.PrinterSettings = reportViewer.PrintPreview.PreviewPane.PrinterSettings;

								if (!string.IsNullOrEmpty(printerName))
								{
									printDialog.PrinterSettings.PrinterName = printerName;
								}

								// The dialog is owned by the window handle from the options, and
								// printing happens only when the user confirms.
								if (printDialog.ShowDialog(printWindowOwner) == DialogResult.OK)
								{
									reportDocument.Print(printDialog.PrinterSettings, reportViewer.PrintPreview.PreviewPane.PageSettings, true);
								}
							}
							else
							{
								// Direct printing with no prompt, still using the preview pane's
								// printer and page settings.
								System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
								printDialog.PrinterSettings = reportViewer.PrintPreview.PreviewPane.PrinterSettings;

								if (!string.IsNullOrEmpty(printerName))
								{
									printDialog.PrinterSettings.PrinterName = printerName;
								}

								reportDocument.Print(printDialog.PrinterSettings, reportViewer.PrintPreview.PreviewPane.PageSettings, true);

							}
						}
					}
				}
				catch (Exception ex)
				{
					new Error { Exception = ex }.Show();
				}
			}

			return "";
		}
        #endregion

        #region --- EVVONEX Functions ---
        /// <summary>
        /// Activates the viewer form so it comes to the foreground.
        /// </summary>
        private void BringToFront(Viewer viewer)
		{
			viewer.Activate();
		}

		/// <summary>
		/// Shows the viewer as topmost so it stays above the caller while content is being added;
		/// SetPrinter_Term clears TopMost again.
		/// </summary>
		private void ShowViewer(Viewer viewer)
		{
			viewer.TopMost = true;
			viewer.Show();
		}

		/// <summary>
		/// Self-contained sample: builds a 500-row by 25-column table on Legal landscape, banded
		/// the same way as PrintReportTableList. It ignores apiInit and shares no state with the
		/// INIT document.
		/// </summary>
		public void TestPreview(bool preview)
		{
			C1PrintDocument document = new C1PrintDocument();
			Viewer viewer = new Viewer();
			LineDef thinBlackLine = new LineDef(new Unit(5, UnitTypeEnum.Twip), Color.Black);

			document.DocumentInfo.Title = "Sample";

			document.Clear();
			Unit tempMargin = new Unit(0.25, UnitTypeEnum.Inch);
			document.PageLayout.PageSettings.LeftMargin = tempMargin;
			document.PageLayout.PageSettings.TopMargin = tempMargin;
			document.PageLayout.PageSettings.RightMargin = tempMargin;
			document.PageLayout.PageSettings.BottomMargin = tempMargin;
			document.PageLayout.PageSettings.PaperKind = Printing.PaperKind.Legal;
			document.PageLayout.PageSettings.Landscape = true;

			document.DefaultUnit = UnitTypeEnum.Inch;

			if(preview)
			{
				viewer.Text = "Sample";
				viewer.NavPaneVisible = false;
				viewer.PrintPreview.PreviewPane.ZoomMode = ZoomModeEnum.PageWidth;
				viewer.WindowState = System.Windows.Forms.FormWindowState.Maximized;
				viewer.Show();
				BringToFront(viewer);
			}

			RenderArea areaHeader = new RenderArea();
			areaHeader.Style.AssignNonInheritedFrom(document.Style);
			areaHeader.Style.FontName = "Tahoma";
			areaHeader.Style.FontSize = 8.0f;
			document.PageLayout.PageHeader = areaHeader;

			RenderText reportTitle = new RenderText("Sample Report Demonstrating Wrong PaperKind on Direct Print");
			reportTitle.Style.AssignNonInheritedFrom(areaHeader.Style);
			reportTitle.Style.FontSize = 12.0f;
			reportTitle.Style.FontBold = true;
			reportTitle.Style.TextAlignHorz = AlignHorzEnum.Center;
			areaHeader.Children.Add(reportTitle);

			RenderTable pageIndex = new RenderTable();
			pageIndex.Style.AssignNonInheritedFrom(areaHeader.Style);
			pageIndex.Cells[0, 0].Text = string.Format("Date: {0:MM/dd/yyyy}", DateTime.Now);
			pageIndex.Cells[0, 1].Text = "Page: [PageNo]";
			pageIndex.Cells[0, 1].Style.TextAlignHorz = AlignHorzEnum.Right;
			pageIndex.Style.Padding.Bottom = new Unit(0.05, UnitTypeEnum.Inch);
			areaHeader.Children.Add(pageIndex);

			int totalRows = 500;
			int totalCols = 25;
			RenderTable mainTable = new RenderTable();
			mainTable.Style.FontName = "Arial Narrow";
			mainTable.Style.WordWrap = false;
			mainTable.Style.Borders.Left = thinBlackLine;
			mainTable.Style.Borders.Right = thinBlackLine;
			mainTable.Style.GridLines.Vert = thinBlackLine;
			mainTable.RepeatGridLinesHorz = true;
			mainTable.BordersSplitHorzMode = BordersSplitMode.GrowAlways;
			document.Body.Children.Add(mainTable);

			for(int i = 0; i < totalCols; i++)
			{
				mainTable.Cells[0, i].Text = string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "Col {0}", i + 1);
			}

			TableVectorGroup headerGroup = mainTable.RowGroups[0, 1];
			headerGroup.Style.BackColor = Color.LightGray;
			headerGroup.Style.FontBold = true;
			headerGroup.Style.GridLines.Top = thinBlackLine;
			headerGroup.Style.GridLines.Bottom = thinBlackLine;
			headerGroup.Header = TableHeaderEnum.Page;

			// Bands run on table row numbers starting at 1, so rows 3-5, 9-11 and so on get the
			// highlight.
			int highlightGroupNums = 3;
			int highlightGroupSize = highlightGroupNums * 2;
			Color highlightColor = Color.FromArgb(224, 224, 224);

			for (int i = 1; i <= totalRows; i++)
			{
				for (int j = 0; j < totalCols; j++)
				{
					// Cells show 1-based coordinates; table row i is labelled i + 1 because row 0
					// is the header.
					mainTable.Cells[i, j].Text = string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "{0}, {1}", i + 1, j + 1);
				}

				if ((i % highlightGroupSize) >= highlightGroupNums)
				{
					mainTable.Rows[i].Style.BackColor = highlightColor;
				}
			}

			document.Generate();

			viewer.Document = document;

			// Without preview, the user picks a printer in a dialog and the sample prints only on
			// OK.
			if (!preview)
			{
				System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
				printDialog.PrinterSettings = viewer.PrintPreview.PreviewPane.PrinterSettings;

				if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					document.Print(printDialog.PrinterSettings, viewer.PrintPreview.PreviewPane.PageSettings, true);
				}
			}
		}
        #endregion

        #region --- SetPrinter() Functions ---
        /// <summary>
        /// Puts a formatted table in the document.
        /// </summary>
        public int SetPrinter_AddTable(StringArray paramArray)
		{
            // Parameters: 0 column formats split by VM, 1 header titles split by VM, 2 body rows
            // split by FM with cells split by VM, 3 header color, 4 body color, 5 partial flag, 6
            // an FM list holding the gridline code and the indent.
            StringArray columnFormats = new StringArray((string)paramArray[0], VM);
            StringArray tableHeaders = new StringArray((string)paramArray[1], VM);
            StringTable tableBody = new StringTable((string)paramArray[2], FM, VM, false);
            Color headerColor = paramArray[3].ToColor();
            Color bodyColor = paramArray[4].ToColor();
            bool partialTable = paramArray[5].ToBool();
            StringArray parameters = new StringArray((string)paramArray[6], FM);
            int gridLines = parameters[0].ToInt();
            StringValue tblIndent = parameters[1];

            // Black is treated as no background, so a caller cannot request a black fill for the
            // header or the body.
            if (headerColor.ToArgb() == Color.Black.ToArgb())
            {
                headerColor = Color.Transparent;
            }
            if (bodyColor.ToArgb() == Color.Black.ToArgb())
            {
                bodyColor = Color.Transparent;
            }

            // While STARTTABLE is active, a non-partial call begins a new table. The table
            // accumulated so far is therefore rendered first instead of being replaced.
            if (startTable && addTable != null && !partialTable)
            {
                document.RenderBlock(addTable);
            }
            // A new table with its column formats is made unless this is a partial call continuing
            // a started table; such a call appends rows to addTable as it is.
            if (!startTable || (startTable && !partialTable))
            {
                addTable = CreateRenderTable();
                addTable.Style.AssignNonInheritedFrom(document.Style);

                BuildTableColumns(addTable, columnFormats);
            }

            // Partial calls carry body rows only. Full calls write row 0 as a header row that
            // repeats on each page.
            if (!partialTable)
            {
                // Add the header row(s).
                int numberHeaders = tableHeaders.Count;
                for (int i = 0; i < numberHeaders; i++)
                {
                    // When RTF is enabled, a header title starting with '{' is taken as RTF and
                    // rendered in the column's style.
                    if (enableRTF && tableHeaders[i].HasValue() && tableHeaders[i].ToChar() == '{')
                    {
                        addTable.Cells[0, i].RenderObject = CreateRTFObject(addTable.Cols[i].Style, (string)tableHeaders[i]);
                    }
                    else
                    {
                        addTable.Cells[0, i].Text = (string)tableHeaders[i];
                    }
                }

                TableVectorGroup headerGroup = addTable.RowGroups[0, 1];
                headerGroup.Style.BackColor = headerColor;
                headerGroup.Header = TableHeaderEnum.Page;
                SetStyleGridLinesFromBorder(headerGroup.Style, gridLines);
            }

            // Where the body rows begin: after all existing rows in STARTTABLE mode, at row 0 for
            // a standalone partial table, otherwise below the header. In STARTTABLE mode, a full
            // call with a header and 3 rows fills rows 1-3; a following partial call with 2 rows
            // then sees 4 rows and fills rows 4-5.
            int startTableRow = startTable ? addTable.Rows.Count : (partialTable ? 0 : 1);
            int bodyRowCount = BuildTableBody(addTable, tableBody, startTableRow);
            // Body color and gridlines apply only to the rows just added, so each partial batch
            // can carry its own.
            TableVectorGroup tableGroup = addTable.RowGroups[startTableRow, bodyRowCount];
            tableGroup.Style.BackColor = bodyColor;
            SetStyleGridLinesFromBorder(tableGroup.Style, gridLines);

            if (!startTable || (startTable && !partialTable))
            {
                // The table is pulled 90 twips to the left, while each cell gets 85 twips of inner
                // padding on both sides.
                addTable.Style.Padding.Left = new Unit(-90, UnitTypeEnum.Twip);
                addTable.CellStyle.Padding.Left = new Unit(85, UnitTypeEnum.Twip);
                addTable.CellStyle.Padding.Right = new Unit(85, UnitTypeEnum.Twip);

                // A numeric indent is added to the -90 twip offset in the document unit. In
                // inches, -90 twips is -0.0625, so an indent of 1 gives a left offset of 0.9375.
                if (tblIndent.IsDouble())
                {
                    // + so we get the negative number specified for tblIndent
                    double offset = document.ConvertUnit(addTable.Style.Padding.Left, document.DefaultUnit);
                    double newOffset = tblIndent.ToDouble() + offset;
                    addTable.Style.Padding.Left = new Unit(newOffset, document.DefaultUnit);
                }
                else
                {
                    // A letter code instead: C centers the table, R right-aligns it, F removes the
                    // offset so it sits flush, and L or any other letter keeps the default.
                    switch (tblIndent.ToChar('L'))
                    {
                        case 'C':
                            addTable.Style.FlowAlign = FlowAlignEnum.Center;
                            break;
                        case 'F':
                            addTable.Style.Padding.Left = new Unit(0, UnitTypeEnum.Twip);
                            break;
                        case 'R':
                            addTable.Style.FlowAlign = FlowAlignEnum.Right;
                            break;
                    }
                }
            }

            // Outside STARTTABLE mode the table is rendered now and the reference is dropped, so
            // later TABLECELL calls find no table and answer -9.
            if (!startTable)
            {
                document.RenderBlock(addTable);

                // Free up the memory blocked by the table object in our COMMON
                addTable = null;
            }

            return 1;
        }

        /// <summary>
        /// Puts a bitmap in the document.
        /// </summary>
        public int SetPrinter_BMP(StringArray paramArray)
		{
            // Parameters: 0 image file, 1 FM list of x, y, width and height, 2 direct flag, 3
            // repeat flag.
            string fileName = (string)paramArray[0];
            StringArray origSize = new StringArray((string)paramArray[1], FM);
            bool directRendering = paramArray[2].ToBool();
            bool repeatObject = paramArray[3].ToBool();

            // Image.FromFile throws for a missing or unreadable file; SetPrinter catches the
            // exception and returns 0.
            RenderImage image = new RenderImage(Image.FromFile(fileName));

            // Coordinates are relative to the printable area: the left margin value is added to x
            // and the logical top margin to y.
            Unit x = new Unit(origSize[0].ToDouble() + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit y = new Unit(origSize[1].ToDouble() + topMargin, document.DefaultUnit);
            Unit width = new Unit(origSize[2].ToDouble(), document.DefaultUnit);
            Unit height = new Unit(origSize[3].ToDouble(), document.DefaultUnit);

            // Direct rendering places the image at its natural size; otherwise it is scaled to the
            // given width and height.
            if (directRendering)
            {
                document.RenderDirect(x, y, image);
            }
            else
            {
                image.Width = width;
                image.Height = height;
                document.RenderDirect(x, y, image, width, height);
            }

            // A repeated object is also copied into the page watermark, so it appears on every
            // page.
            if (repeatObject)
            {
                AddRepeatingRenderObject(x, y, image);
            }

            return 1;
		}

        /// <summary>
        /// Calculates the size of the given image.
        /// </summary>
        public int SetPrinter_CalcBMP(StringArray paramArray)
		{
            // The image is attached to the body only long enough to measure it at automatic size.
            // It is then detached and disposed, which releases the file.
            RenderImage image = new RenderImage(Image.FromFile((string)paramArray[0]));
            document.Body.Children.Add(image);
            sizeBMP = image.CalcSize("Auto", "Auto");
            document.Body.Children.Remove(image);
            image.Image.Dispose();

            return 1;
		}

        /// <summary>
        /// Calculates the maximum length of a string given the allowable width of the print area.
        /// </summary>
        public int SetPrinter_CalcMaxLen(StringArray paramArray)
		{
            // Parameters: 0 the text, 1 the available width in the document unit; an empty width
            // defaults to the current page area's width.
            string textString = (string)paramArray[0];
            double printAreaWidth = paramArray[1].ToDouble(document.CurrentPageArea.Bounds.Width);

            int lines = 0;
            // The width is converted to the measuring graphics' page unit. MeasureString with
            // NoWrap then reports in maxLen how many characters fit on one line.
            float width = MapDocumentToGraphics(printAreaWidth, document.DefaultUnit, document.CreationGraphics.PageUnit);
            SizeF size = new SizeF(width, width);
            document.CreationGraphics.MeasureString(textString, document.Style.Font, size, new StringFormat(StringFormatFlags.NoWrap), out maxLen, out lines);

            return 1;
		}

        /// <summary>
        /// Calculates the size of the given table.
        /// </summary>
        public int SetPrinter_CalcTable(StringArray paramArray)
		{
            // One FM list: item 0 holds the VM-separated column formats, and the items after it
            // are the body rows.
            StringArray formatter = new StringArray((string)paramArray[0], FM);
            StringArray columnFormats = new StringArray((string)formatter[0], VM);
            StringTable tableBody = new StringTable(formatter, 1, -1, VM, false);

            RenderTable table = CreateRenderTable();

            BuildTableColumns(table, columnFormats);
            BuildTableBody(table, tableBody, 0);

            // Same padding as ADDTABLE, so the measured size matches the layout ADDTABLE gives its
            // tables.
            table.Style.Padding.Left = new Unit(-90, UnitTypeEnum.Twip);
            table.CellStyle.Padding.Left = new Unit(85, UnitTypeEnum.Twip);
            table.CellStyle.Padding.Right = new Unit(85, UnitTypeEnum.Twip);

            // Measured while attached to the body and removed straight afterwards, so nothing is
            // printed.
            document.Body.Children.Add(table);
            sizeTable = table.CalcSize("Auto", "Auto");
            document.Body.Children.Remove(table);

            return 1;
		}

        /// <summary>
        /// Calculates the size of the given text.
        /// </summary>
        public int SetPrinter_CalcText(StringArray paramArray)
		{
            // FM inside the text marks line breaks.
            string textString = paramArray[0].ToString().Replace(FM.ToString(), "\r\n");

            Unit x = new Unit(0, document.DefaultUnit);
            Unit y = new Unit(0, document.DefaultUnit);
            // Built as block text at the origin, the same way TEXT builds its text object.
            RenderObject renderTextObject = CreateTextRenderObject(ref x, ref y, textString, null, true);

            if (renderTextObject != null)
            {
                document.Body.Children.Add(renderTextObject);
                sizeText = renderTextObject.CalcSize("Auto", "Auto");
                document.Body.Children.Remove(renderTextObject);
            }

            return 1;
		}

        /// <summary>
        /// Calculates the size of the given RTF text.
        /// </summary>
        public int SetPrinter_CalcTextRTF(StringArray paramArray)
		{
            // FM marks line breaks, and the text is wrapped in the document style before it is
            // measured.
            RenderObject renderRTFObject = CreateRTFObject(document.Style, paramArray[0].ToString().Replace(FM.ToString(), "\r\n"));

            if (renderRTFObject != null)
            {
                document.Body.Children.Add(renderRTFObject);
                sizeTextRTF = renderRTFObject.CalcSize("Auto", "Auto");
                document.Body.Children.Remove(renderRTFObject);
            }
            return 1;
        }

        public int SetPrinter_Collate(StringArray paramArray)
		{
            // Applied to the INIT printer settings and used when TERM prints.
            printerSettings.Collate = paramArray[0].ToBool();
            return 1;
		}

        /// <summary>
        /// Sets the number of copies when printing to an actual printer.
        /// </summary>
        public int SetPrinter_Copies(StringArray paramArray)
		{
            // ToShort converts the value, which then goes into the INIT printer settings used when
            // TERM prints.
            printerSettings.Copies = paramArray[0].ToShort();
            return 1;
        }

        /// <summary>
        /// Draws a circle in the given colors.
        /// </summary>
        /// <param name="paramArray">X and Y coordinates in inches.</param>
        public int SetPrinter_DrawCircle(StringArray paramArray)
		{
            // Item 0 is an FM list of center x, center y, radius and two more values. Items 3 and
            // 4 are passed to DrawEllipse as the start and end angles of a pie or arc.
            StringArray array = new StringArray((string)paramArray[0], FM);
            double x1 = array[0].ToDouble();
            double y1 = array[1].ToDouble();
            double radius = array[2].ToDouble();
            float outlineColor = array[3].ToFloat();
            float fillColor = array[4].ToFloat();
            bool repeatObject = paramArray[1].ToBool();

            // Bounding box around the center: center (2, 3) with radius 1 gives a 2 by 2 box at
            // (1, 2) before the margins are added.
            Unit x = new Unit(x1 - radius + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit y = new Unit(y1 - radius + topMargin, document.DefaultUnit);
            Unit height = new Unit(radius + radius, document.DefaultUnit);
            Unit width = new Unit(radius + radius, document.DefaultUnit);

            DrawEllipse(x, y, width, height, outlineColor, fillColor, repeatObject);

            return 1;
        }

        /// <summary>
        /// Sets the duplex printing mode when printing to an actual printer.
        /// </summary>
        public int SetPrinter_Duplex(StringArray paramArray)
		{
            // 2 selects horizontal and 3 vertical duplex; any other value means single-sided.
            SetDuplex(paramArray[0].ToInt());
            return 1;
        }

        /// <summary>
        /// Draws an ellipse in the given colors.
        /// </summary>
        public int SetPrinter_Ellipse(StringArray paramArray)
		{
            // Corners (x1, y1) and (x2, y2) define the bounding box; items 4 and 5 are the start
            // and end angles passed to DrawEllipse.
            StringArray array = new StringArray((string)paramArray[0], FM);
            double x1 = array[0].ToDouble();
            double y1 = array[1].ToDouble();
            double x2 = array[2].ToDouble();
            double y2 = array[3].ToDouble();
            float outlineColor = array[4].ToFloat();
            float fillColor = array[5].ToFloat();
            bool repeatObject = paramArray[1].ToBool();

            Unit x = new Unit(x1 + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit y = new Unit(y1 + topMargin, document.DefaultUnit);
            Unit width = new Unit(x2 - x1, document.DefaultUnit);
            Unit height = new Unit(y2 - y1, document.DefaultUnit);

            DrawEllipse(x, y, width, height, outlineColor, fillColor, repeatObject);

            return 1;
        }

        /// <summary>
        /// Sets the enabled state of RTF support when printing on any printer.
        /// </summary>
        public int SetPrinter_EnableRTF(StringArray paramArray)
		{
            // An empty value enables RTF, because ToBool is given true as its default here.
            enableRTF = paramArray[0].ToBool(true);
            return 1;
        }

        /// <summary>
        /// Puts the table in the document if ADDTABLE started it.
        /// </summary>
        public int SetPrinter_EndTable(StringArray paramArray)
		{
            int returnValue;
            // Renders the accumulated table and leaves STARTTABLE mode, or returns 0 when nothing
            // was started. addTable itself is kept.
            if (startTable && addTable != null)
            {
                document.RenderBlock(addTable);
                startTable = false;

                returnValue = 1;
            }
            else
            {
                returnValue = 0;
            }

            return returnValue;

        }

        /// <summary>
        /// Sets the graphic fill mode for shapes.
        /// </summary>
        /// <param name="paramArray">The fill style.
        /// 0 - Fill with the given color.
        /// 1 - Transparent fill.
        /// 2 - Horizontal fill lines.
        /// 3 - Vertical fill lines.
        /// 4 - Forward diagonal lines.
        /// 5 - Backward diagonal lines.
        /// 6 - Crossled horizontal and vertical lines.
        /// 7 - Crossed diagonal lines.</param>
        public int SetPrinter_FillStyle(StringArray paramArray)
		{
            // Item 0 is the style code and item 1 the color, black when empty. Codes 2 to 7 hatch
            // in that color over a transparent background; code 1 or any unknown code means no
            // fill.
            StringArray array = new StringArray((string)paramArray[0], FM);
            int style = array[0].ToInt();

            switch (style)
            {
                case 0:
                    fillStyle = new SolidBrush(array[1].ToColor(Color.Black));
                    break;
                case 2:
                    fillStyle = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Horizontal, array[1].ToColor(Color.Black), Color.Transparent);
                    break;
                case 3:
                    fillStyle = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Vertical, array[1].ToColor(Color.Black), Color.Transparent);
                    break;
                case 4:
                    fillStyle = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, array[1].ToColor(Color.Black), Color.Transparent);
                    break;
                case 5:
                    fillStyle = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal, array[1].ToColor(Color.Black), Color.Transparent);
                    break;
                case 6:
                    fillStyle = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Cross, array[1].ToColor(Color.Black), Color.Transparent);
                    break;
                case 7:
                    fillStyle = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross, array[1].ToColor(Color.Black), Color.Transparent);
                    break;
                default:
                    fillStyle = new SolidBrush(Color.Transparent);
                    break;
            }
            return 1;
		}

        /// <summary>
        /// Sets the focus back to the preview window.
        /// </summary>
        public int SetPrinter_Focus(StringArray paramArray)
		{
            // Needs a viewer created by INIT.
            BringToFront(viewer);
            return 1;
        }

        /// <summary>
        /// Sets the font definition for the default style.
        /// </summary>
        public int SetPrinter_Font(StringArray paramArray)
		{
            StringArray arrFont = new StringArray((string)paramArray[0], FM);
            // Applies the font list to the document's base style, including its horizontal and
            // vertical alignment items.
            FontArrayToStyle(document.Style, arrFont, true);
            return 1;
        }

        /// <summary>
        /// Sets the font for the header and footer text.
        /// </summary>
        public int SetPrinter_FontHeadFoot(StringArray paramArray)
		{
            // Header and footer definitions are each an FM font list whose item 7 is the color. An
            // empty definition clears that band's font and color.
            if (paramArray[0].HasValue())
            {
                StringArray arrHeader = new StringArray((string)paramArray[0], FM);
                headerFont = FontArrayToFont(arrHeader);
                headerColor = arrHeader[7].ToColor(Color.Black);
            }
            else
            {
                headerFont = null;
                headerColor = Color.Transparent;
            }

            if (paramArray[1].HasValue())
            {
                StringArray arrFooter = new StringArray((string)paramArray[1], FM);
                footerFont = FontArrayToFont(arrFooter);
                footerColor = arrFooter[7].ToColor(Color.Black);
            }
            else
            {
                footerFont = null;
                footerColor = Color.Transparent;
            }

            // Both bands are rebuilt, so the new fonts take effect even when the header or footer
            // text was set earlier.
            SetHeader();
            SetFooter();
            return 1;
        }

        public int SetPrinter_Header(StringArray paramArray)
		{
            // Parameter order is header text, column lengths, column text, then justifications;
            // each is cached for SetHeader.
            cacheHeader = (string)paramArray[0];
            cacheHeaderColumnLengths = (string)paramArray[1];
            cacheHeaderColumn = (string)paramArray[2];
            cacheHeaderJustifications = (string)paramArray[3];

            SetHeader();
            return 1;
        }

        /// <summary>
        /// Sets the footer text.
        /// </summary>
        public int SetPrinter_Footer(StringArray paramArray)
		{
            // Footer text and footer column text, cached for SetFooter and for rebuilds triggered
            // by FONTHEADFOOT.
            cacheFooter = (string)paramArray[0];
            cacheFooterColumn = (string)paramArray[1];

            SetFooter();
            return 1;
        }

        /// <summary>
        /// Sets the text indenting and spacing for the default style
        /// </summary>
        public int SetPrinter_Indent(StringArray paramArray)
		{
            // FM list: 0 left padding, 1 right padding, 2 first-line indent, 4 top padding and 5
            // bottom padding, all in the document unit. Item 3 is skipped, matching the empty slot
            // that GetPrinter INDENT returns.
            StringArray arrIndent = new StringArray((string)paramArray[0], FM);
            document.Style.Padding.Left = new Unit(arrIndent[0].ToDouble(), document.DefaultUnit);
            document.Style.Padding.Right = new Unit(arrIndent[1].ToDouble(), document.DefaultUnit);
            document.Style.TextIndent = new Unit(arrIndent[2].ToDouble(), document.DefaultUnit);
            document.Style.Padding.Top = new Unit(arrIndent[4].ToDouble(), document.DefaultUnit);
            document.Style.Padding.Bottom = new Unit(arrIndent[5].ToDouble(), document.DefaultUnit);
            return 1;
        }

        /// <summary>
        /// Initializes the C1 document and preview window.
        /// </summary>
        public int SetPrinter_Init(StringArray paramArray)
		{
			// A second INIT while a document is still generating is ignored, so an open document
			// is not replaced before TERM.
			if (document != null && document.IsGenerating)
			{
				return 1;
			}

			// Checks the first eight parameters and stops at the first non-empty one.
			initEmpty = true;
			for (int i = 0; i < 8 && initEmpty; i++)
			{
				initEmpty = paramArray[i].IsEmpty();
			}

			// Parameter groups: 0 document (title, export code, export file), 1 preview (window
			// caption), 2 page (margins, size, copies), 3 layout (landscape, unit, columns), 4
			// window (setup style and start mode, zoom, position, duplex), 5 printer name.
			StringArray docArray = new StringArray((string)paramArray[0], FM);
			StringArray previewArray = new StringArray((string)paramArray[1], FM);
			StringArray pageArray = new StringArray((string)paramArray[2], FM);
			StringArray pageLayout = new StringArray((string)paramArray[3], FM);
			StringArray windowArray = new StringArray((string)paramArray[4], FM);
			string printerName = (string)paramArray[5];

			printManager = new C1PrintManager();
			document = new C1PrintDocument();
			printerSettings = new Printing.PrinterSettings();
			viewer = new Viewer();

			printerSettings.PrinterName = printerName;

			// The title defaults to "Printing"; item 3 of the same list is the export path used at
			// TERM.
			document.DocumentInfo.Title = docArray[0].ToString("Printing");

			exportFileName = (string)docArray[3];

			StringArray array = new StringArray((string)windowArray[0], VM);

			printSetupStyle = array[0].ToInt();
			printSetupStartMode = array[3].ToInt();

			// Zoom in percent, 100 when empty. 150 gives a factor of 1.5, -2 fits the whole page,
			// any other negative value fits the page width, and 0 keeps the viewer's own default.
			int zoomValue = windowArray[1].ToInt(100);

			if (zoomValue > 0)
			{
				viewer.PrintPreview.PreviewPane.ZoomMode = ZoomModeEnum.Custom;
				viewer.PrintPreview.PreviewPane.ZoomFactor = zoomValue / 100.0;
			}
			else if (zoomValue < 0)
			{
				viewer.PrintPreview.PreviewPane.ZoomMode = zoomValue == -2 ? ZoomModeEnum.WholePage : ZoomModeEnum.PageWidth;
			}

			document.Clear();

			// Base style all text inherits: 10-point Courier New, black, left and top aligned, no
			// rotation or emphasis.
			document.Style.FontName = "Courier New";
			document.Style.FontSize = 10.0f;
			document.Style.FontBold = false;
			document.Style.FontItalic = false;
			document.Style.FontUnderline = false;
			document.Style.FontStrikeout = false;
			document.Style.TextColor = Color.Black;
			document.Style.TextAngle = 0;
			document.Style.TextAlignHorz = AlignHorzEnum.Left;
			document.Style.TextAlignVert = AlignVertEnum.Top;

			// The viewer and the print manager both point at this document, so later commands
			// render into what the viewer shows.
			viewer.Document = document;
			viewer.Text = previewArray[1].ToString("Print Preview");

			printManager.Document = document;
			printManager.PrintOptions.AutoRotate = true;

			// Export code: 1 RTF, 2 to 5 HTML, 6 PDF, 10 and 11 the C1d document format; anything
			// else turns export off.
			switch (docArray[2].ToInt())
			{
				case 1: 
					exporter = new RtfExporter();
					break;
				case 2: 
				case 3: 
				case 4: 
				case 5: 
					exporter = new HtmlExporter();
					break;
				case 6: 
					exporter = new PdfExporter();
					break;
				case 10: 
				case 11: 
					exporter = new C1dExporter();
					break;
				default:
					exporter = null;
					break;
			}

			if (exporter != null)
			{
				exporter.Document = document;
				exporter.ShowOptions = false;
			}

			// Margins default to 0.5 and are stored in Document units. topMargin and bottomMargin
			// keep these logical values, from which header and footer heights are later
			// subtracted.
			document.PageLayout.PageSettings.LeftMargin = new Unit(pageArray[0].ToDouble(0.5), UnitTypeEnum.Document);
			document.PageLayout.PageSettings.TopMargin = new Unit(pageArray[1].ToDouble(0.5), UnitTypeEnum.Document);
			document.PageLayout.PageSettings.RightMargin = new Unit(pageArray[2].ToDouble(0.5), UnitTypeEnum.Document);
			document.PageLayout.PageSettings.BottomMargin = new Unit(pageArray[3].ToDouble(0.5), UnitTypeEnum.Document);
			topMargin = document.PageLayout.PageSettings.TopMargin.Value;
			bottomMargin = document.PageLayout.PageSettings.BottomMargin.Value;
			// Page items 4, 5 and 6 are width, height and paper kind; a valid kind number takes
			// priority over explicit dimensions.
			SetPageSize(pageArray[4], pageArray[5], pageArray[6]);

			// Full-page watermark and overlay areas. Repeated objects go into the watermark and
			// the banner text into the overlay, both positioned from the page's top-left corner.
			RenderArea renderAreaWatermark = new RenderArea();
			renderAreaWatermark.X = new Unit(0, UnitTypeEnum.Inch);
			renderAreaWatermark.Y = new Unit(0, UnitTypeEnum.Inch);
			renderAreaWatermark.Width = document.PageLayout.PageSettings.Width;
			renderAreaWatermark.Height = document.PageLayout.PageSettings.Height;
			document.PageLayout.Watermark = renderAreaWatermark;

			RenderArea renderAreaOverlay = new RenderArea();
			renderAreaOverlay.X = new Unit(0, UnitTypeEnum.Inch);
			renderAreaOverlay.Y = new Unit(0, UnitTypeEnum.Inch);
			renderAreaOverlay.Width = document.PageLayout.PageSettings.Width;
			renderAreaOverlay.Height = document.PageLayout.PageSettings.Height;
			document.PageLayout.Overlay = renderAreaOverlay;

			// Copies change only when a value is given; otherwise the printer settings keep their
			// own value.
			if ((string)pageArray[7] != string.Empty)
			{
				printerSettings.Copies = pageArray[7].ToShort();
			}

			document.PageLayout.PageSettings.Landscape = pageLayout[0].ToBool();

			// Unit codes: 1 inch, 2 millimetre, 3 centimetre, 4 twip, 5 point. Any other text is
			// parsed as a unit name, with inch as the fallback.
			switch (pageLayout[1].ToInt())
			{
				case 1: 
					document.DefaultUnit = UnitTypeEnum.Inch;
					break;
				case 2: 
					document.DefaultUnit = UnitTypeEnum.Mm;
					break;
				case 3: 
					document.DefaultUnit = UnitTypeEnum.Cm;
					break;
				case 4: 
					document.DefaultUnit = UnitTypeEnum.Twip;
					break;
				case 5: 
					document.DefaultUnit = UnitTypeEnum.Point;
					break;
				default:
					document.DefaultUnit = pageLayout[1].ToEnum(UnitTypeEnum.Inch);
					break;
			}
			document.ResolvedUnit = document.DefaultUnit;

			StringArray columnParameters = new StringArray((string)pageLayout[3], VM);

            // Column count is the first VM part of layout item 3. For more than one, that many
            // column definitions are added to the page layout.
            int numberColumns = columnParameters[0].ToInt();

			// 1 column is the default

			if (numberColumns > 1)
			{
				for (int j = 0; j < numberColumns; j++)
				{
					document.PageLayout.Columns.Add();
				}
			}

			// Setup style 2 opens the viewer normal and 3 maximized, 4 keeps its default size, and
			// 5 places it using window items 2 to 5 as left, top, right and bottom. Start mode 1
			// minimizes it and start mode 2 waits for TERM to show it.
			switch (printSetupStyle)
			{
				case 2: 
					viewer.WindowState = printSetupStartMode == 1 ? FormWindowState.Minimized : FormWindowState.Normal;
					if (printSetupStartMode < 2)
					{
						ShowViewer(viewer);
					}
					break;
				case 3: 
					viewer.WindowState = printSetupStartMode == 1 ? FormWindowState.Minimized : FormWindowState.Maximized;
					if (printSetupStartMode < 2)
					{
						ShowViewer(viewer);
					}
					break;
				case 4: 
					if (printSetupStartMode < 2)
					{
						ShowViewer(viewer);
					}
					break;
				case 5: 
					viewer.Left = windowArray[2].ToInt();
					viewer.Top = windowArray[3].ToInt();
					// Right and bottom edges are turned into sizes: a left of 100 with a right of
					// 900 gives a width of 800.
					viewer.Width = windowArray[4].ToInt() - viewer.Left;
					viewer.Height = windowArray[5].ToInt() - viewer.Top;
					if (printSetupStartMode == 1)
					{
						viewer.WindowState = FormWindowState.Minimized;
					}
					if (printSetupStartMode < 2)
					{
						ShowViewer(viewer);
					}
					break;
			}

			// Duplex mode comes from window item 6.
			SetDuplex(windowArray[6].ToInt());

			// Per-report state is reset, so tables, pens, fills, header fonts and column layouts
			// from a previous report do not carry into this one.
			addTable = null;
			startTable = false;

			lineStyle = new LineDef(new Unit(5, UnitTypeEnum.Twip), Color.Black);
			fillStyle = new SolidBrush(Color.Transparent);

			headerFont = null;
			headerColor = Color.Transparent;
			footerFont = null;
			footerColor = Color.Transparent;

			headerColumnLengths.Clear();
			headerColumnAlignments.Clear();

			reflowNeeded = false;

			if (!string.IsNullOrEmpty(evalMsg))
			{
				// The banner is placed one inch from the top, one inch tall, and spans the page
				// width minus an inch on each side. A clone of it goes into the overlay.
				RenderText renderText = new RenderText(evalMsg);
				renderText.Style.FontName = "Calibri";
				renderText.Style.FontSize = 14.0f;
				renderText.Style.FontBold = true;
				renderText.Style.TextColor = Color.DarkBlue;
				renderText.Style.BackColor = Color.FromArgb(15, Color.Black);
				renderText.Style.TextAlignHorz = AlignHorzEnum.Center;
				renderText.Style.TextAlignVert = AlignVertEnum.Center;
				renderText.X = new Unit(1, UnitTypeEnum.Inch);
				renderText.Y = new Unit(1, UnitTypeEnum.Inch);
				renderText.Width = new Unit(document.ConvertUnit(document.PageLayout.PageSettings.Width, UnitTypeEnum.Inch) - 2, UnitTypeEnum.Inch);
				renderText.Height = new Unit(1, UnitTypeEnum.Inch);

				document.PageLayout.Overlay.Children.Add(renderText.Clone());
			}

			// StartDoc opens the document for incremental rendering; -9 tells the caller it could
			// not start.
			if (!document.StartDoc())
			{
				return -9;
			}

			return 1;
		}

        /// <summary>
        /// Sets the line style mode for lines and shapes.
        /// </summary>
        /// <param name="paramArray">The line setting.
        /// Style - 0-solid, 1-dash, 2-dot, 3-dash dot, 4-dash dot dot, 5-light gray.</param>
        public int SetPrinter_LineStyle(StringArray paramArray)
		{
            // Pen width comes from parameter 1. With twips as the document unit it is that many
            // twips, but at least 5; otherwise values of 1 or more are points, and smaller values
            // keep 5 twips.
            Unit penWidth = new Unit(5, UnitTypeEnum.Twip);
            int penSize = paramArray[1].ToInt();
            if (document.DefaultUnit == UnitTypeEnum.Twip)
            {
                penWidth = new Unit(Math.Max(5, penSize), UnitTypeEnum.Twip);
            }
            else if (penSize >= 1)
            {
                penWidth = new Unit(penSize, UnitTypeEnum.Point);
            }

            StringArray array = new StringArray((string)paramArray[0], FM);
            // Item 0 is the dash style and item 2 the color. Style 5 is a fixed 5-twip gray with
            // alpha 1; GetPrinter LINESTYLE recognises it by that exact ARGB value, so both places
            // must change together.
            int lineStyle = array[0].ToInt();

            switch (lineStyle)
            {
                case 1:
                    this.lineStyle = new LineDef(penWidth, array[2].ToColor(Color.Black), System.Drawing.Drawing2D.DashStyle.Dash);
                    break;
                case 2: 
                    this.lineStyle = new LineDef(penWidth, array[2].ToColor(Color.Black), System.Drawing.Drawing2D.DashStyle.Dot);
                    break;
                case 3:
                    this.lineStyle = new LineDef(penWidth, array[2].ToColor(Color.Black), System.Drawing.Drawing2D.DashStyle.DashDot);
                    break;
                case 4: 
                    this.lineStyle = new LineDef(penWidth, array[2].ToColor(Color.Black), System.Drawing.Drawing2D.DashStyle.DashDotDot);
                    break;
                case 5:
                    this.lineStyle = new LineDef(new Unit(5, UnitTypeEnum.Twip), Color.FromArgb(1, 127, 127, 127));
                    break;
                default:
                    this.lineStyle = new LineDef(penWidth, array[2].ToColor(Color.Black));
                    break;
            }

            return 1;
        }

        /// <summary>
        /// Draws a line from point P1 to point P2.
        /// </summary>
        public int SetPrinter_Line(StringArray paramArray)
		{
            // Endpoints are relative to the printable area; adding the margin offsets turns them
            // into page coordinates.
            StringArray formatter = new StringArray((string)paramArray[0], FM);
            double x1 = formatter[0].ToDouble();
            double y1 = formatter[1].ToDouble();
            double x2 = formatter[2].ToDouble();
            double y2 = formatter[3].ToDouble();
            bool repeatObject = paramArray[1].ToBool();

            Unit X1 = new Unit(x1 + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit Y1 = new Unit(y1 + topMargin, document.DefaultUnit);

            Unit X2 = new Unit(x2 + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit Y2 = new Unit(y2 + topMargin, document.DefaultUnit);

            RenderLine renderLine = new RenderLine(X1, Y1, X2, Y2, lineStyle);

            document.RenderDirect(X1, Y1, renderLine);

            // A repeated line is also copied to the watermark, so it is drawn on every page.
            if (repeatObject)
            {
                AddRepeatingRenderObject(X1, Y1, renderLine);
            }

            return 1;
        }

        /// <summary>
        /// Sets the page margins with top and bottome margins being separated out. Left/Right 100%.
        /// </summary>
        public int SetPrinter_Margin(StringArray paramArray)
		{
            StringArray array = new StringArray((string)paramArray[0], FM);
            // FM list of left, top, right and bottom, each 0.5 when empty. The logical top and
            // bottom are stored for positioned drawing and for GetPrinter MARGIN.
            this.topMargin = array[1].ToDouble(0.5);
            this.bottomMargin = array[3].ToDouble(0.5);

            Unit leftMargin = new Unit(array[0].ToDouble(0.5), document.DefaultUnit);
            // Header and footer heights are subtracted so the bands fit inside the requested
            // margins: a top of 1 with a 0.3 header gives a page top margin of 0.7.
            Unit topMargin = new Unit(this.topMargin - headerHeight, document.DefaultUnit);
            Unit rightMargin = new Unit(array[2].ToDouble(0.5), document.DefaultUnit);
            Unit bottomMargin = new Unit(this.bottomMargin - footerHeight, document.DefaultUnit);

            // The new layout is carried by a hidden empty block rendered at the current point, so
            // it takes effect from there without forcing a page break.
            LayoutChangeNoBreak layoutChange = new LayoutChangeNoBreak(document.PageLayout);
            layoutChange.PageLayout.PageSettings.LeftMargin = leftMargin;
            layoutChange.PageLayout.PageSettings.TopMargin = topMargin;
            layoutChange.PageLayout.PageSettings.RightMargin = rightMargin;
            layoutChange.PageLayout.PageSettings.BottomMargin = bottomMargin;

            RenderEmpty empty = new RenderEmpty();
            empty.LayoutChangeBefore = layoutChange;
            empty.Visibility = VisibilityEnum.Hidden;

            document.RenderBlock(empty.Clone());

            return 1;
        }

        /// <summary>
        /// Sets the orientation of the paper.
        /// </summary>
        public int SetPrinter_Orientation(StringArray paramArray)
		{
            // Applied the same way as MARGIN: a hidden empty block carries the layout change from
            // the current point onward, without a page break.
            LayoutChangeNoBreak layoutChange = new LayoutChangeNoBreak(document.PageLayout);
            layoutChange.PageLayout.PageSettings.Landscape = paramArray[0].ToBool();

            RenderEmpty empty = new RenderEmpty();
            empty.LayoutChangeBefore = layoutChange;
            empty.Visibility = VisibilityEnum.Hidden;

            document.RenderBlock(empty.Clone());

            return 1;
        }

        /// <summary>
        /// Ends the current page and starts a new page.
        /// </summary>
        public int SetPrinter_PageBreak(StringArray paramArray)
		{
            // A hidden empty block whose BreakAfter starts the next page.
            RenderEmpty empty = new RenderEmpty();
            empty.BreakAfter = BreakEnum.Page;
            empty.Visibility = VisibilityEnum.Hidden;

            document.RenderBlock(empty.Clone());
            return 1;
        }

        /// <summary>
        /// Sets the size and width of the paper.
        /// </summary>
        public int SetPrinter_PageSize(StringArray paramArray)
		{
            // FM list of width, height and paper kind, passed on to SetPageSize.
            StringArray paperSize = new StringArray((string)paramArray[0], FM);
            SetPageSize(paperSize[0], paperSize[1], paperSize[2]);
            return 1;
        }

        /// <summary>
        /// Builds a polygon from the supplied coordinates.
        /// </summary>
        /// <param name="paramArray">List of XY coordinates in inches with repeat as first parameter.</param>
        public int SetPrinter_Polygon(StringArray paramArray)
		{
            // Rows are separated by FM, and each row is an x VM y pair relative to the printable
            // area. The polygon is closed and filled with the current fill.
            StringTable points = new StringTable((string)paramArray[0], FM, VM, false);
            bool repeatObject = paramArray[1].ToBool();

            DrawPoly(points, repeatObject, true);

            return 1;
        }

        /// <summary>
        /// Builds a polyline from the supplied coordinates.
        /// </summary>
        /// <param name="paramArray">List of XY coordinates in inches with repeat as first parameter.</param>
        public int SetPrinter_Polyline(StringArray paramArray)
		{
            // Same point format, but the shape stays open and unfilled.
            StringTable points = new StringTable((string)paramArray[0], FM, VM, false);
            bool repeatObject = paramArray[1].ToBool();

            DrawPoly(points, repeatObject, false);

            return 1;
        }

        public int SetPrinter_Pos(StringArray paramArray)
		{
            // Only the y item of the FM coordinate is used; x is ignored.
            StringArray coordinate = new StringArray((string)paramArray[0], FM);

            double y = coordinate[1].ToDouble();

            // Free space remaining between the content and the bottom border of the page.
            if (document != null && document.CurrentPageArea != null)
            {
                // The used height is the page area's height minus what is still available, and the
                // flow advances by the difference to the requested y. With y 3 and 1.2 already
                // used, the flow moves down 1.8.
                double availableBlockFlowHeight = document.CurrentPageArea.Bounds.Height - document.AvailableBlockFlowHeight;
                double advanceHeight = y - availableBlockFlowHeight;
                Unit advanceUnit = new Unit(advanceHeight, document.DefaultUnit);
                document.AdvanceBlockFlow(advanceUnit);
            }

            return 1;
        }

        /// <summary>
        /// Draws a rectangle in the given colors from point P1 to point P2.
        /// </summary>
        public int SetPrinter_Rect(StringArray paramArray)
		{
            // Corners relative to the printable area, drawn with the current pen and fill.
            StringArray array = new StringArray((string)paramArray[0], FM);
            double x1 = array[0].ToDouble();
            double y1 = array[1].ToDouble();
            double x2 = array[2].ToDouble();
            double y2 = array[3].ToDouble();
            bool repeatObject = paramArray[1].ToBool();

            Unit x = new Unit(x1 + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit y = new Unit(y1 + topMargin, document.DefaultUnit);
            Unit width = new Unit(x2 - x1, document.DefaultUnit);
            Unit height = new Unit(y2 - y1, document.DefaultUnit);

            RenderRectangle renderRectangle = new RenderRectangle(width, height, lineStyle, fillStyle);
            document.RenderDirect(x, y, renderRectangle);

            if (repeatObject)
            {
                AddRepeatingRenderObject(x, y, renderRectangle);
            }

            return 1;
        }

        public int SetPrinter_StartTable(StringArray paramArray)
        {
            // Later ADDTABLE calls accumulate into one table until ENDTABLE or TERM renders it.
            startTable = true;
            return 1;
        }

        /// <summary>
        /// Formats table cell requests using numeric action code.
        /// </summary>
        public int SetPrinter_TableCell(StringArray paramArray)
		{
            int returnValue;
            if (addTable != null)
            {
                // FM list: action code, first row, first column, last row, last column, value.
                // Rows are used as given, while columns are 1-based and converted to 0-based.
                StringArray array = new StringArray((string)paramArray[0], FM);
                int command = array[0].ToInt(-1);
                int row1 = array[1].ToInt(-1);
                int col1 = array[2].ToInt(0) - 1;
                // Missing end values default to the start, so action 20 with row 2 and column 3
                // affects only the cell at row 2, column index 2. A missing first row becomes -1.
                int row2 = array[3].ToInt(row1);
                int col2 = array[4].ToInt(col1 + 1) - 1;
                StringValue value = array[5];

                // Ranges given back to front are swapped, so handlers can loop upward from the
                // first index to the last.
                if (row1 > row2)
                {
                    Swap(ref row1, ref row2);
                }
                if (col1 > col2)
                {
                    Swap(ref col1, ref col2);
                }

                // Unknown action codes and a missing table both return -9.
                if (command >= 0 && command < setTableCellList.Count)
                {
                    returnValue = setTableCellList[command](row1, col1, row2, col2, value);
                }
                else
                {
                    returnValue = -9;
                }
            }
            else
            {
                returnValue = -9;
            }

            return returnValue;
        }

        /// <summary>
        /// Closes the document and shows the print preview or sends directly to the printer.
        /// </summary>
        public int SetPrinter_Term(StringArray paramArray)
		{
            // Without an open, generating document, TERM does nothing and reports success.
            if (document == null || !document.IsGenerating)
            {
                return 1;
            }

            // A table still accumulating after STARTTABLE is rendered before the document is
            // closed.
            if ((startTable) && addTable != null)
            {
                document.RenderBlock(addTable);
                addTable = null;
                startTable = false;
            }

            document.EndDoc();

            // Headers or footers changed during generation need a reflow after EndDoc, so every
            // page uses the final bands and margins.
            if (reflowNeeded)
            {
                document.Reflow();
            }

            // Once the document is complete, the navigation pane appears and TopMost is lifted.
            viewer.NavPaneVisible = true;
            viewer.TopMost = false;

            // Setup style 0 prints unless INIT got no parameters, 1 prints passing true as the
            // second argument, and 99 always prints. Styles 2 to 5 restore a viewer that was
            // minimized at INIT, or show one that was deferred.
            switch (printSetupStyle)
            {
                case 0: 
                    if (!initEmpty)
                    {
                        document.Print(printerSettings);
                    }
                    break;
                case 1: 
                    document.Print(printerSettings, true);
                    break;
                case 3: 
                    if (printSetupStartMode == 1)
                    {
                        viewer.WindowState = FormWindowState.Maximized;
                    }
                    if (printSetupStartMode == 2)
                    {
                        viewer.Show();
                    }
                    break;
                case 2: 
                case 4: 
                case 5: 
                    if (printSetupStartMode == 1)
                    {
                        viewer.WindowState = FormWindowState.Normal;
                    }
                    if (printSetupStartMode == 2)
                    {
                        viewer.Show();
                    }
                    break;
                case 99:
                    document.Print(printerSettings);
                    break;
            }

            // A visible viewer is brought to the front so the finished preview is on top.
            if (viewer.Visible)
            {
                BringToFront(viewer);
            }

            // Export runs after any printing or preview, when INIT chose an exporter and a file
            // name is set.
            if (exporter != null && !string.IsNullOrEmpty(exportFileName))
            {
                exporter.Export(exportFileName);
            }

            return 1;
        }

        /// <summary>
        /// Prints a simple text line.
        /// </summary>
        public int SetPrinter_Text(StringArray paramArray)
		{
            // FM marks line breaks. The text flows as a block at the current position, using the
            // document's alignment.
            string textString = paramArray[0].ToString().Replace(FM.ToString(), "\r\n");
            Unit x = new Unit(0, document.DefaultUnit);
            Unit y = new Unit(0, document.DefaultUnit);
            RenderObject renderTextObject = CreateTextRenderObject(ref x, ref y, textString, null, true);

            renderTextObject.Style.TextAlignHorz = document.Style.TextAlignHorz;
            renderTextObject.Style.TextAlignVert = document.Style.TextAlignVert;

            if (renderTextObject != null)
            {
                document.RenderBlock(renderTextObject);
            }

            return 1;
        }

        /// <summary>
        /// Displays a string in a static text box at the given XY position.
        /// </summary>
        private int SetPrinter_TextBox(StringArray paramArray)
		{
			// Parameters: 0 text, 1 FM box of x, y, width and height, 2 font list, 3 repeat flag,
			// 4 FM text options of horizontal justification, vertical justification and word wrap.
			string textString = (string)paramArray[0];
			StringArray arrBox = new StringArray((string)paramArray[1], FM);
			double x1 = arrBox[0].ToDouble();
			double y1 = arrBox[1].ToDouble();
			double x2 = arrBox[2].ToDouble();
			double y2 = arrBox[3].ToDouble();
			StringArray arrFont = new StringArray((string)paramArray[2], FM);
			bool repeatObject = paramArray[3].ToBool();
			StringArray arrText = new StringArray((string)paramArray[4], FM);

			string justH = (string)arrText[0];
			string justV = (string)arrText[1];
			bool wordWrap = arrText[2].ToBool();

			Unit x = new Unit(x1 + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
			Unit y = new Unit(y1 + topMargin, document.DefaultUnit);
            // Items 2 and 3 are used directly as width and height, not as a second corner.
            Unit width = new Unit(x2, document.DefaultUnit);
            Unit height = new Unit(y2, document.DefaultUnit);

			//* render the text item
			RenderObject renderStaticObject = CreateTextRenderObject(ref x, ref y, textString, arrFont, false);

			// 'C' or '^' centers and 'R' or '>' right-aligns; other codes keep the left alignment
			// that CreateTextRenderObject set.
			if (justH.Length > 0)
			{
                switch (justH[0])
                {
                    case 'C':
                    case '^':
                        renderStaticObject.Style.TextAlignHorz = AlignHorzEnum.Center;
                        break;
                    case 'R':
                    case '>':
                        renderStaticObject.Style.TextAlignHorz = AlignHorzEnum.Right;
                        break;
                }
            }

            // 'C' or '^' centers vertically and 'B' or '>' aligns to the bottom; anything else
            // stays at the top.
            if (justV.Length > 0)
            {
                switch (justV[0])
                {
                    case 'C':
                    case '^':
                        renderStaticObject.Style.TextAlignVert = AlignVertEnum.Center;
                        break;
                    case 'B':
                    case '>':
                        renderStaticObject.Style.TextAlignVert = AlignVertEnum.Bottom;
                        break;
                }
            }

            renderStaticObject.Style.WordWrap = wordWrap;
			if (renderStaticObject != null)
			{
				// Rendered inside the box at its position. The watermark copy is given the box
				// size as its own width and height, since RenderDirect received the size only as
				// arguments.
				document.RenderDirect(x, y, renderStaticObject, width, height);

				if (repeatObject)
				{
					renderStaticObject.Width = width;
					renderStaticObject.Height = height;
					AddRepeatingRenderObject(x, y, renderStaticObject);
				}
			}

			return 1;
		}

        /// <summary>
        /// Displays a simple column of text in the given font.
        /// </summary>
        public int SetPrinter_TextCol(StringArray paramArray)
		{
            // Does nothing unless HEADER defined column lengths and text was given. Rows are split
            // by FM and cells by VM.
            if (headerColumnLengths.Count > 0 && paramArray[0].HasValue())
            {
                StringTable columns = new StringTable((string)paramArray[0], FM, VM, false);

                RenderTable renderTable = new RenderTable();
                renderTable.Style.AssignNonInheritedFrom(document.Style);
                BuildTableBody(renderTable, columns, 0);

                double tableWidth = 0;
                // Each column takes the header's width and alignment, so the text lines up under
                // the header columns; the table width is the sum of the widths.
                for (int i = 0; i < headerColumnLengths.Count; i++)
                {
                    tableWidth += headerColumnLengths[i];

                    renderTable.Cols[i].Width = new Unit(headerColumnLengths[i], document.DefaultUnit);

                    if (i < headerColumnAlignments.Count)
                    {
                        renderTable.Cols[i].Style.TextAlignHorz = headerColumnAlignments[i];
                    }
                }
                renderTable.Width = new Unit(tableWidth, document.DefaultUnit);

                document.RenderBlock(renderTable);
            }

            return 1;
        }

        /// <summary>
        /// Displays a string in RTF format.
        /// </summary>
        public int SetPrinter_TextRTF(StringArray paramArray)
		{
            // FM marks line breaks. RTF is rendered as a flowing block whether or not ENABLERTF is
            // on.
            RenderObject renderRTFObject = CreateRTFObject(document.Style, paramArray[0].ToString().Replace(FM.ToString(), "\r\n"));

            if (renderRTFObject != null)
            {
                document.RenderBlock(renderRTFObject);
            }

            return 1;
        }

        /// <summary>
        /// Displays a string at the given XY position.
        /// </summary>
        private int SetPrinter_TextXY(StringArray paramArray)
		{
            // Parameters: 0 text, 1 FM list of x and y, 2 font list, 3 repeat flag.
            string textString = (string)paramArray[0];
            StringArray coordinate = new StringArray((string)paramArray[1], FM);
            double x1 = coordinate[0].ToDouble();
            double y1 = coordinate[1].ToDouble();
            StringArray arrFont = new StringArray((string)paramArray[2], FM);
            bool repeatObject = paramArray[3].ToBool();

            Unit x = new Unit(x1 + document.PageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
            Unit y = new Unit(y1 + topMargin, document.DefaultUnit);

            // X and Y are passed by reference because positioned rotated text moves its anchor, so
            // that the rotation origin stays at the requested point.
            RenderObject renderTextXYObject = CreateTextRenderObject(ref x, ref y, textString, arrFont, false);

            if (renderTextXYObject != null)
            {
                document.RenderDirect(x, y, renderTextXYObject);

                if (repeatObject)
                {
                    AddRepeatingRenderObject(x, y, renderTextXYObject);
                }
            }

            return 1;
        }
        #endregion

        #region --- GetPrinter() Functions ---
        #region - CALCxxxx

        /// <summary>
        /// Gets the size of the given bitmap image.
        /// </summary>
        public string GetPrinter_CalcBMP(StringValue param)
		{
			// Width FM height, with four decimals in the invariant culture: 2.5 by 0.25 comes back
			// as "2.5000" FM ".2500".
			double width = sizeBMP.Width;
			double height = sizeBMP.Height;

			return width.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM + height.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

		public string GetPrinter_CalcMaxLen(StringValue param)
		{
			// Character count from the last CALCMAXLEN, formatted as a plain integer.
			return maxLen.ToString();
		}

        /// <summary>
        /// Gets the size of the given simple table.
        /// </summary>
        public string GetPrinter_CalcTable(StringValue param)
		{
			// Same width FM height format as CALCBMP, taken from the last CALCTABLE.
			double width = sizeTable.Width;
			double height = sizeTable.Height;

			return width.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM + height.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

        /// <summary>
        /// Gets the size of the given text in the current font.
        /// </summary>
        public string GetPrinter_CalcText(StringValue param)
		{
			// Same format again, taken from the last CALCTEXT.
			double width = sizeText.Width;
			double height = sizeText.Height;

			return width.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM + height.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

		public string GetPrinter_CalcTextRTF(StringValue param)
		{
			double width = sizeTextRTF.Width;
			double height = sizeTextRTF.Height;

			return width.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM + height.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

		#endregion

        /// <summary>
        /// Determines whether the direct print or print preview were cancelled.
        /// </summary>
        /// <returns>"1" if cancelled; "" if not</returns>
        public string GetPrinter_Cancel(StringValue param)
		{
			// Returns "1" only for preview styles 2 to 5 with start mode 0 or 1 whose viewer is no
			// longer visible. Deferred start mode 2 and the print styles never report a cancel.
			if (printSetupStyle >= 2
				&& printSetupStyle <= 5
				&& printSetupStartMode >= 0
				&& printSetupStartMode <= 1
				&& !viewer.Visible)
			{
				return "1";
			}
			else
			{
				return "";
			}
		}

        /// <summary>
        /// Determines how many copies will be printed.
        /// </summary>
        /// <returns>Number of copies.</returns>
        public string GetPrinter_Copies(StringValue param)
		{
			// Copies from the INIT printer settings, including any change made by COPIES.
			return printerSettings.Copies.ToString();
		}

        /// <summary>
        /// Determines the current printer device that will be used when printing to an actual printer.
        /// </summary>
        /// <returns>Name of the current device for direct printing.</returns>
        public string GetPrinter_CurrentDevice(StringValue param)
		{
			return printerSettings.PrinterName;
		}

        /// <summary>
        /// Gets a delimited list of the installed printer devices.
        /// </summary>
        /// <returns>Delimited list of installed printers.</returns>
        public string GetPrinter_Devices(StringValue param)
		{
			System.Text.StringBuilder list = new System.Text.StringBuilder();
			// Installed printer names joined by FM. The trailing delimiter is removed, and with no
			// printers the result is an empty string.
			foreach (string printerName in Printing.PrinterSettings.InstalledPrinters)
			{
				list.Append(printerName);
				list.Append(FM);
			}
			if (list.Length > 0) list.Length -= 1;

			return list.ToString();
		}

        /// <summary>
        /// Determines how the duplex printing mode is set.
        /// </summary>
        public string GetPrinter_Duplex(StringValue param)
		{
			// Inverse of SetDuplex: 3 vertical, 2 horizontal, and 1 for simplex or any other
			// setting.
			switch(printerSettings.Duplex)
			{
				case Printing.Duplex.Vertical:
					return "3";
				case Printing.Duplex.Horizontal:
					return "2";
				default:
					return "1";
			}
		}

		public string GetPrinter_EnableRTF(StringValue param)
		{
			return (enableRTF ? "1" : "0");
		}

        /// <summary>
        /// Determines the current default font in the EVVONEX.
        /// </summary>
        public string GetPrinter_Font(StringValue param)
		{
			// Items in order: name, size, justification letter, bold, italic, underline,
			// strikeout, RGB color code, then a bottom-alignment flag. The size is appended with
			// the current culture's formatting.
			System.Text.StringBuilder list = new System.Text.StringBuilder();
			list.Append(document.Style.FontName);
			list.Append(FM);
			list.Append(document.Style.FontSize);
			list.Append(FM);

			if (document.Style.TextAlignHorz == AlignHorzEnum.Center)
			{
				list.Append('C');
			}
			else if (document.Style.TextAlignHorz == AlignHorzEnum.Right)
			{
				list.Append('R');
			}
			else
			{
				list.Append('L');
			}
			list.Append(FM);

			list.Append(document.Style.FontBold ? '1' : '0');
			list.Append(FM);

			list.Append(document.Style.FontItalic ? '1' : '0');
			list.Append(FM);

			list.Append(document.Style.FontUnderline ? '1' : '0');
			list.Append(FM);

			list.Append(document.Style.FontStrikeout ? '1' : '0');
			list.Append(FM);

			list.Append(ColorToRGB(document.Style.TextColor));
			list.Append(FM);

			list.Append(document.Style.TextAlignVert == AlignVertEnum.Bottom ? '1' : '0');
			
			return list.ToString();
		}

        /// <summary>
        /// Determines the list of fonts available in this EVVONEX setup.
        /// </summary>
        public string GetPrinter_Fonts(StringValue param)
		{
			System.Text.StringBuilder list = new System.Text.StringBuilder();
			// Every installed font family name, joined by FM.
			foreach (var fontFamily in FontFamily.Families)
			{
				list.Append(fontFamily.Name);
				list.Append(FM);
			}
			list.Length -= 1;

			return list.ToString();
		}

        /// <summary>
        /// Determines the current font settings for the header/footer text.
        /// </summary>
        public string GetPrinter_FontHeadFoot(StringValue param)
		{
			System.Text.StringBuilder list = new System.Text.StringBuilder();

			// Header font items with an empty justification slot, then the color only when one was
			// set. With no header font and no color, the result is empty.
			if (headerFont != null)
			{
				list.Append(headerFont.Name);
				list.Append(FM);
				list.Append(headerFont.Size);
				list.Append(FM);
				list.Append(FM); // left

				list.Append(headerFont.Bold ? '1' : '0');
				list.Append(FM);

				list.Append(headerFont.Italic ? '1' : '0');
				list.Append(FM);

				list.Append(headerFont.Underline ? '1' : '0');
				list.Append(FM);

				list.Append(headerFont.Strikeout ? '1' : '0');
				list.Append(FM);
			}

			if (headerColor.ToArgb() != Color.Transparent.ToArgb())
			{
				list.Append(ColorToRGB(headerColor));
				list.Append(FM);
			}

			return list.ToString();
		}

        /// <summary>
        /// Determines the current footer text.
        /// </summary>
        public string GetPrinter_Footer(StringValue param)
		{
			// Returns the cached text, not the rendered band.
			return cacheFooter + FM + cacheFooterColumn;
		}

        /// <summary>
        /// Determines the current header text.
        /// </summary>
        public string GetPrinter_Header(StringValue param)
		{
			System.Text.StringBuilder list = new System.Text.StringBuilder();
			// Rebuilds a column spec from the cached lengths. Each column becomes "~", an
			// alignment symbol and its width in whole twips, joined by VM; a length of "1in" with
			// justification C becomes "~^1440".
			if (!string.IsNullOrEmpty(cacheHeaderColumnLengths))
			{
				StringArray arrHeaderColLens = new StringArray(cacheHeaderColumnLengths, FM);
				StringArray arrHeaderColJust = new StringArray(cacheHeaderJustifications, FM);
				for (int i = 0; i < arrHeaderColLens.Count; i++)
				{
					if (i > 0) list.Append(VM);

					list.Append('~');
                    switch (arrHeaderColJust[i].ToChar('L'))
                    {
                        case 'C':
                            list.Append('^');
                            break;
                        case 'R':
                            list.Append('>');
                            break;
                        default:
                            list.Append('<');
                            break;
                    }
                    Unit x = new Unit((string)arrHeaderColLens[i]);
                    list.Append(((int)document.ConvertUnit(x, UnitTypeEnum.Twip)).ToString());
				}
			}

			// Result: header text FM column spec FM column text.
			return cacheHeader + FM + list.ToString() + FM + cacheHeaderColumn;
		}

        /// <summary>
        /// Returns the current text indenting, spacing and wrap flag.
        /// </summary>
        public string GetPrinter_Indent(StringValue param)
		{
			// Left padding, right padding and first-line indent, an empty slot, then top and
			// bottom padding, mirroring the layout SetPrinter_Indent reads.
			System.Text.StringBuilder list = new System.Text.StringBuilder();
			list.Append(document.Style.Padding.Left.Value.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			list.Append(FM);

			list.Append(document.Style.Padding.Right.Value.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			list.Append(FM);

			list.Append(document.Style.TextIndent.Value.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			list.Append(FM);
			list.Append(FM);

			list.Append(document.Style.Padding.Top.Value.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			list.Append(FM);

			list.Append(document.Style.Padding.Bottom.Value.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));

			return list.ToString();
		}

        /// <summary>
        /// Gets the current line style and thickness.
        /// </summary>
        public string GetPrinter_LineStyle(StringValue param)
		{
			// Solid lines report their width in twips, so a 1-point pen reports 20.
			double lineWidth = document.ConvertUnit(lineStyle.Width, UnitTypeEnum.Twip);
			int lineStyleType = 0;

			// Dashed styles report a width of 0.
			switch (lineStyle.DashStyle)
			{
				case System.Drawing.Drawing2D.DashStyle.Dash:
					lineStyleType = 1;
					lineWidth = 0;
					break;
				case System.Drawing.Drawing2D.DashStyle.Dot:
					lineStyleType = 2;
					lineWidth = 0;
					break;
				case System.Drawing.Drawing2D.DashStyle.DashDot:
					lineStyleType = 3;
					lineWidth = 0;
					break;
				case System.Drawing.Drawing2D.DashStyle.DashDotDot:
					lineStyleType = 4;
					lineWidth = 0;
					break;
			}

			// The gray 5-twip pen of style 5 is recognised by the exact ARGB value set in
			// SetPrinter_LineStyle, and its color code is reported as 0.
			if (lineStyleType == 0 && lineStyle.Color.ToArgb() == 0X017F7F7F)
			{
				lineStyleType = 5;
				lineWidth = 0;
			}

			int colorCode = 0;
			if (lineStyleType < 5)
			{
				colorCode = ColorToRGB(lineStyle.Color);
			}

			// Result: style FM width FM RGB color code.
			return lineStyleType + FM.ToString()
				+ lineWidth + FM
				+ colorCode;
		}

        /// <summary>
        /// Determines the page margins set at the beginning of the report or the last margin change.
        /// </summary>
        public string GetPrinter_Margin(StringValue param)
		{
			// Left and right come from the current page layout, top and bottom from the logical
			// margins, all with four decimals.
			double leftMargin = document.CurrentPageLayout.PageSettings.LeftMargin.Value;
			double rightMargin = document.CurrentPageLayout.PageSettings.RightMargin.Value;

			return leftMargin.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM
					+ topMargin.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM
					+ rightMargin.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM
					+ bottomMargin.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

        /// <summary>
        /// Returns whether I am printing in portrait mode (false) or landscape mode (true).
        /// </summary>
        public string GetPrinter_Orientation(StringValue param)
		{
			// 1 for landscape and 0 for portrait, from the layout in force on the current page.
			return document.CurrentPageLayout.PageSettings.Landscape ? "1" : "0";
		}

        /// <summary>
        /// Returns the current page number being rendered.
        /// </summary>
        public string GetPrinter_Page(StringValue param)
		{
			// Number of the page currently being rendered.
			return document.CurrentPage.PageNo.ToString();
		}

        /// <summary>
        /// Returns the paper width and height and page type currently being used.
        /// </summary>
        public string GetPrinter_PageSize(StringValue param)
		{
			// Width and height in the document unit, followed by the numeric PaperKind.
			double width = document.ConvertUnit(document.CurrentPageLayout.PageSettings.Width, document.DefaultUnit);
			double height = document.ConvertUnit(document.CurrentPageLayout.PageSettings.Height, document.DefaultUnit);

			return width.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM
					+ height.ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM
					+ ((int)document.CurrentPageLayout.PageSettings.PaperKind).ToString();
		}

        /// <summary>
        /// Returns the list of supported paper sizes on the currently selected printer.
        /// </summary>
        /// <returns>Delimited list of paper sizes.</returns>
        public string GetPrinter_PageSizes(StringValue param)
		{
			// RawKind values of the current printer's paper sizes joined by FM; empty when the
			// printer reports none.
			if (printerSettings.PaperSizes.Count > 0)
			{
				System.Text.StringBuilder list = new System.Text.StringBuilder();
				foreach (Printing.PaperSize paper in printerSettings.PaperSizes)
				{
					list.Append(paper.RawKind);
					list.Append(FM);
				}
				list.Length -= 1;
				return list.ToString();
			}
			else
			{
				return "";
			}
		}

        /// <summary>
        /// Returns the list of supported paper source locations in the currently selected printer.
        /// </summary>
        public string GetPrinter_PaperBin(StringValue param)
		{
			return "<not yet implemented>";
		}

        /// <summary>
        /// Returns the list of supported paper source locations in the currently selected printer.
        /// </summary>
        /// <returns>Delimited list of supported paper sources.</returns>
        public string GetPrinter_PaperBins(StringValue param)
		{
			System.Text.StringBuilder list = new System.Text.StringBuilder();
			// RawKind values of the printer's paper sources joined by FM.
			foreach (Printing.PaperSource paper in printerSettings.PaperSources)
			{
				list.Append(paper.RawKind);
				list.Append(FM);
			}
			if (list.Length > 0) list.Length -= 1;

			return list.ToString();
		}

		public string GetPrinter_Pos(StringValue param)
		{
			double x = 0;

			// y is the height already used on the current page and x is always 0. The "#.####"
			// format writes zero as an empty string, so the reply begins with FM.
			double availableBlockFlowHeight = document.CurrentPageArea.Bounds.Height - document.AvailableBlockFlowHeight;
			double y = availableBlockFlowHeight;

			return x.ToString("#.####", System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + FM + y.ToString("#.####", System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

        /// <summary>
        /// Determines if preview mode (should) did"n get cancelled.
        /// </summary>
        /// <returns>Preview mode or "" if cancelled.</returns>
        public string GetPrinter_PreviewMode(StringValue param)
		{
			// Start mode as last set by INIT.
			return printSetupStartMode.ToString();
		}

		/// <summary>
		/// Determines if copies are supported on the current printer.
		/// </summary>
		/// <returns>"1" if copies are supported; "0" if not.</returns>
		public string GetPrinter_SupportCopies(StringValue param)
		{
			// "1" when the printer allows more than one copy.
			return printerSettings.MaximumCopies > 1 ? "1" : "0";
		}

        /// <summary>
        /// Gets table formatting information based on the numeric action code.
        /// </summary>
        public string GetPrinter_TableCell(StringValue param)
		{
			// Same range parsing as SetPrinter_TableCell. Returns "-4" when no table exists or the
			// code is out of range.
			if (addTable != null)
			{
				StringArray array = new StringArray((string)param, FM);
				int command = array[0].ToInt(-1);
				int row1 = array[1].ToInt(-1);
				int col1 = array[2].ToInt(0) - 1;
				int row2 = array[3].ToInt(row1);
				int col2 = array[4].ToInt(col1 + 1) - 1;

                if (row1 > row2)
                {
                    Swap(ref row1, ref row2);
                }
                if (col1 > col2)
                {
                    Swap(ref col1, ref col2);
                }

                if (command >= 0 && command < getTableCellList.Count)
				{
					return getTableCellList[command](row1, col1, row2, col2);
				}
			}

			return "-4";
		}

		/// <summary>
		/// Determines the EVVONEX Printer Interface Version number and Calling process name.
		/// </summary>
		/// <returns>Version Number</returns>
		public string GetPrinter_Version(StringValue param)
		{
			return "BETA" + FM + "LANVELIN Print Utility";
		}
        #endregion

        #region --- SetTableCell() ---
        public int SetTableCell_Indent(int row1, int col1, int row2, int col2, StringValue value)
		{
			// A bare number is taken as twips, and anything else is parsed as a unit string. The
			// value is added to the existing left offset, so 180 on the default -90 twips leaves
			// the table 90 twips to the right.
			Unit indent = value.IsDouble() ? new Unit(value.ToDouble(), UnitTypeEnum.Twip) : new Unit(value.ToString());
			double offset = document.ConvertUnit(addTable.Style.Padding.Left, document.DefaultUnit);
			addTable.Style.Padding.Left = new Unit(document.ConvertUnit(indent, document.DefaultUnit) + offset, document.DefaultUnit);

			return 1;
		}

		public string GetTableCell_Indent(int row1, int col1, int row2, int col2)
		{
			// Current left offset, in twips.
			return document.ConvertUnit(addTable.Style.Padding.Left, UnitTypeEnum.Twip).ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

		public int SetTableCell_Rows(int row1, int col1, int row2, int col2, StringValue value)
		{
			// Body row count, excluding header row 0.
			int oldRows = addTable.Rows.Count - 1;
			int newRows = value.ToInt();

			// Shrinking keeps the first newRows body rows by copying them to the end and deleting
			// rows from 1 onward. With 5 rows and newRows 2, rows 1 and 2 are copied to 4 and 5,
			// rows 1 to 3 are deleted, and the copies become rows 1 and 2.
			if (newRows < oldRows)
			{
				int cols = addTable.Cols.Count;
				int dest = oldRows - newRows;
				for (int i = 0; i < newRows; i++)
				{
					for (int j = 0; j < cols; j++)
					{
						// With RTF enabled, cells hold render objects rather than text, so those
						// objects are cloned instead.
						if (enableRTF)
						{
							addTable.Cells[dest + i + 1, j].RenderObject = addTable.Cells[i + 1, j].RenderObject.Clone();
						}
						else
						{
							addTable.Cells[dest + i + 1, j].Text = addTable.Cells[i + 1, j].Text;
						}
					}
				}
				addTable.Rows.Delete(1, dest);
			}
			else if (newRows > oldRows)
			{
				int cols = addTable.Cols.Count;
				for (int i = oldRows; i < newRows; i++)
				{
					addTable.Rows.Insert(i);
					addTable.Cells[i, 0].Text = " ";
				}

				for (int j = 0; j < cols; j++)
				{
					if (enableRTF)
					{
						addTable.Cells[oldRows, j].RenderObject = addTable.Cells[newRows, j].RenderObject.Clone();
					}
					else
					{
						addTable.Cells[oldRows, j].Text = addTable.Cells[newRows, j].Text;
					}
					addTable.Cells[newRows, j].Text = " ";
				}
			}


			return 1;
		}

		public string GetTableCell_Rows(int row1, int col1, int row2, int col2)
		{
			// Counts the header row too, unlike the count SetTableCell_Rows works with.
			return addTable.Rows.Count.ToString();
		}

		public int SetTableCell_Cols(int row1, int col1, int row2, int col2, StringValue value)
		{
			int oldCols = addTable.Cols.Count;
			int newCols = value.ToInt();
			// Extra columns are deleted from the right. A new column comes into existence when the
			// header cell at its index is written.
			if (newCols < oldCols)
			{
				addTable.Cols.Delete(newCols, oldCols - newCols);
			}
			else if (newCols > oldCols)
			{
				for (int i = oldCols; i < newCols; i++)
				{
					addTable.Cells[0, i].Text = " ";
				}
			}

			return 1;
		}

		public string GetTableCell_Cols(int row1, int col1, int row2, int col2)
		{
			return addTable.Cols.Count.ToString();
		}

		public int SetTableCell_InsertRow(int row1, int col1, int row2, int col2, StringValue value)
		{
			// The inserted row is filled with single spaces in every column.
			addTable.Rows.Insert(row1);
			int j = addTable.Cols.Count;
			for (int i = 0; i < j; i++)
			{
				addTable.Cells[row1, i].Text = " ";
			}

			return 1;
		}

		public string GetTableCell_InsertRow(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_InsertCol(int row1, int col1, int row2, int col2, StringValue value)
		{
			// Only the header cell of the new column is set.
			addTable.Cols.Insert(col1);
			addTable.Cells[0, col1].Text = " ";

			return 1;
		}

		public string GetTableCell_InsertCol(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_DeleteRow(int row1, int col1, int row2, int col2, StringValue value)
		{
			// Indexes come straight from the range: rows as given, columns already converted to
			// 0-based.
			addTable.Rows.Delete(row1);

			return 1;
		}

		public string GetTableCell_DeleteRow(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_DeleteCol(int row1, int col1, int row2, int col2, StringValue value)
		{
			addTable.Cols.Delete(col1);

			return 1;
		}

		public string GetTableCell_DeleteCol(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowHeight(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowHeight(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowBorder(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowBorder(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowData(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowData(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowSource(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowSource(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowKeepWithNext(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowKeepWithNext(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowIsSubHeader(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowIsSubHeader(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColWidth(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColWidth(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColBorder(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColBorder(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColData(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColData(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColSource(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColSource(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColSpan(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColSpan(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_Text(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_Text(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_Align(int row1, int col1, int row2, int col2, StringValue value)
		{
			// A true value aligns every cell in the range to the bottom, false to the top.
			AlignVertEnum alignment = value.ToBool() ? AlignVertEnum.Bottom : AlignVertEnum.Top;

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.TextAlignVert = alignment;
				}
			}

			return 1;
		}

		public string GetTableCell_Align(int row1, int col1, int row2, int col2)
		{
			// Reads only the first cell of the range.
			if (addTable.Cells[row1, col1].Style.TextAlignVert == AlignVertEnum.Bottom)
			{
				return "1";
			}
			else
			{
				return "0";
			}
		}

		public int SetTableCell_BackColor(int row1, int col1, int row2, int col2, StringValue value)
		{
			// Color.Transparent is the fallback passed to ToColor.
			Color color = value.ToColor(Color.Transparent);

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.BackColor = color;
				}
			}

			return 1;
		}

		public string GetTableCell_BackColor(int row1, int col1, int row2, int col2)
		{
			// RGB code of the first cell's background.
			return ColorToRGB(addTable.Cells[row1, col1].Style.BackColor).ToString();
		}

		public int SetTableCell_ForeColor(int row1, int col1, int row2, int col2, StringValue value)
		{
			// Black is the fallback color.
			Color color = value.ToColor(Color.Black);

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.TextColor = color;
				}
			}

			return 1;
		}

		public string GetTableCell_ForeColor(int row1, int col1, int row2, int col2)
		{
			return ColorToRGB(addTable.Cells[row1, col1].Style.TextColor).ToString();
		}

		public int SetTableCell_Font(int row1, int col1, int row2, int col2, StringValue value)
		{
			return -9;
		}

		public string GetTableCell_Font(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_FontName(int row1, int col1, int row2, int col2, StringValue value)
		{
			// Courier New when the value is empty.
			string name = value.ToString("Courier New");

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.FontName = name;
				}
			}

			return 1;
		}

		public string GetTableCell_FontName(int row1, int col1, int row2, int col2)
		{
			return addTable.Cells[row1, col1].CellStyle.FontName;
		}

		public int SetTableCell_FontSize(int row1, int col1, int row2, int col2, StringValue value)
		{
			// 10 points when the value is empty.
			float fontSize = value.ToFloat(10f);

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.FontSize = fontSize;
				}
			}

			return 1;
		}

		public string GetTableCell_FontSize(int row1, int col1, int row2, int col2)
		{
			return addTable.Cells[row1, col1].Style.FontSize.ToString();
		}

		public int SetTableCell_FontBold(int row1, int col1, int row2, int col2, StringValue value)
		{
			// The flag is applied to every cell in the range; the italic, underline and strikeout
			// setters below work the same way.
			bool isCellBold = value.ToBool();

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.FontBold = isCellBold;
				}
			}

			return 1;
		}

		public string GetTableCell_FontBold(int row1, int col1, int row2, int col2)
		{
			// Reports the first cell: "1" when bold, otherwise "0".
			if (addTable.Cells[row1, col1].Style.FontBold == false)
			{
				return "0";
			}
			else
			{
				return "1";
			}
		}

		public int SetTableCell_FontItalic(int row1, int col1, int row2, int col2, StringValue value)
		{
			bool isCellItalic = value.ToBool();

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.FontItalic = isCellItalic;
				}
			}

			return 1;
		}

		public string GetTableCell_FontItalic(int row1, int col1, int row2, int col2)
		{
			if (addTable.Cells[row1, col1].Style.FontItalic == false)
			{
				return "0";
			}
			else
			{
				return "1";
			}
		}

		public int SetTableCell_FontUnderline(int row1, int col1, int row2, int col2, StringValue value)
		{
			bool isCellUnderline = value.ToBool();

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.FontUnderline = isCellUnderline;
				}
			}

			return 1;
		}

		public string GetTableCell_FontUnderline(int row1, int col1, int row2, int col2)
		{
			if (addTable.Cells[row1, col1].Style.FontUnderline == false)
			{
				return "0";
			}
			else
			{
				return "1";
			}
		}

		public int SetTableCell_FontStrikeout(int row1, int col1, int row2, int col2, StringValue value)
		{
			bool isCellStrikeout = value.ToBool();

			for (int i = row1; i <= row2; i++)
			{
				for (int j = col1; j <= col2; j++)
				{
					addTable.Cells[i, j].Style.FontStrikeout = isCellStrikeout;
				}
			}

			return 1;
		}

		public string GetTableCell_FontStrikeout(int row1, int col1, int row2, int col2)
		{
			if (addTable.Cells[row1, col1].Style.FontStrikeout == false)
			{
				return "0";
			}
			else
			{
				return "1";
			}
		}

		public int SetTableCell_Picture(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_Picture(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_PictureAlign(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_PictureAlign(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColAlign(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColAlign(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColNoWrap(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColNoWrap(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColSkipRepeats(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColSkipRepeats(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowSpaceBefore(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowSpaceBefore(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowSpaceAfter(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowSpaceAfter(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowBorderAbove(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowBorderAbove(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowBorderBelow(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowBorderBelow(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowBorderColor(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowBorderColor(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowNewPage(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowNewPage(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowKeepTogether(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowKeepTogether(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_RowSpan(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_RowSpan(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_Vertical(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_Vertical(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColBorderLeft(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColBorderLeft(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColBorderRight(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColBorderRight(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}

		public int SetTableCell_ColBorderColor(int row1, int col1, int row2, int col2, StringValue value)
		{
			return 1;
		}

		public string GetTableCell_ColBorderColor(int row1, int col1, int row2, int col2)
		{
			return "-4";
		}
		#endregion

		#region --- Helper Methods ---

		/// <summary>
		/// Clones the object into the full-page watermark at the same page coordinates. The clone
		/// is drawn on every page, in addition to the copy rendered now.
		/// </summary>
		private void AddRepeatingRenderObject(Unit X, Unit Y, RenderObject renderObj)
		{
			RenderObject repeatingObject = renderObj.Clone();
			repeatingObject.X = X;
			repeatingObject.Y = Y;

			document.PageLayout.Watermark.Children.Add(repeatingObject);
		}

		/// <summary>
		/// Builds text for TEXT, TEXTXY, TEXTBOX and CALCTEXT. With RTF enabled, the font list and
		/// angle are ignored and the document style is used.
		/// </summary>
		private RenderObject CreateTextRenderObject(ref Unit X, ref Unit Y, string textString, StringArray fontArray, bool blockRendering)
		{
			RenderObject renderTextObject = null;

			// Angles are given in tenths of a degree, so 900 means 90 degrees. Without a font
			// list, the document's angle applies.
			float angle = fontArray != null ? fontArray[8].ToFloat() / 10.0f : document.Style.TextAngle;

			if (enableRTF)
			{
				renderTextObject = CreateRTFObject(document.Style, textString);
			}
			else
			{
				// Unrotated text becomes a plain RenderText styled from the font list, with
				// alignment set to left and top.
				if (angle == 0)
				{
					RenderText renderText = new RenderText(textString);
					FontArrayToStyle(renderText.Style, fontArray, false);
					renderTextObject = renderText;
				}
				else
				{
					// Rotated text is drawn into a graphics object, using the font and color of
					// the list, or the document's when no list was given.
					RenderGraphics renderGraphics = new RenderGraphics();
					System.Drawing.Graphics graphics = renderGraphics.Graphics;
					StringFormat format = StringFormat.GenericTypographic;
					Font useFont = fontArray != null ? FontArrayToFont(fontArray) : document.Style.Font;
					SolidBrush brush = new SolidBrush(fontArray != null ? fontArray[7].ToColor(Color.Black) : document.Style.TextColor);

					SizeF size = graphics.MeasureString(textString, useFont, int.MaxValue, format);
					// The longer side of the unrotated text is used as a radius that the rotated
					// text stays within.
					float textUnitLength = Math.Max(size.Width, size.Height);

					if (!blockRendering)
					{
						// Positioned text first fills a transparent square of twice that length,
						// centered on the origin, so the drawn extent also covers rotations to the
						// left of or above it.
						System.Drawing.RectangleF background = new System.Drawing.RectangleF(-textUnitLength, -textUnitLength, textUnitLength * 2.0f, textUnitLength * 2.0f);
						graphics.FillRectangle(Brushes.Transparent, background);
					}

					// Rotating by 360 minus the angle turns the text counter-clockwise on the
					// y-down page, so 90 degrees makes it read from bottom to top.
					graphics.RotateTransform(360.0f - angle, System.Drawing.Drawing2D.MatrixOrder.Append);
					graphics.DrawString(textString, useFont, brush, 0, 0, format);
					brush.Dispose();
					// Only a font created from the list is disposed; the document's font is not
					// owned here.
					if (fontArray != null) useFont.Dispose();

					if (!blockRendering)
					{
						// The square's half-size is subtracted from X and Y, so the text's origin
						// ends up at the requested point even though the drawing extends to
						// negative coordinates.
						textUnitLength = MapGraphicsToDocument(textUnitLength, graphics.PageUnit, document.DefaultUnit);
						X = new Unit(X.Value - textUnitLength, document.DefaultUnit);
						Y = new Unit(Y.Value - textUnitLength, document.DefaultUnit);
					}
					else
					{
						// In block mode, the flow is advanced by the text height minus the height
						// the graphics object occupies, adjusting where the next block starts.
						float textHeight = MapGraphicsToDocument(size.Height, graphics.PageUnit, document.DefaultUnit);
						document.Body.Children.Add(renderGraphics);
						SizeD output = renderGraphics.CalcSize("auto", "auto");
						document.Body.Children.Remove(renderGraphics);
						float renderingHeight = (float)output.Height;
						Unit extraHeight = new Unit(textHeight - renderingHeight, document.DefaultUnit);
						document.AdvanceBlockFlow(extraHeight);
					}

					renderTextObject = renderGraphics;
				}
			}

			return renderTextObject;
		}

		/// <summary>
		/// Converts a GDI+ measurement into the document unit. Display values are tripled and
		/// Document values are treated as Display; MapDocumentToGraphics reverses both exactly. Any
		/// other GraphicsUnit yields 0.
		/// </summary>
		private float MapGraphicsToDocument(float value, GraphicsUnit graphicsUnit, UnitTypeEnum documentUnit)
		{
			double docValue = 0;

			switch (graphicsUnit)
			{
				case GraphicsUnit.Display:
					docValue = document.ConvertUnit(new Unit(value * 3.0, UnitTypeEnum.Display), documentUnit);
					break;
				case GraphicsUnit.Document:
					docValue = document.ConvertUnit(new Unit(value, UnitTypeEnum.Display), documentUnit);
					break;
				case GraphicsUnit.Inch:
					docValue = document.ConvertUnit(new Unit(value, UnitTypeEnum.Inch), documentUnit);
					break;
				case GraphicsUnit.Millimeter:
					docValue = document.ConvertUnit(new Unit(value, UnitTypeEnum.Mm), documentUnit);
					break;
				case GraphicsUnit.Pixel:
					docValue = document.ConvertUnit(new Unit(value, UnitTypeEnum.Pixel), documentUnit);
					break;
				case GraphicsUnit.Point:
					docValue = document.ConvertUnit(new Unit(value, UnitTypeEnum.Point), documentUnit);
					break;
			}

			return (float)docValue;
		}

		private float MapDocumentToGraphics(double value, UnitTypeEnum documentUnit, GraphicsUnit graphicsUnit)
		{
			double docValue = 0;

			switch (graphicsUnit)
			{
				case GraphicsUnit.Display:
					docValue = document.ConvertUnit(new Unit(value, documentUnit), UnitTypeEnum.Display) / 3.0;
					break;
				case GraphicsUnit.Document:
					docValue = document.ConvertUnit(new Unit(value, documentUnit), UnitTypeEnum.Display);
					break;
				case GraphicsUnit.Inch:
					docValue = document.ConvertUnit(new Unit(value, documentUnit), UnitTypeEnum.Inch);
					break;
				case GraphicsUnit.Millimeter:
					docValue = document.ConvertUnit(new Unit(value, documentUnit), UnitTypeEnum.Mm);
					break;
				case GraphicsUnit.Pixel:
					docValue = document.ConvertUnit(new Unit(value, documentUnit), UnitTypeEnum.Pixel);
					break;
				case GraphicsUnit.Point:
					docValue = document.ConvertUnit(new Unit(value, documentUnit), UnitTypeEnum.Point);
					break;
			}

			return (float)docValue;
		}

		/// <summary>
		/// Font list items: 0 name (Courier New if empty), 1 size (10), 2 justification letter, 3
		/// bold, 4 italic, 5 underline, 6 strikeout, 7 color (black), 8 angle in tenths of a
		/// degree, 9 bottom-alignment flag.
		/// </summary>
		private void FontArrayToStyle(Style style, StringArray fontArray, bool setAlignment)
		{

			// A null list, an empty list, or a list holding a single empty item copies the
			// document style instead.
			if (fontArray != null
				&& (fontArray.Count > 1 || (fontArray.Count == 1 && fontArray[0].HasValue())))
			{

				style.FontName = fontArray[0].ToString("Courier New");
				style.FontSize = fontArray[1].ToFloat(10f);
				// Only callers that ask for alignment have items 2 and 9 honoured; positioned text
				// always starts left and top.
				if (setAlignment)
				{
					style.TextAlignHorz = GetStyleJustification(fontArray[2].ToChar('L'));
				}
				else
				{
					style.TextAlignHorz = AlignHorzEnum.Left;
				}
				style.FontBold = fontArray[3].ToBool();
				style.FontItalic = fontArray[4].ToBool();
				style.FontUnderline = fontArray[5].ToBool();
				// Strikeout is applied only for caller version 7.0 or later.
				if (versionOI >= versionOI_70) style.FontStrikeout = fontArray[6].ToBool();
				style.TextColor = fontArray[7].ToColor(Color.Black);
				style.TextAngle = fontArray[8].ToFloat() / 10.0f;
				if (setAlignment)
				{
					style.TextAlignVert = fontArray[9].ToBool() ? AlignVertEnum.Bottom : AlignVertEnum.Top;
				}
				else
				{
					style.TextAlignVert = AlignVertEnum.Top;
				}
			}
			else
			{
				style.AssignNonInheritedFrom(document.Style);
			}
		}

		/// <summary>
		/// Builds a System.Drawing font from items 0 to 6 of the same list; color, angle and
		/// alignment are left to the caller.
		/// </summary>
		private Font FontArrayToFont(StringArray fontArray)
		{
			FontStyle fontStyle = FontStyle.Regular;
			if (fontArray[3].ToBool()) fontStyle |= FontStyle.Bold;
			if (fontArray[4].ToBool()) fontStyle |= FontStyle.Italic;
			if (fontArray[5].ToBool()) fontStyle |= FontStyle.Underline;
			if (fontArray[6].ToBool() && versionOI >= versionOI_70) fontStyle |= FontStyle.Strikeout;

			return new Font(fontArray[0].ToString("Courier New"), fontArray[1].ToFloat(10f), fontStyle);
		}

		private StringFormat FontArrayToStringFormat(StringArray fontArray)
		{
			StringFormat format = StringFormat.GenericTypographic;
			switch (fontArray[2].ToChar('L'))
			{
                case 'C':
                    format.LineAlignment = StringAlignment.Center;
					break;
                case 'R':
                    format.LineAlignment = StringAlignment.Far;
					break;
				default:
					format.LineAlignment = StringAlignment.Near;
					break;
			}

			format.Alignment = fontArray[9].ToBool() ? StringAlignment.Far : StringAlignment.Near;

			return format;
		}

		private AlignHorzEnum GetStyleJustification(char justification)
		{
			switch (justification)
			{
                // Set where the text row starts out - or locked/aligned to the left margin
                case 'L':
					return AlignHorzEnum.Left;

                // Set where the text will be locked to the left/right margin alignment - doesnt take into account text width.
                case 'R':
					return AlignHorzEnum.Right;

                // Centers the text based on the columns/reports width from the left margin
                case 'C':
					return AlignHorzEnum.Center;

                // Stretches the text across the page width perfectly to each margin - maintaining left/right alignment.
                case 'J':
					return AlignHorzEnum.Justify;

				default:
					return AlignHorzEnum.Left;
			}
		}

        /// <summary>
        /// Draws a pie or arc when either angle is above 0 and at most 360, otherwise a full
        /// ellipse. Angles are negated, so start 30 and end 120 become a start of -30 and a sweep
        /// of -90.
        /// </summary>
        public void DrawEllipse(Unit x, Unit y, Unit width, Unit height, float startPie, float endPie, bool repeatObject)
		{
			if ((startPie > 0 && startPie <= 360) || (endPie > 0 && endPie <= 360))
			{
                RenderObject renderEllipse = null;

				// With the transparent solid fill the shape is an open arc; any other fill,
				// including hatching, gives a filled pie.
				SolidBrush solidBrush = fillStyle as SolidBrush;
				if (solidBrush != null && solidBrush.Color == Color.Transparent)
				{
					renderEllipse = new RenderArc(width, height, -startPie, -(endPie - startPie), lineStyle);
				}
				else
				{
					renderEllipse = new RenderPie(width, height, -startPie, -(endPie - startPie), lineStyle, fillStyle);
				}

				document.RenderDirect(x, y, renderEllipse);

				if (repeatObject)
				{
					AddRepeatingRenderObject(x, y, renderEllipse);
				}
			}
			else
			{
				RenderEllipse renderEllipse = new RenderEllipse(width, height, lineStyle, fillStyle);
				document.RenderDirect(x, y, renderEllipse);

				if (repeatObject)
				{
					AddRepeatingRenderObject(x, y, renderEllipse);
				}
			}
		}

		public RenderTable CreateRenderTable()
		{
			RenderTable renderTable = new RenderTable();
			// Width "Auto" lets the column widths decide the table's width.
			renderTable.Width = new Unit("Auto");

			return renderTable;
		}

		/// <summary>
		/// Each format is a run of prefix symbols followed by a width in twips: &lt; left, &gt;
		/// right, ^ center, = justify, _ top, + bottom, ~ no wrap, ! 90-degree text. So "^~1440"
		/// gives a centered, unwrapped column one inch wide.
		/// </summary>
		public void BuildTableColumns(RenderTable table, StringArray columnFormats)
		{
			int totalCols = columnFormats.Count;
			for (int i = 0; i < totalCols; i++)
			{
				bool validTwip = false;
				string columnParams = (string)columnFormats[i];
				// Stops at the first character that is not a prefix symbol; the remainder is the
				// width.
				while (columnParams.Length > 0 && !validTwip)
				{
					switch (columnParams[0])
					{
						case '<':
							table.Cols[i].Style.TextAlignHorz = AlignHorzEnum.Left;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '>':
							table.Cols[i].Style.TextAlignHorz = AlignHorzEnum.Right;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '^':
							table.Cols[i].Style.TextAlignHorz = AlignHorzEnum.Center;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '=':
							table.Cols[i].Style.TextAlignHorz = AlignHorzEnum.Justify;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '_':
							table.Cols[i].Style.TextAlignVert = AlignVertEnum.Top;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '+':
							table.Cols[i].Style.TextAlignVert = AlignVertEnum.Bottom;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '~':
							table.Cols[i].Style.WordWrap = false;
							columnParams = columnParams.Remove(0, 1);
							break;
						case '!':
							table.Cols[i].Style.TextAngle = 90f;
							columnParams = columnParams.Remove(0, 1);
							break;
						default:
							validTwip = true;
							break;
					}
				}

				table.Cols[i].Width = new Unit(columnParams + "tw");
			}
		}

		/// <summary>
		/// Fills cells from a [column, row] string table, starting at rowOffset, and returns the
		/// number of rows written.
		/// </summary>
		public int BuildTableBody(RenderTable table, StringTable tableBody, int rowOffset)
		{
			int totalRows = tableBody.RowCount;
			int totalCols = tableBody.ColumnCount;

			for (int tableRow = 0; tableRow < totalRows; tableRow++)
			{
				for (int tableCol = 0; tableCol < totalCols; tableCol++)
				{
					StringValue cellValue = tableBody[tableCol, tableRow];

					// RTF cells are built with their column's style, so wrapped RTF picks up the
					// column's font and alignment.
					if (enableRTF)
					{
						table.Cells[tableRow + rowOffset, tableCol].RenderObject = CreateRTFObject(table.Cols[tableCol].Style, (string)cellValue);
					}
					else
					{
						// Empty values become a single space.
						table.Cells[tableRow + rowOffset, tableCol].Text = cellValue.ToString(" ");
					}
				}
			}

			return totalRows;
		}

		/// <summary>
		/// Gridline codes: 1 bottom, 2 top, 3 top and bottom, 4 outer box, 5 vertical lines, 6 top,
		/// bottom and vertical, 7 all lines, 8 outer box with horizontal lines, 9 outer box with
		/// vertical lines. Any other code adds none.
		/// </summary>
		private void SetStyleGridLinesFromBorder(Style style, int border)
		{
            switch (border)
            {
                case 1:
                    style.GridLines.Bottom = LineDef.Default;
                    break;
                case 2:
                    style.GridLines.Top = LineDef.Default;
                    break;
                case 3:
                    style.GridLines.Top = LineDef.Default;
                    style.GridLines.Bottom = LineDef.Default;
                    break;
                case 4:
                    style.GridLines.Left = LineDef.Default;
                    style.GridLines.Right = LineDef.Default;
                    style.GridLines.Top = LineDef.Default;
                    style.GridLines.Bottom = LineDef.Default;
                    break;
                case 5:
                    style.GridLines.Vert = LineDef.Default;
                    break;
                case 6:
                    style.GridLines.Top = LineDef.Default;
                    style.GridLines.Bottom = LineDef.Default;
                    style.GridLines.Vert = LineDef.Default;
                    break;
                case 7:
                    style.GridLines.All = LineDef.Default;
                    break;
                case 8:
                    style.GridLines.Left = LineDef.Default;
                    style.GridLines.Right = LineDef.Default;
                    style.GridLines.Top = LineDef.Default;
                    style.GridLines.Bottom = LineDef.Default;
                    style.GridLines.Horz = LineDef.Default;
                    break;
                case 9:
                    style.GridLines.Left = LineDef.Default;
                    style.GridLines.Right = LineDef.Default;
                    style.GridLines.Top = LineDef.Default;
                    style.GridLines.Bottom = LineDef.Default;
                    style.GridLines.Vert = LineDef.Default;
                    break;
            }
		}

		private void SetDuplex(int duplex)
		{
            switch (duplex)
            {
                case 2:
                    printerSettings.Duplex = Printing.Duplex.Horizontal;
                    break;
                case 3:
                    printerSettings.Duplex = Printing.Duplex.Vertical;
                    break;
                default:
                    printerSettings.Duplex = Printing.Duplex.Simplex;
                    break;
            }
		}

		/// <summary>
		/// Lays out header or footer text as left, center and right columns. Both side columns take
		/// the width of the widest side text, and the center column gets all the remaining page
		/// width, so it stays centered on the page.
		/// </summary>
		private double AddHeaders(RenderArea headerArea, StringTable headerData)
		{
			Graphics graphics = document.CreationGraphics;
			Font font = headerArea.Style.Font;
			StringFormat format = StringFormat.GenericTypographic;
			format.FormatFlags = StringFormatFlags.NoWrap;

			double maxLeftWidth = 0;
			double maxRightWidth = 0;
			float size = 0;
			PointF offset = default(PointF);

			int rows = headerData.RowCount;
			for (int i = 0; i < rows; i++)
			{
				size = graphics.MeasureString((string)headerData[0, i], font, offset, format).Width;
				maxLeftWidth = Math.Max(maxLeftWidth, MapGraphicsToDocument(size, graphics.PageUnit, document.DefaultUnit));

				size = graphics.MeasureString((string)headerData[1, i], font, offset, format).Width;
				maxRightWidth = Math.Max(maxRightWidth, MapGraphicsToDocument(size, graphics.PageUnit, document.DefaultUnit));

				size = graphics.MeasureString((string)headerData[2, i], font, offset, format).Width;
				maxLeftWidth = Math.Max(maxLeftWidth, MapGraphicsToDocument(size, graphics.PageUnit, document.DefaultUnit));
			}

			// Example: a page-area width of 7.5, side texts at most 1.5 wide and center text 2
			// wide leave 2.5 extra, so the center column becomes 4.5.
			double extraSpace = document.CurrentPageArea.Bounds.Width - (maxLeftWidth + maxRightWidth + maxLeftWidth);
			maxRightWidth += extraSpace;

			RenderTable header = new RenderTable();
			header.Style.AssignNonInheritedFrom(headerArea.Style);

			header.Cols[0].Width = new Unit(maxLeftWidth, document.DefaultUnit);
			header.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
			header.Cols[0].Style.WordWrap = false;

			header.Cols[1].Width = new Unit(maxRightWidth, document.DefaultUnit);
			header.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Center;
			header.Cols[1].Style.WordWrap = false;

			header.Cols[2].Width = new Unit(maxLeftWidth, document.DefaultUnit);
			header.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Right;
			header.Cols[2].Style.WordWrap = false;

			BuildTableBody(header, headerData, 0);

			// Measured while attached to the body, then moved into the band. The height is
			// returned so the margins can be reduced by it.
			document.Body.Children.Add(header);
			double output = header.CalcSize("Auto", "Auto").Height;
			document.Body.Children.Remove(header);

			headerArea.Children.Add(header);

			return output;
		}

		/// <summary>
		/// Lays out header column rows using the widths and alignments from HEADER, and returns
		/// their measured height.
		/// </summary>
		private double AddHeaderColumns(RenderArea headerArea, StringTable columnData)
		{
			RenderTable columns = new RenderTable();
			columns.Style.AssignNonInheritedFrom(headerArea.Style);

			BuildTableBody(columns, columnData, 0);

			double tableWidth = 0;
			for (int i = 0; i < headerColumnLengths.Count; i++)
			{
				tableWidth += headerColumnLengths[i];

				columns.Cols[i].Width = new Unit(headerColumnLengths[i], document.DefaultUnit);

				if (i < headerColumnAlignments.Count)
				{
					columns.Cols[i].Style.TextAlignHorz = headerColumnAlignments[i];
				}
			}

			columns.Width = new Unit(tableWidth, document.DefaultUnit);

			document.Body.Children.Add(columns);
			double output = columns.CalcSize("Auto", "Auto").Height;
			document.Body.Children.Remove(columns);

			headerArea.Children.Add(columns);

			return output;
		}

		/// <summary>
		/// Replaces tokens: 'X' with FM so one string can hold several rows, 'F' with the title,
		/// 'D' and 'DL' with short and long date, 'T' with the time, 'P' and 'PP' with page number
		/// and page count tags. The quotes keep 'D' from matching inside 'DL' and 'P' inside 'PP'.
		/// </summary>
		private string ProcessHeaderString(string headerString)
		{
			return headerString
					.Replace("'X'", FM.ToString())
					.Replace("'F'", document.DocumentInfo.Title)
					.Replace("'D'", string.Format("{0:MM/dd/yyyy}", DateTime.Now))
					.Replace("'DL'", string.Format("{0:dd MMMM yyyy}", DateTime.Now))
					.Replace("'T'", string.Format("{0:hh:mm:sstt}", DateTime.Now))
					.Replace("'P'", "[PageNo]")
					.Replace("'PP'", "[PageCount]");
		}

		/// <summary>
		/// Points are made absolute by adding the margins. left and top start at 0, so for
		/// non-negative points the shape is placed at the page origin and the points carry the
		/// positions themselves.
		/// </summary>
		private void DrawPoly(StringTable points, bool repeatObject, bool closed)
		{
			int totalPoints = points.RowCount;

			if (totalPoints > 0)
			{
				RenderPolygon shape = new RenderPolygon();

				double left = 0;
				double top = 0;
				shape.Line.Points = new UnitPoint[totalPoints];
				for (int i = 0; i < totalPoints; i++)
				{
					Unit X = new Unit(points[0, i].ToDouble() + document.CurrentPageLayout.PageSettings.LeftMargin.Value, document.DefaultUnit);
					Unit Y = new Unit(points[1, i].ToDouble() + topMargin, document.DefaultUnit);
					shape.Line.Points[i] = new UnitPoint(X, Y);

					left = Math.Min(left, X.Value);
					top = Math.Min(top, Y.Value);
				}
				// The outline uses the current pen; only closed shapes take the fill.
				shape.Style.ShapeLine = lineStyle;

				if (closed)
				{
					shape.Line.Closed = true;
					shape.Style.ShapeFillBrush = fillStyle;
				}

				Unit outX = new Unit(left, document.DefaultUnit);
				Unit outY = new Unit(top, document.DefaultUnit);
				document.RenderDirect(outX, outY, shape);

				if (repeatObject)
				{
					AddRepeatingRenderObject(outX, outY, shape);
				}
			}
		}

		/// <summary>
		/// A numeric kind below 256 sets the PaperKind, so "5" selects Legal. Otherwise, when both
		/// sizes are given, they are read as inches.
		/// </summary>
		private void SetPageSize(StringValue pageWidth, StringValue pageHeight, StringValue pageKind)
		{
			if (pageKind.HasValue() && pageKind.IsInteger() && pageKind.ToInt() < 256)
			{
				document.PageLayout.PageSettings.PaperKind = (Printing.PaperKind)pageKind.ToInt();
			}
			else if (pageWidth.HasValue() && pageHeight.HasValue())
			{
				document.PageLayout.PageSettings.Width = new Unit(pageWidth.ToString() + "in");
				document.PageLayout.PageSettings.Height = new Unit(pageHeight.ToString() + "in");
			}
		}

		private void Swap<T>(ref T val1, ref T val2)
		{
			T temp = val1;
			val1 = val2;
			val2 = temp;
		}

		/// <summary>
		/// Packs red into the low byte, then green and blue, in the Windows COLORREF layout: pure
		/// red gives 255 and pure blue 16711680.
		/// </summary>
		private int ColorToRGB(Color color)
		{
			return (color.B * 0X00010000) + (color.G * 0X00000100) + color.R;
		}

		/// <summary>
		/// Rebuilds the page header from the cache. The header is kept when there is header text,
		/// or both column lengths and column text; otherwise it is removed.
		/// </summary>
		private void SetHeader()
		{
			bool allowHeaders = !string.IsNullOrEmpty(cacheHeader);
			bool allowColumns = !string.IsNullOrEmpty(cacheHeaderColumnLengths);
			bool allowFinalColumn = !string.IsNullOrEmpty(cacheHeaderColumn);
			bool allowColumnJust = !string.IsNullOrEmpty(cacheHeaderJustifications);

			if (allowHeaders || (allowColumns && allowFinalColumn))
			{
				StringTable header = new StringTable(ProcessHeaderString(cacheHeader), FM, VM, false);
				StringArray lengths = new StringArray(cacheHeaderColumnLengths, FM);
				StringTable column = new StringTable(cacheHeaderColumn, FM, VM, false);
				StringArray justifications = new StringArray(cacheHeaderJustifications, FM);

				// Lengths and justifications are parsed again on every rebuild, so TEXTCOL uses
				// the latest header layout.
				headerHeight = 0;
				headerColumnLengths.Clear();
				if(allowColumns)
				{
					for(int j=0; j<lengths.Count; j++)
					{
						headerColumnLengths.Add(lengths[j].ToFloat());
					}
				}

				headerColumnAlignments.Clear();
				if(allowColumnJust)
				{
					for(int j=0; j<justifications.Count; j++)
					{
						headerColumnAlignments.Add(GetStyleJustification(justifications[j].ToChar('L')));
					}
				}

				RenderArea headerArea = new RenderArea();
				headerArea.Style.AssignNonInheritedFrom(document.Style);
				if(headerFont != null)
				{
					headerArea.Style.Font = headerFont;
				}
				if(headerColor != Color.Transparent)
				{
					headerArea.Style.TextColor = headerColor;
				}

				// Text rows come first with the column rows beneath them, and their heights add
				// up.
				if(allowHeaders)
				{
					headerHeight += AddHeaders(headerArea, header);
				}
				if(allowFinalColumn)
				{
					headerHeight += AddHeaderColumns(headerArea, column);
				}

				document.PageLayout.PageHeader = headerArea;
				// The page's top margin shrinks by the band height so the header sits inside the
				// logical margin, and a reflow is flagged for TERM.
				document.PageLayout.PageSettings.TopMargin = new Unit(topMargin - headerHeight, document.DefaultUnit);
				reflowNeeded = true;
			}
			else
			{
				document.PageLayout.PageHeader = null;
			}
		}

		/// <summary>
		/// Rebuilds the page footer. Column rows go above the text rows, the reverse of the header.
		/// </summary>
		private void SetFooter()
		{
			bool allowHeaders = !string.IsNullOrEmpty(cacheFooter);
			bool allowColumns = !string.IsNullOrEmpty(cacheFooterColumn);

			if (allowHeaders || allowColumns)
			{
				StringTable header = new StringTable(ProcessHeaderString(cacheFooter), FM, VM, false);
				StringTable column = new StringTable(cacheFooterColumn, FM, VM, false);

				footerHeight = 0;

				RenderArea footerArea = new RenderArea();
				footerArea.Style.AssignNonInheritedFrom(document.Style);
				// The footer font and color fall back to the header's when unset.
				if(footerFont != null)
				{
					footerArea.Style.Font = footerFont;
				}
				else if(headerFont != null)
				{
					footerArea.Style.Font = headerFont;
				}
				if(footerColor != Color.Transparent)
				{
					footerArea.Style.TextColor = footerColor;
				}
				else if(headerColor != Color.Transparent)
				{
					footerArea.Style.TextColor = headerColor;
				}

				if (allowColumns)
				{
					footerHeight += AddHeaderColumns(footerArea, column);
				}
				if (allowHeaders)
				{
					footerHeight += AddHeaders(footerArea, header);
				}

				document.PageLayout.PageFooter = footerArea;
				// The bottom margin shrinks by the footer height, and a reflow is flagged for
				// TERM.
				document.PageLayout.PageSettings.BottomMargin = new Unit(bottomMargin - footerHeight, document.DefaultUnit);
				reflowNeeded = true;
			}
			else
			{
				document.PageLayout.PageFooter = null;
			}
		}

		/// <summary>
		/// Turns plain text into an RTF group in the style's font, size and emphasis. Callers from
		/// version 7.0 on may pass ready-made RTF starting with '{', which only gets the alignment
		/// prefix.
		/// </summary>
		private string WrapRTFTextWithStyle(Style style, string text)
		{
			System.Text.StringBuilder list = new System.Text.StringBuilder();

			// Reads text[0], so it relies on CreateRTFObject never passing an empty string.
			if (versionOI < versionOI_70 || text[0] != '{')
			{
				list.Append("{{\\fonttbl{\\f0 ");
				list.Append(style.FontName);
				list.Append(";}}\\pard\\f0\\fs");
				// RTF font sizes are in half-points, so 10 points becomes \fs20.
				list.Append((int)(style.FontSize * 2));

				if (style.FontBold) list.Append("\\b");
				if (style.FontItalic) list.Append("\\i");
				if (style.FontUnderline) list.Append("\\ul");
				if (style.FontStrikeout) list.Append("\\strike");

				if (style.TextAlignHorz == AlignHorzEnum.Center)
				{
					list.Append("\\qc");
				}
				else if (style.TextAlignHorz == AlignHorzEnum.Right)
				{
					list.Append("\\qr");
				}

				// The space separates the last control word from the text.
				list.Append(' ');
				list.Append(string.IsNullOrEmpty(text) ? " " : text);
				list.Append("\\par}");
			}
			else
			{
				list.Append("{");

				if (style.TextAlignHorz == AlignHorzEnum.Center)
				{
					list.Append("\\qc");
				}
				else if (style.TextAlignHorz == AlignHorzEnum.Right)
				{
					list.Append("\\qr");
				}

				list.Append(' ');
				list.Append(string.IsNullOrEmpty(text) ? " " : text);
				list.Append("\\par}");
			}

			return list.ToString();
		}

		private RenderObject CreateRTFObject(Style style, string textString)
		{
			RenderObject renderTextObject = null;

			// Empty text yields a blank plain-text object instead of RTF.
			if (string.IsNullOrEmpty(textString))
			{
				renderTextObject = new RenderText(" ");
			}
			else
			{
				textString = WrapRTFTextWithStyle(style, textString);
				renderTextObject = new RenderRichText(textString);
			}

			return renderTextObject;
		}

		#endregion
	}
}
