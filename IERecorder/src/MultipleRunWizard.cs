/*
 * Two-page dialog: the steps page chooses what to play, Next builds the parameter columns from
 * those steps, and Finish reads the grid rows into parameter sets before the dialog closes with
 * OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace IERecorder
{
	/// <summary>
	/// The multiple-run wizard: the steps (mNavigations1), then the parameter sets (mParams1), one
	/// run each. On Finish the dialog ends with OK and the caller reads mNavigations1.navigations
	/// and mParams1.param.
	/// </summary>
	public class MultipleRunWizard : System.Windows.Forms.Form
	{
		internal IERecorder.mNavigations mNavigations1;
		internal IERecorder.mParams mParams1;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.Button bNext;
		private System.Windows.Forms.Button bFinish;
		private System.Windows.Forms.Button bCancel;

		public MultipleRunWizard(ArrayList navigations)
		{
			InitializeComponent();
			mNavigations1.SetNavigations(navigations);
			ShowPage(false);
		}

		/// <summary>
		/// Only one page is visible at a time, and Finish is enabled only on the parameters page,
		/// after it has got its columns.
		/// </summary>
		private void ShowPage(bool paramsPage)
		{
			mNavigations1.Visible = !paramsPage;
			mParams1.Visible = paramsPage;
			bBack.Enabled = paramsPage;
			bNext.Enabled = !paramsPage;
			bFinish.Enabled = paramsPage;
		}

		private void bNext_Click(object sender, System.EventArgs e)
		{
			// Runs on every Next, so steps loaded after going back get their columns; it starts a
			// new table, so rows typed earlier are dropped.
			mParams1.SetNavigations(mNavigations1.navigations);
			ShowPage(true);
		}

		private void bBack_Click(object sender, System.EventArgs e)
		{
			ShowPage(false);
		}

		private void bFinish_Click(object sender, System.EventArgs e)
		{
			// bFinish has DialogResult OK, so this read happens before ShowDialog returns to the
			// caller.
			mParams1.ReadParams();
		}

		private void InitializeComponent()
		{
			this.mNavigations1 = new IERecorder.mNavigations();
			this.mParams1 = new IERecorder.mParams();
			this.bBack = new System.Windows.Forms.Button();
			this.bNext = new System.Windows.Forms.Button();
			this.bFinish = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.mNavigations1.Location = new System.Drawing.Point(0, 0);
			this.mParams1.Location = new System.Drawing.Point(0, 0);
			this.bBack.Location = new System.Drawing.Point(128, 242);
			this.bBack.Size = new System.Drawing.Size(64, 23);
			this.bBack.Text = "< back";
			this.bBack.Click += new System.EventHandler(this.bBack_Click);
			this.bNext.Location = new System.Drawing.Point(196, 242);
			this.bNext.Size = new System.Drawing.Size(64, 23);
			this.bNext.Text = "next >";
			this.bNext.Click += new System.EventHandler(this.bNext_Click);
			this.bFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bFinish.Location = new System.Drawing.Point(264, 242);
			this.bFinish.Size = new System.Drawing.Size(64, 23);
			this.bFinish.Text = "finish";
			this.bFinish.Click += new System.EventHandler(this.bFinish_Click);
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(332, 242);
			this.bCancel.Size = new System.Drawing.Size(64, 23);
			this.bCancel.Text = "cancel";
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(400, 270);
			this.Controls.Add(this.mNavigations1);
			this.Controls.Add(this.mParams1);
			this.Controls.Add(this.bBack);
			this.Controls.Add(this.bNext);
			this.Controls.Add(this.bFinish);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "MultipleRunWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Multiple Run";
		}
	}
}
