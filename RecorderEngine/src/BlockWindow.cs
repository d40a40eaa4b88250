using System;
using System.Drawing;
using System.Windows.Forms;

namespace RecorderEngine
{
	/// <summary>
	/// Shown modally by the recorder's host while a recorded page loads, so the user cannot act on
	/// a page that is not complete yet; the host closes it when the page is loaded.
	/// </summary>
	public class BlockWindow : Form
	{
		public BlockWindow()
		{
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = "Please wait: the page is loading...";
			Controls.Add(label);
			Text = "Recording";
			ClientSize = new Size(260, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
