using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TelneBex;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Download section of the wizard: a checked column's value is a link whose file is downloaded
	/// into the output directory, named with the column's extension (FieldItem.DownloadAsFile,
	/// FileExtension). The items are edited in place.
	/// </summary>
	public class Download : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lFields;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tExtension;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Download()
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
			this.lFields = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.tExtension = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(632, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Check the columns whose links are to be downloaded as files into the output directory" +
				" for downloaded files, and give each its file extension.";
			// 
			// lFields
			// 
			this.lFields.CheckBoxes = true;
			this.lFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2,
																					  this.columnHeader3});
			this.lFields.FullRowSelect = true;
			this.lFields.GridLines = true;
			this.lFields.HideSelection = false;
			this.lFields.Location = new System.Drawing.Point(8, 44);
			this.lFields.MultiSelect = false;
			this.lFields.Name = "lFields";
			this.lFields.Size = new System.Drawing.Size(632, 336);
			this.lFields.TabIndex = 1;
			this.lFields.View = System.Windows.Forms.View.Details;
			this.lFields.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lFields_ItemChecked);
			this.lFields.SelectedIndexChanged += new System.EventHandler(this.lFields_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Column";
			this.columnHeader1.Width = 160;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Extension";
			this.columnHeader2.Width = 80;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Page";
			this.columnHeader3.Width = 380;
			// 
			// label2
			// 
			this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label2.Location = new System.Drawing.Point(8, 392);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "File extension:";
			// 
			// tExtension
			// 
			this.tExtension.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.tExtension.Enabled = false;
			this.tExtension.Location = new System.Drawing.Point(112, 388);
			this.tExtension.Name = "tExtension";
			this.tExtension.Size = new System.Drawing.Size(80, 20);
			this.tExtension.TabIndex = 3;
			this.tExtension.Text = "";
			this.tExtension.TextChanged += new System.EventHandler(this.tExtension_TextChanged);
			// 
			// Download
			// 
			this.Controls.Add(this.tExtension);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lFields);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "Download";
			this.Size = new System.Drawing.Size(648, 424);
			this.SizeChanged += new System.EventHandler(this.Download_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Lists every column of every page, checked when it is downloaded; the item's Tag is its
		/// FieldItem.
		/// </summary>
		public void SetExtractions(ArrayList extractions)
		{
			// The handler is detached while the list is filled, so setting Checked on new items
			// never writes back to a field. It is reattached after the loop.
			lFields.ItemChecked -= new System.Windows.Forms.ItemCheckedEventHandler(this.lFields_ItemChecked);
			lFields.Items.Clear();
			for (int i = 0; i < extractions.Count; i++)
			{
				ExtractingItem exi = (ExtractingItem)extractions[i];
				if (exi.Rows == null)
					continue;
				foreach (RowItem ri in exi.Rows)
					if (ri.Fields != null)
						foreach (FieldItem fi in ri.Fields)
						{
							// The Page cell is the one-based page number and the page's URL. For
							// example, the third page reads "3. " followed by its URL.
							ListViewItem item = new ListViewItem(new string[] {fi.Name, fi.FileExtension, (i + 1) + ". " + exi.NavItem.Url});
							item.Tag = fi;
							item.Checked = fi.DownloadAsFile;
							lFields.Items.Add(item);
						}
			}
			lFields.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lFields_ItemChecked);
			// After a refill nothing is selected, so the TextChanged raised by clearing the box
			// writes to no field.
			tExtension.Enabled = false;
			tExtension.Text = "";
		}

		private void lFields_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			((FieldItem)e.Item.Tag).DownloadAsFile = e.Item.Checked;
		}

		private void lFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			tExtension.Enabled = lFields.SelectedItems.Count > 0;
			if (tExtension.Enabled)
				tExtension.Text = ((FieldItem)lFields.SelectedItems[0].Tag).FileExtension;
		}

		private void tExtension_TextChanged(object sender, System.EventArgs e)
		{
			if (lFields.SelectedItems.Count > 0)
			{
				((FieldItem)lFields.SelectedItems[0].Tag).FileExtension = tExtension.Text;
				// SubItems[1] is the Extension column, so the row shows the new extension as it is
				// typed.
				lFields.SelectedItems[0].SubItems[1].Text = tExtension.Text;
			}
		}

		private void Download_SizeChanged(object sender, System.EventArgs e)
		{
			// This keeps 8 px margins on each side. 88 px is reserved for the top label and the
			// extension row, so a height of 424 leaves a list of 336.
			label1.Width = Width - 16;
			lFields.Width = Width - 16;
			lFields.Height = Height - 88;
		}
	}
}
