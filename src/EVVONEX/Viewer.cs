/*
 * A 900 by 700 window that a preview control fills; Document and NavPaneVisible read and set that
 * control directly.
 */
using System.Windows.Forms;
using C1.C1Preview;
using C1.Win.C1Preview;
using SysaRen.Properties;

namespace LANVELIN.Unicode.EVVONEX
{
	/// <summary>
	/// The preview window: the document's pages in a preview control.
	/// </summary>
	public class Viewer : Form
	{
		public Viewer()
		{
			Text = "Print Preview";
			Icon = Resources.Print;
			Width = 900;
			Height = 700;
			// The window opens at whatever Location its caller sets.
			StartPosition = FormStartPosition.Manual;
			PrintPreview = new C1PrintPreviewControl { Name = "PrintPreview", Dock = DockStyle.Fill };
			Controls.Add(PrintPreview);
		}

		public C1PrintPreviewControl PrintPreview { get; }

		public C1PrintDocument Document
		{
			get { return PrintPreview.Document; }
			set { PrintPreview.Document = value; }
		}

		public bool NavPaneVisible
		{
			get { return PrintPreview.NavigationPanelVisible; }
			set { PrintPreview.NavigationPanelVisible = value; }
		}
	}
}
