using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TelneBex;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Extraction section of the wizard: for the page the user picks, the recorded navigations are
	/// replayed up to it in a fresh extraction editor, and Apply keeps what was defined there.
	/// </summary>
	public class Extractor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmPages;
		private System.Windows.Forms.Button bApply;
		private TelneBexControl telneBexControl1;
		/// <summary>
		/// One item a navigation, in navigation order; Apply replaces the picked page's item.
		/// </summary>
		internal ArrayList extractions = new ArrayList();
		private ArrayList navigations = new ArrayList();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Extractor()
		{
			InitializeComponent();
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
			this.cmPages = new System.Windows.Forms.ComboBox();
			this.bApply = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(92, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Page to define:";
			// 
			// cmPages
			// 
			this.cmPages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmPages.Location = new System.Drawing.Point(100, 4);
			this.cmPages.Name = "cmPages";
			this.cmPages.Size = new System.Drawing.Size(460, 22);
			this.cmPages.TabIndex = 1;
			this.cmPages.SelectedIndexChanged += new System.EventHandler(this.cmPages_SelectedIndexChanged);
			// 
			// bApply
			// 
			this.bApply.Enabled = false;
			this.bApply.Location = new System.Drawing.Point(568, 4);
			this.bApply.Name = "bApply";
			this.bApply.Size = new System.Drawing.Size(75, 22);
			this.bApply.TabIndex = 2;
			this.bApply.Text = "Apply";
			this.bApply.Click += new System.EventHandler(this.bApply_Click);
			// 
			// Extractor
			// 
			this.Controls.Add(this.bApply);
			this.Controls.Add(this.cmPages);
			this.Controls.Add(this.label1);
			this.Name = "Extractor";
			this.Size = new System.Drawing.Size(648, 424);
			this.SizeChanged += new System.EventHandler(this.Extractor_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Lists the pages; the editor of an earlier pass is dropped.
		/// </summary>
		public void SetExtractions(ArrayList extractions, ArrayList navigations)
		{
			this.extractions = extractions;
			this.navigations = navigations;
			closeEditor();
			showPages();
		}

		private void showPages()
		{
			int index = cmPages.SelectedIndex;
			cmPages.SelectedIndexChanged -= new System.EventHandler(this.cmPages_SelectedIndexChanged);
			cmPages.Items.Clear();
			for (int i = 0; i < extractions.Count; i++)
			{
				ExtractingItem exi = (ExtractingItem)extractions[i];
				cmPages.Items.Add((i + 1) + ". " + exi.NavItem.Url + (exi.ExtractionExist ? "  (defined)" : string.Empty));
			}
			if (index < cmPages.Items.Count)
				cmPages.SelectedIndex = index;
			cmPages.SelectedIndexChanged += new System.EventHandler(this.cmPages_SelectedIndexChanged);
		}

		private void closeEditor()
		{
			if (telneBexControl1 != null)
			{
				Controls.Remove(telneBexControl1);
				telneBexControl1.Dispose();
				telneBexControl1 = null;
			}
			bApply.Enabled = false;
		}

		/// <summary>
		/// A fresh editor replays the navigations up to the picked page, with its existing definition
		/// when it has one.
		/// </summary>
		private void cmPages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			closeEditor();
			if (cmPages.SelectedIndex < 0)
				return;

			ExtractingItem exi = (ExtractingItem)extractions[cmPages.SelectedIndex];
			telneBexControl1 = new TelneBexControl();
			telneBexControl1.Location = new Point(0, 30);
			telneBexControl1.Size = new Size(Width, Height - 30);
			Controls.Add(telneBexControl1);
			if (exi.ExtractionExist)
				telneBexControl1.PrepareExist(exi);
			telneBexControl1.Extract(navigations, exi.NavItem);
			bApply.Enabled = true;
		}

		private void bApply_Click(object sender, System.EventArgs e)
		{
			extractions[cmPages.SelectedIndex] = telneBexControl1.Apply();
			showPages();
		}

		private void Extractor_SizeChanged(object sender, System.EventArgs e)
		{
			cmPages.Width = Width - 192;
			bApply.Left = Width - 84;
			if (telneBexControl1 != null)
				telneBexControl1.Size = new Size(Width, Height - 30);
		}
	}
}
