/*
 * Dialog listing table names passed to SetTables; it closes with OK on Select or on
 * double-clicking an item, leaving the choice in the internal lstTables.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Veldaren.ExtractingCreator
{
	public class ListTables : Form
	{
		internal ListBox lstTables;
		private Button bSelect;
		private System.ComponentModel.Container components = null;

		public ListTables()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lstTables = new ListBox();
			this.bSelect = new Button();
			this.SuspendLayout();
			// 
			// lstTables
			// 
			this.lstTables.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lstTables.ItemHeight = 14;
			this.lstTables.Location = new Point(4, 4);
			this.lstTables.Name = "lstTables";
			this.lstTables.Size = new Size(224, 214);
			this.lstTables.TabIndex = 0;
			this.lstTables.DoubleClick += new EventHandler(this.lstTables_DoubleClick);
			// 
			// bSelect
			// 
			this.bSelect.DialogResult = DialogResult.OK;
			this.bSelect.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.bSelect.Location = new Point(76, 232);
			this.bSelect.Name = "bSelect";
			this.bSelect.Size = new Size(75, 20);
			this.bSelect.TabIndex = 1;
			this.bSelect.Text = "Select";
			this.AcceptButton = this.bSelect;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(230, 254);
			this.Controls.Add(this.bSelect);
			this.Controls.Add(this.lstTables);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "ListTables";
			this.Text = "List tables";
			this.ResumeLayout(false);

		}

		internal void SetTables(System.Collections.ArrayList tables)
		{
			// Items are appended without clearing, and each element must be a string or the cast
			// throws.
			foreach( string tableName in tables )
				lstTables.Items.Add(tableName);
		}

		private void lstTables_DoubleClick(object sender, EventArgs e)
		{
			// A double-click with nothing selected leaves the dialog open.
			if( lstTables.SelectedItem != null )
			{
				DialogResult = DialogResult.OK;
				this.Close();
			}
		}
	}
}
