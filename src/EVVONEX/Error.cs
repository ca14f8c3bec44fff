/*
 * A window that shows an exception: setting Exception puts its message in the label and its full
 * text in a read-only, scrollable box, beside an error picture and above a Close button that Enter
 * also presses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SysaRen.Properties;

namespace LANVELIN.Unicode.EVVONEX
{
	/// <summary>
	/// Shows an exception that a call from OpenInsight raised: its message and details.
	/// </summary>
	public class Error : Form
	{
		private readonly Label message = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
		private readonly TextBox details = new TextBox { Dock = DockStyle.Bottom, Height = 160, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
		private Exception exception;

		public Error()
		{
			Text = "LANVELIN Unicode EVVONEX";
			Size = new Size(520, 300);
			StartPosition = FormStartPosition.CenterScreen;
			PictureBox picture = new PictureBox { Image = Resources.Error, Dock = DockStyle.Left, Width = 48, SizeMode = PictureBoxSizeMode.CenterImage };
			Button close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			close.Click += (s, e) => Close();
			// Docking is laid out from the last control added back to the first. Close therefore
			// takes the bottom, details sits above it, the picture takes the left and message
			// fills the rest.
			Controls.Add(message);
			Controls.Add(picture);
			Controls.Add(details);
			Controls.Add(close);
			AcceptButton = close;
		}

		public Exception Exception
		{
			get { return exception; }
			set
			{
				exception = value;
				// Null clears both texts.
				message.Text = value?.Message ?? "";
				details.Text = value?.ToString() ?? "";
			}
		}
	}
}
