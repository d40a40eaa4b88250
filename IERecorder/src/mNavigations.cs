/*
 * Shows the steps the wizard will play and keeps them in navigations; the user can replace them
 * with steps loaded from a saved XML file.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using RecorderEngine;

namespace IERecorder
{
	/// <summary>
	/// First page of the multiple-run wizard: the steps to play on every run, the open ones or
	/// steps loaded from a saved file.
	/// </summary>
	public class mNavigations : System.Windows.Forms.UserControl
	{
		public ArrayList navigations = new ArrayList();
		private System.Windows.Forms.Label lInfo;
		private System.Windows.Forms.ListBox lSteps;
		private System.Windows.Forms.Button bLoad;

		public mNavigations()
		{
			InitializeComponent();
		}

		public void SetNavigations(ArrayList navs)
		{
			// Keeps the caller's list object, not a copy, then fills the list box again from it.
			navigations = navs;
			lSteps.Items.Clear();
			foreach(Navigate nav in navigations)
				lSteps.Items.Add(nav is FormNavigate ? "action: " + nav.Url : nav.Url);
		}

		private void bLoad_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.RestoreDirectory = true;
			ofd.Filter = "Recorder saves|*.xml";
			// When the dialog is cancelled, the current steps stay.
			if(ofd.ShowDialog() == DialogResult.OK)
				SetNavigations(SavingEngine.Load(ofd.FileName));
		}

		private void InitializeComponent()
		{
			this.lInfo = new System.Windows.Forms.Label();
			this.lSteps = new System.Windows.Forms.ListBox();
			this.bLoad = new System.Windows.Forms.Button();
			this.lInfo.Location = new System.Drawing.Point(4, 4);
			this.lInfo.Size = new System.Drawing.Size(300, 20);
			this.lInfo.Text = "Steps played on every run:";
			this.lSteps.Location = new System.Drawing.Point(4, 26);
			this.lSteps.Size = new System.Drawing.Size(392, 178);
			this.lSteps.HorizontalScrollbar = true;
			this.bLoad.Location = new System.Drawing.Point(332, 208);
			this.bLoad.Size = new System.Drawing.Size(64, 23);
			this.bLoad.Text = "load...";
			this.bLoad.Click += new System.EventHandler(this.bLoad_Click);
			this.Controls.Add(this.lInfo);
			this.Controls.Add(this.lSteps);
			this.Controls.Add(this.bLoad);
			this.Name = "mNavigations";
			this.Size = new System.Drawing.Size(400, 236);
		}
	}
}
