using System;
using System.Drawing;
using System.Windows.Forms;

namespace IERecorder
{
	/// <summary>
	/// The options dialog: a property grid over the application settings, grouped by their
	/// Category and described by their Description. It edits the object it is given in place; the
	/// caller saves on OK and reloads on Cancel.
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PropertyGrid pgSettings;
		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.Button bCancel;

		public Settings(AppSettings appSet)
		{
			InitializeComponent();
			pgSettings.SelectedObject = appSet;
		}

		private void InitializeComponent()
		{
			this.pgSettings = new System.Windows.Forms.PropertyGrid();
			this.bOk = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.pgSettings.Location = new System.Drawing.Point(4, 4);
			this.pgSettings.Size = new System.Drawing.Size(316, 300);
			this.pgSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOk.Location = new System.Drawing.Point(188, 308);
			this.bOk.Size = new System.Drawing.Size(64, 23);
			this.bOk.Text = "Ok";
			this.bOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(256, 308);
			this.bCancel.Size = new System.Drawing.Size(64, 23);
			this.bCancel.Text = "Cancel";
			this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.AcceptButton = this.bOk;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(324, 336);
			this.Controls.Add(this.pgSettings);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCancel);
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Options";
		}
	}
}
