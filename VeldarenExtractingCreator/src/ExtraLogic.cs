using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TelneBex;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Extra logic section of the wizard: a page whose rows hold a link field can have the next
	/// navigation depend on it, so that page is opened from each row's link (FieldItem.BelowDepends).
	/// The items are edited in place.
	/// </summary>
	public class ExtraLogic : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lPages;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmField;
		private ArrayList extractions = new ArrayList();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExtraLogic()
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
			this.lPages = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.cmField = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(632, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "A page can open the navigation after it from a link column of its rows: pick that column" +
				" for the page. Each page after it must then have an extraction, and the last page cannot depend.";
			// 
			// lPages
			// 
			this.lPages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.columnHeader1,
																					 this.columnHeader2});
			this.lPages.FullRowSelect = true;
			this.lPages.GridLines = true;
			this.lPages.HideSelection = false;
			this.lPages.Location = new System.Drawing.Point(8, 44);
			this.lPages.MultiSelect = false;
			this.lPages.Name = "lPages";
			this.lPages.Size = new System.Drawing.Size(632, 336);
			this.lPages.TabIndex = 1;
			this.lPages.View = System.Windows.Forms.View.Details;
			this.lPages.SelectedIndexChanged += new System.EventHandler(this.lPages_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Page";
			this.columnHeader1.Width = 440;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Next page from column";
			this.columnHeader2.Width = 180;
			// 
			// label2
			// 
			this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label2.Location = new System.Drawing.Point(8, 392);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Next page from column:";
			// 
			// cmField
			// 
			this.cmField.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmField.Enabled = false;
			this.cmField.Location = new System.Drawing.Point(172, 388);
			this.cmField.Name = "cmField";
			this.cmField.Size = new System.Drawing.Size(200, 22);
			this.cmField.TabIndex = 3;
			this.cmField.SelectedIndexChanged += new System.EventHandler(this.cmField_SelectedIndexChanged);
			// 
			// ExtraLogic
			// 
			this.Controls.Add(this.cmField);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lPages);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "ExtraLogic";
			this.Size = new System.Drawing.Size(648, 424);
			this.SizeChanged += new System.EventHandler(this.ExtraLogic_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		public void SetExtractions(ArrayList extractions)
		{
			// The caller's list is kept, not copied. List rows and extractions share one order, so
			// a selected index picks its page directly.
			this.extractions = extractions;
			lPages.Items.Clear();
			for (int i = 0; i < extractions.Count; i++)
			{
				ExtractingItem exi = (ExtractingItem)extractions[i];
				// The second cell is the name of the field the next page is opened from, or a
				// placeholder.
				lPages.Items.Add(new ListViewItem(new string[] {(i + 1) + ". " + exi.NavItem.Url, dependsOn(exi)}));
			}
			cmField.Items.Clear();
			cmField.Enabled = false;
		}

		/// <summary>
		/// The fields of every row of the page, in row order.
		/// </summary>
		private static ArrayList fields(ExtractingItem exi)
		{
			ArrayList list = new ArrayList();
			if (exi.Rows != null)
				foreach (RowItem ri in exi.Rows)
					if (ri.Fields != null)
						list.AddRange(ri.Fields);
			return list;
		}

		private static string dependsOn(ExtractingItem exi)
		{
			// Only the first marked field is shown, in row order.
			foreach (FieldItem fi in fields(exi))
				if (fi.BelowDepends)
					return fi.Name;
			// A page with no extraction shows "(no extraction)" instead of "(none)".
			return exi.ExtractionExist ? "(none)" : "(no extraction)";
		}

		/// <summary>
		/// Offers "(none)" and the page's fields, the one it depends on chosen.
		/// </summary>
		private void lPages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The handler is detached while filling, because setting SelectedIndex here would
			// otherwise rewrite the BelowDepends flags.
			cmField.SelectedIndexChanged -= new System.EventHandler(this.cmField_SelectedIndexChanged);
			cmField.Items.Clear();
			cmField.Enabled = lPages.SelectedIndices.Count > 0;
			if (cmField.Enabled)
			{
				cmField.Items.Add("(none)");
				// "(none)" stays chosen unless a field is marked. With several marked fields, the
				// last one ends up chosen.
				cmField.SelectedIndex = 0;
				foreach (FieldItem fi in fields((ExtractingItem)extractions[lPages.SelectedIndices[0]]))
				{
					cmField.Items.Add(fi.Name);
					if (fi.BelowDepends)
						cmField.SelectedIndex = cmField.Items.Count - 1;
				}
			}
			cmField.SelectedIndexChanged += new System.EventHandler(this.cmField_SelectedIndexChanged);
		}

		/// <summary>
		/// Only the chosen field of the page is marked.
		/// </summary>
		private void cmField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int page = lPages.SelectedIndices[0];
			ExtractingItem exi = (ExtractingItem)extractions[page];
			ArrayList list = fields(exi);
			for (int i = 0; i < list.Count; i++)
				((FieldItem)list[i]).BelowDepends = (i == cmField.SelectedIndex - 1);
			// The page's row is refreshed so it shows the new dependency.
			lPages.Items[page].SubItems[1].Text = dependsOn(exi);
		}

		private void ExtraLogic_SizeChanged(object sender, System.EventArgs e)
		{
			// This is the same layout as Download: a height of 424 leaves a list of 336.
			label1.Width = Width - 16;
			lPages.Width = Width - 16;
			lPages.Height = Height - 88;
		}
	}
}
