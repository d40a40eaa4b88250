/*
 * Window that shows a table of strings in a details ListView, with one Close button that acts as
 * both accept and cancel and returns OK. Callers fill it through SetData, and the columns are
 * spread evenly again whenever the list changes size.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using UserActionsEngine;

namespace TelneBex
{
	public class previewItems : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button bClose;
		private System.Windows.Forms.ListView lItems;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public previewItems()
        {
            //
            // Required for Windows Form Designer support
            //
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lItems = new System.Windows.Forms.ListView();
            this.bClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lItems
            // 
            this.lItems.FullRowSelect = true;
            this.lItems.GridLines = true;
            this.lItems.Location = new System.Drawing.Point(0, 0);
            this.lItems.Name = "lItems";
            this.lItems.Size = new System.Drawing.Size(816, 308);
            this.lItems.TabIndex = 0;
            this.lItems.View = System.Windows.Forms.View.Details;
            this.lItems.SizeChanged += new System.EventHandler(this.lItems_SizeChanged);
            // 
            // bClose
            // 
            this.bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bClose.Location = new System.Drawing.Point(384, 312);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(75, 20);
            this.bClose.TabIndex = 1;
            this.bClose.Text = "Close";
            // 
            // previewItems
            // 
            this.AcceptButton = this.bClose;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bClose;
            this.ClientSize = new System.Drawing.Size(814, 334);
            this.Controls.Add(this.bClose);
            this.Controls.Add(this.lItems);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "previewItems";
            this.Text = "previewItems";
            this.SizeChanged += new System.EventHandler(this.previewItems_SizeChanged);
            this.ResumeLayout(false);

        }
		#endregion
        #region public
        /// <summary>
        /// items[0] is the header row and each later entry is one data row, all as string arrays.
        /// An empty list only clears the rows and columns.
        /// </summary>
        public void SetData(ArrayList items)
        {
            this.lItems.Items.Clear();
            this.lItems.Columns.Clear();
            if (items.Count > 0)
            {
                string[] headers = (string[])items[0];
                // The column count comes from the header row; later rows are passed to
                // ListViewItem as given, whatever their length.
                ColumnHeader[] ch = new ColumnHeader[headers.Length];
                for (int i = 0; i < headers.Length; i++)
                {
                    ch[i] = new ColumnHeader();
                    ch[i].Text = headers[i];
                }
                this.lItems.Columns.AddRange(ch);
                // Starts at 1 because index 0 holds the headers.
                for (int i = 1; i < items.Count; i++)
                {
                    string[] itemText = (string[])items[i];
                    ListViewItem lvi = new ListViewItem(itemText);
                    this.lItems.Items.Add(lvi);
                }
                // Widths are set only once the columns exist, since arrangeColumnSize does nothing
                // without columns.
                this.arrangeColumnSize();
            }
        }
        #endregion

        #region private
        private void arrangeColumnSize()
        {
            if (this.lItems.Columns != null && this.lItems.Columns.Count > 0)
            {
                // Leaves 30 pixels of the list's width unused and splits the rest equally with
                // integer division: 816 wide with 3 columns gives 786 / 3 = 262 each.
                int width = lItems.Size.Width - 30;
                int fix = width / lItems.Columns.Count;
                for (int i = 0; i < lItems.Columns.Count; i++)
                    lItems.Columns[i].Width = fix;
            }
        } 
        #endregion

        /// <summary>
        /// Keeps the columns evenly spread when the list is resized.
        /// </summary>
        private void lItems_SizeChanged(object sender, System.EventArgs e)
        {
            this.arrangeColumnSize();
        }

        private void previewItems_SizeChanged(object sender, System.EventArgs e)
        {
        }

    }
}
