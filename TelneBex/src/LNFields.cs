/*
 * Lets a user define extraction columns on sample rows of an HTML page and preview the result.
 * AddRow shows each sample row's element subtree as a top-level node of the embedded tree, records
 * the row in exElems in order, and gives it an empty column list in fields. The buttons open
 * LNColumnEditor on a tree element or a listed column and store the returned FieldItem under its
 * row, and every change rebuilds the list from fields. Preview asks OldParser for rows similar to
 * exElems and looks up each column under each matched element. webAgent is handed to the editor as
 * is, so it stays null until SetWebBrowser is called.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using UserActionsEngine;

using mshtml;

using SHDocVw;

namespace TelneBex
{
	/// <summary>
	/// Summary description for LNFields.
	/// </summary>
	public class LNFields : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView lFields;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button bRemove;
		private System.Windows.Forms.Button bNew;
		private System.Windows.Forms.Button bEdit;
		private System.Windows.Forms.Button bPreview;
		private System.ComponentModel.Container components = null;

		internal LNHTMLtree lnhtmLtree1;
		/// <summary>
		/// Sample rows in the order AddRow received them; bPreview pairs element i of each matched
		/// row with exElems[i] to choose that element's columns.
		/// </summary>
		private ArrayList exElems = new ArrayList();

		/// <summary>
		/// percentage for row identification
		/// </summary>
		public int Percent = 70;
		private SHDocVw.WebBrowser webAgent;

		// mapping between row ElementItem with 
		// list of fields define for that row
		private System.Collections.Hashtable fields = 
			new System.Collections.Hashtable();

		public LNFields()
		{
			InitializeComponent();
		}

		/// <summary>
		/// set webbrowser to inspect HTML element
		/// </summary>
		public void SetWebBrowser(SHDocVw.WebBrowser webAgent)
		{
			this.webAgent = webAgent;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.lnhtmLtree1 = new LNHTMLtree();
			this.lFields = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.bRemove = new System.Windows.Forms.Button();
			this.bNew = new System.Windows.Forms.Button();
			this.bEdit = new System.Windows.Forms.Button();
			this.bPreview = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lnhtmLtree1
			// 
			this.lnhtmLtree1.Location = new System.Drawing.Point(92, 4);
			this.lnhtmLtree1.Name = "lnhtmLtree1";
			this.lnhtmLtree1.Size = new System.Drawing.Size(172, 280);
			this.lnhtmLtree1.TabIndex = 0;
			// 
			// lFields
			// 
			this.lFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1});
			this.lFields.FullRowSelect = true;
			this.lFields.GridLines = true;
			this.lFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lFields.HideSelection = false;
			this.lFields.Location = new System.Drawing.Point(4, 7);
			this.lFields.MultiSelect = false;
			this.lFields.Name = "lFields";
			this.lFields.Size = new System.Drawing.Size(84, 273);
			this.lFields.TabIndex = 1;
			this.lFields.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "columns";
			// 
			// bRemove
			// 
			this.bRemove.Location = new System.Drawing.Point(4, 284);
			this.bRemove.Name = "bRemove";
			this.bRemove.Size = new System.Drawing.Size(128, 20);
			this.bRemove.TabIndex = 2;
			this.bRemove.Text = "Remove column";
			this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
			// 
			// bNew
			// 
			this.bNew.Location = new System.Drawing.Point(136, 284);
			this.bNew.Name = "bNew";
			this.bNew.Size = new System.Drawing.Size(128, 20);
			this.bNew.TabIndex = 2;
			this.bNew.Text = "New column";
			this.bNew.Click += new System.EventHandler(this.bNew_Click);
			// 
			// bEdit
			// 
			this.bEdit.Location = new System.Drawing.Point(4, 308);
			this.bEdit.Name = "bEdit";
			this.bEdit.Size = new System.Drawing.Size(128, 20);
			this.bEdit.TabIndex = 2;
			this.bEdit.Text = "Edit column";
			this.bEdit.Click += new System.EventHandler(this.bEdit_Click);
			// 
			// bPreview
			// 
			this.bPreview.Location = new System.Drawing.Point(136, 308);
			this.bPreview.Name = "bPreview";
			this.bPreview.Size = new System.Drawing.Size(128, 20);
			this.bPreview.TabIndex = 2;
			this.bPreview.Text = "Preview";
			this.bPreview.Click += new System.EventHandler(this.bPreview_Click);
			// 
			// LNFields
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.bRemove,
																		  this.lFields,
																		  this.lnhtmLtree1,
																		  this.bNew,
																		  this.bEdit,
																		  this.bPreview});
			this.Name = "LNFields";
			this.Size = new System.Drawing.Size(268, 332);
			this.SizeChanged += new System.EventHandler(this.LNFields_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Pins the buttons to the bottom edge and stretches the list and the tree. At the default
		/// height of 332 this gives the designer layout: list height 273, tree height 280, top
		/// buttons at y 284 and bottom buttons at y 308.
		/// </summary>
		private void LNFields_SizeChanged(object sender, EventArgs e)
		{
			Size sz= lFields.Size;
			sz.Height= this.Size.Height-59;
			lFields.Size= sz;

			sz= lnhtmLtree1.Size;
			sz.Height= this.Size.Height-52;
			lnhtmLtree1.Size= sz;
 
			Point _newL= bRemove.Location;
			_newL.Y= this.Size.Height-48;
			bRemove.Location= _newL;

			_newL= bNew.Location;
			_newL.Y= this.Size.Height-48;
			bNew.Location= _newL;

			_newL= bEdit.Location;
			_newL.Y= this.Size.Height-24;
			bEdit.Location= _newL;

			_newL= bPreview.Location;
			_newL.Y= this.Size.Height-24;
			bPreview.Location= _newL;
		}

		// remove selected column
		private void bRemove_Click(object sender, System.EventArgs e)
		{
			if(lFields.SelectedItems != null && 
				lFields.SelectedItems.Count > 0)
			{
				try
				{
					// The FieldItem is removed from every row's list, not only its parent row's.
					// ArrayList.Remove drops only the first equal entry and ignores a missing one,
					// and errors are swallowed so one list cannot stop the rest.
					foreach(ArrayList arrFields in fields.Values)
					{
						try
						{
							arrFields.Remove(lFields.SelectedItems[0].Tag);
						}
						catch
						{
						}
					}
				}
				catch{}

				redrawFields();
			}
		}

		// add new column
		private void bNew_Click(object sender, System.EventArgs e)
		{
			// Only element nodes can become columns; nodes with any other tag are ignored.
			if(lnhtmLtree1.trHTML.SelectedNode != null && 
				lnhtmLtree1.trHTML.SelectedNode.Tag is ElementItem)
			{
				// display new column
				LNColumnEditor cEditor = new LNColumnEditor();
				cEditor.SetElementItem((ElementItem)lnhtmLtree1.trHTML.SelectedNode.Tag, webAgent);

				if(cEditor.ShowDialog() == DialogResult.OK)
				{
					// get Row element
					ElementItem rElem = GetRow(lnhtmLtree1.trHTML.SelectedNode);
					string rPath = rElem.Path;

					// The relative path is the field path with the row path's length cut off. With
					// a row path of 10 characters and a field path of 16, the last 6 characters
					// are kept. bPreview later appends this to each matched row's own path.
					cEditor.FldItem.RelativePath = cEditor.FldItem.ElItem.Path.Substring(rPath.Length);
					cEditor.FldItem.parentRow = rElem;

					// set fields...
					((ArrayList)fields[rElem]).Add(cEditor.FldItem);

					this.redrawFields();
				}
				cEditor.Dispose();
			}
		}

		/// <summary>
		/// programmatically add a FieldItem
		/// </summary>
		/// <param name="fldItem"></param>
		public void AddFieldItem(FieldItem fldItem, ElementItem row)
		{
			// A field for a row that AddRow has not registered is dropped without notice.
			if(fields.ContainsKey(row))
			{
				((ArrayList)fields[row]).Add(fldItem);
				// redraw fields
				this.redrawFields();
			}
		}

		private void redrawFields()
		{
			this.lFields.Items.Clear();

			// The list is rebuilt from scratch. A FieldItem with sub items shows one entry per
			// enabled sub item, all tagged with the same FieldItem, so removing or editing any of
			// them acts on the whole field.
			foreach(ElementItem elemItem in fields.Keys)
			{
				// add fields
				foreach(FieldItem fldItem in (ArrayList)fields[elemItem])
				{
					if(fldItem.SubItems != null && 
						fldItem.SubItems.Length > 0)
					{
						foreach(Separations subItem in fldItem.SubItems)
						{
							if(subItem.Enabled)
							{
								ListViewItem lvItem = new ListViewItem(subItem.Name);
								// set tag as FieldItem
								lvItem.Tag = fldItem;

								this.lFields.Items.Add(lvItem);
							}
						}
					}
					else
					{
						ListViewItem lvItem = new ListViewItem(fldItem.Name);
						// set tag as FieldItem
						lvItem.Tag = fldItem;

						this.lFields.Items.Add(lvItem);
					}
				}
			}
		}

		/// <summary>
		/// edit selected column
		/// </summary>
		private void bEdit_Click(object sender, System.EventArgs e)
		{
			if(this.lFields.SelectedItems != null && 
				this.lFields.SelectedItems.Count > 0)
			{
				FieldItem sField = (FieldItem)this.lFields.SelectedItems[0].Tag;

				LNColumnEditor cEditor = new LNColumnEditor();
				// element from a row
				cEditor.SetElementItem(sField, this.webAgent);

				// get initial value set
				if(cEditor.ShowDialog() == DialogResult.OK)
				{
					// The edited item replaces the original at the same index in its parent row's
					// list, which keeps the column order.
					ArrayList rowFields = (ArrayList)fields[sField.parentRow];
					int idx = rowFields.IndexOf(this.lFields.SelectedItems[0].Tag);
					
					rowFields[idx] = cEditor.FldItem;

					// redraw fields
					this.redrawFields();
				}
				cEditor.Dispose();
			}
		}

		/// <summary>
		/// display preview for selected rows
		/// </summary>
		private void bPreview_Click(object sender, System.EventArgs e)
		{
			// get definition
			ArrayList fields = new ArrayList();

			// The local list shadows the per-row table, which is reached as this.fields. Header
			// names come from logic.GetFields for each row's columns and become row 0 of the
			// preview.
			foreach(ArrayList fSet in this.fields.Values)
			{
				fields.AddRange(logic.GetFields(fSet));
			}

			ArrayList rows = new ArrayList();
			string[] _header= new string[fields.Count];
			for(int i= 0; i< fields.Count; i++)
				_header[i]= (string)fields[i];
			rows.Add(_header);

			// calculate matching rows
			ArrayList pRows = new OldParser(this.exElems, this.Percent).GetSimilarRows();

			foreach(ArrayList rowElems in pRows)
			{
				string[] _row= new string[fields.Count];
				Hashtable hTable = new Hashtable();
				// previewable rows
				for(int i= 0; i< rowElems.Count; i++)
				{
					ElementItem eItem = (ElementItem)rowElems[i];

					foreach(FieldItem fldItem in (ArrayList)this.fields[this.exElems[i]])
					{
						// Each column is looked up by its relative path under the matched
						// element's path; a miss leaves that column unfilled.
						ElementItem csItem = eItem.FindElement(eItem.Path+fldItem.RelativePath);

						if(csItem != null)
						{
							Hashtable values = logic.GetText(fldItem, csItem);
							foreach(string key in values.Keys)
							{
								// Values from all elements of a row share one table, so a later
								// duplicate key overwrites an earlier one.
								hTable[key]= values[key];
							}
						}		
					}
				}

				for(int i=0; i< fields.Count; i++)
				{
					if(hTable.ContainsKey(fields[i]))
						_row[i]= (string)hTable[fields[i]];
					else
						_row[i]= "<not found>";

				}

				rows.Add(_row);
			}

			previewItems pr= new previewItems();
			pr.SetData(rows);
			pr.ShowDialog();
		}
		/// <summary>
		/// The tree and the sample list are cleared but fields is kept, so an equal row added again
		/// gets back its columns.
		/// </summary>
		public void ClearRows()
		{
			this.lnhtmLtree1.Clear();

			this.exElems.Clear();
		}

		/// <summary>
		/// add a new row
		/// </summary>
		/// <param name="rowElem"></param>
		public void AddRow(ElementItem rowElem)
		{
			lnhtmLtree1.AddFields(rowElem);

			if(!fields.ContainsKey(rowElem))
				fields[rowElem] = new ArrayList();

			exElems.Add(rowElem);
		}

		/// <summary>
		/// return extracted column definition
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public FieldItem[] GetFieldItems(ElementItem row)
		{
			// Returns null rather than an empty array when the row is unknown or has no columns.
			if(fields.ContainsKey(row) && ((ArrayList)fields[row]).Count > 0)
			{
				ArrayList fList = (ArrayList)fields[row];
				FieldItem[] fItems = new FieldItem[fList.Count];

				for(int i= 0; i< fList.Count; i++)
					fItems[i]= (FieldItem)fList[i];

				return fItems;
			}
			else
				return null;
		}

		/// <summary>
		/// get parent element from startAt
		/// </summary>
		/// <param name="startAt"></param>
		/// <returns></returns>
		private ElementItem GetRow(TreeNode startAt)
		{
			// The top-level ancestor holds the row element because AddRow adds each sample row as
			// its own top-level tree node.
			if(startAt.Parent != null)
				return GetRow(startAt.Parent);
			else
				return (ElementItem)startAt.Tag;
		}
	}
}
