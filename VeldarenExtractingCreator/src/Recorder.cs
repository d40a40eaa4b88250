using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using RecorderEngine;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Recorder section of the wizard: the user browses in the page's browser while recording, and
	/// the recorded navigations are listed beside it.
	/// </summary>
	public class Recorder : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tAddress;
		private System.Windows.Forms.Button bGo;
		private System.Windows.Forms.Button bRec;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox lstNavigations;
		internal AxSHDocVw.AxWebBrowser axWebBrowser1;
		internal RecorderEngine.Recorder rec;
		/// <summary>
		/// The navigations the wizard goes on with. A recording that gives steps replaces them.
		/// </summary>
		internal ArrayList navigations = new ArrayList();
		/// <summary>
		/// The steps of the latest recording (the recorder's own list), or null when none was made.
		/// </summary>
		internal ArrayList newNavigations = null;
		/// <summary>
		/// Set when the navigations changed, so the wizard rebuilds its extraction list.
		/// </summary>
		internal bool NeedToExtra = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Recorder()
		{
			InitializeComponent();

			// Clicks on the pages are followed, so links and submitted forms are recorded as such.
			// The hosted browser is created with the control's window, so that window is made first.
			axWebBrowser1.CreateControl();
			rec = new RecorderEngine.Recorder((SHDocVw.WebBrowserClass)axWebBrowser1.GetOcx());
			rec.TraceUserAction = true;
			rec.BeforeAddNav += new OnBeforeAddingNavigate(rec_BeforeAddNav);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tAddress = new System.Windows.Forms.TextBox();
			this.bGo = new System.Windows.Forms.Button();
			this.bRec = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lstNavigations = new System.Windows.Forms.ListBox();
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Address:";
			// 
			// tAddress
			// 
			this.tAddress.Location = new System.Drawing.Point(60, 4);
			this.tAddress.Name = "tAddress";
			this.tAddress.Size = new System.Drawing.Size(420, 20);
			this.tAddress.TabIndex = 1;
			this.tAddress.Text = "";
			this.tAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tAddress_KeyDown);
			// 
			// bGo
			// 
			this.bGo.Location = new System.Drawing.Point(484, 4);
			this.bGo.Name = "bGo";
			this.bGo.Size = new System.Drawing.Size(40, 20);
			this.bGo.TabIndex = 2;
			this.bGo.Text = "Go";
			this.bGo.Click += new System.EventHandler(this.bGo_Click);
			// 
			// bRec
			// 
			this.bRec.Location = new System.Drawing.Point(528, 4);
			this.bRec.Name = "bRec";
			this.bRec.Size = new System.Drawing.Size(112, 20);
			this.bRec.TabIndex = 3;
			this.bRec.Text = "Record";
			this.bRec.Click += new System.EventHandler(this.bRec_Click);
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(4, 28);
			this.axWebBrowser1.Size = new System.Drawing.Size(420, 392);
			this.axWebBrowser1.TabIndex = 4;
			this.axWebBrowser1.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(428, 28);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(212, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Recorded navigations:";
			// 
			// lstNavigations
			// 
			this.lstNavigations.HorizontalScrollbar = true;
			this.lstNavigations.Location = new System.Drawing.Point(428, 48);
			this.lstNavigations.Name = "lstNavigations";
			this.lstNavigations.Size = new System.Drawing.Size(212, 372);
			this.lstNavigations.TabIndex = 6;
			// 
			// Recorder
			// 
			this.Controls.Add(this.lstNavigations);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.axWebBrowser1);
			this.Controls.Add(this.bRec);
			this.Controls.Add(this.bGo);
			this.Controls.Add(this.tAddress);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "Recorder";
			this.Size = new System.Drawing.Size(644, 424);
			this.SizeChanged += new System.EventHandler(this.Recorder_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Takes the wizard's list (shared, not copied) and shows it.
		/// </summary>
		public void SetNavigations(ArrayList navigations)
		{
			this.navigations = navigations;
			showNavigations();
		}

		private void bGo_Click(object sender, System.EventArgs e)
		{
			object o = null;
			axWebBrowser1.Navigate(tAddress.Text, ref o, ref o, ref o, ref o);
		}

		private void tAddress_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				bGo_Click(sender, e);
		}

		/// <summary>
		/// Starting clears the recorder's own list. Once it holds a step it is the navigations; on
		/// stop a copy of it stays, and an empty recording leaves the navigations as they were.
		/// </summary>
		private void bRec_Click(object sender, System.EventArgs e)
		{
			if (rec.InRec)
			{
				rec.StopRecording();
				bRec.Text = "Record";
				if (newNavigations.Count > 0)
				{
					navigations = new ArrayList(newNavigations);
					NeedToExtra = true;
				}
			}
			else
			{
				rec.StartRecording();
				newNavigations = rec.GetNavigations();
				bRec.Text = "Stop recording";
			}
			showNavigations();
		}

		/// <summary>
		/// Runs before the recorder adds a step: the list is taken once the step is in.
		/// </summary>
		private void rec_BeforeAddNav(object sender, OnBeforeItemEventArg e)
		{
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(takeRecorded));
		}

		private void takeRecorded()
		{
			if (rec.InRec && newNavigations.Count > 0)
				navigations = newNavigations;
			showNavigations();
		}

		private void showNavigations()
		{
			lstNavigations.Items.Clear();
			for (int i = 0; i < navigations.Count; i++)
			{
				Navigate n = (Navigate)navigations[i];
				lstNavigations.Items.Add((i + 1) + ". " + (n is FormNavigate ? "form " : string.Empty) + n.Url);
			}
		}

		/// <summary>
		/// The address box follows the top page.
		/// </summary>
		private void axWebBrowser1_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			if (e.pDisp == axWebBrowser1.GetOcx())
			{
				if (InvokeRequired)
					BeginInvoke(new MethodInvoker(delegate { tAddress.Text = Convert.ToString(e.uRL); }));
				else
					tAddress.Text = Convert.ToString(e.uRL);
			}
		}

		/// <summary>
		/// The list keeps a width of 212 at the right; the browser and the address box take the rest.
		/// </summary>
		private void Recorder_SizeChanged(object sender, System.EventArgs e)
		{
			axWebBrowser1.Width = Width - 228;
			axWebBrowser1.Height = Height - 32;
			tAddress.Width = Width - 228;
			bGo.Left = Width - 164;
			bRec.Left = Width - 120;
			label2.Left = Width - 216;
			lstNavigations.Left = Width - 216;
			lstNavigations.Height = Height - 52;
		}
	}
}
