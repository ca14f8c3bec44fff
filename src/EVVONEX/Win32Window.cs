using System;
using System.Windows.Forms;

namespace LANVELIN.Unicode.EVVONEX
{
	/// <summary>
	/// A window handle from OpenInsight, as the owner of a dialog.
	/// </summary>
	public class Win32Window : IWin32Window
	{
		public Win32Window(IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; }
	}
}
