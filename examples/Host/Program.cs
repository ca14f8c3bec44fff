using System;
using System.Threading;
using System.Windows.Forms;
using LANVELIN.Unicode.EVVONEX;

namespace Host
{
	/// <summary>
	/// Does OpenInsight's part: Init, a print job shown in the preview window, TERM,
	/// and a message loop while a window is open.
	/// </summary>
	internal static class Program
	{
		private const char RM = (char)255, FM = (char)254, VM = (char)253, SVM = (char)252, TM = (char)251, STM = (char)250;

		[STAThread]
		private static int Main()
		{
			EVVONEX api = EVVONEX.Instance;
			api.Init(new string(new[] { RM, FM, VM, SVM, TM, STM }), "10.2", "");

			// INIT: the document's title, the preview's caption, and a normal preview window (style 2).
			int init = api.SetPrinter("INIT", "Host example", FM + "Host example", "", "", "2", "", "", "", "");
			if (init == 0)
			{
				Console.WriteLine("Init left the API closed: SetPrinter answers 0 and GetPrinter \"\".");
				Console.WriteLine("The API opens only with a LANVELIN licence that grants \"LANVELIN Unicode EVVONEX\"; none ships with the project.");
				return 1;
			}

			api.SetPrinter("HEADER", "'D'" + VM + "Host example" + VM + "Page 'P'", "", "", "", "", "", "", "", "");
			api.SetPrinter("TEXT", "Printed by the host example.", "", "", "", "", "", "", "", "");
			api.SetPrinter("ADDTABLE", "<1440" + VM + ">1440", "Item" + VM + "Amount", "Apples" + VM + "3" + FM + "Pears" + VM + "5", "", "", "", "7", "", "");
			api.SetPrinter("LINE", "0" + FM + "3" + FM + "6" + FM + "3", "", "", "", "", "", "", "", "");
			api.SetPrinter("TERM", "", "", "", "", "", "", "", "", "");
			Console.WriteLine("Printed " + api.GetPrinter("PAGE", "") + " page(s); close the preview window to end.");

			while (Application.OpenForms.Count > 0)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return 0;
		}
	}
}
