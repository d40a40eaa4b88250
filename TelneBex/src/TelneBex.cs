/*
 * Windows Forms pieces that teach an HTML extraction parser, plus the static logic they call.
 * LNNextPage lets the user pick a "next page" element from an HTML tree. LNRecords marks a row and
 * the rows whose score lies near it, then previews them. LNSeparators edits the named sub-fields
 * that a field's separators cut its text into. The logic class walks ElementItem trees to compare
 * scores, find link-like elements, read a field's text, split it by separators and pass it through
 * a user JavaScript body; the forms call FindUrl and PerformSeparators and read and write
 * FieldItem objects.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using UserActionsEngine;
using mshtml;

namespace TelneBex
{
	/// <summary>
	/// Summary description for LNNextPage.
	/// </summary>
	public class LNNextPage : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// HTML tree shown to the user; the constructor hooks its click event to ontreeclick.
		/// </summary>
		internal TelneBex.LNHTMLtree lnhtmLtree1;
		
		/// <summary>
		/// The chosen element. It is set by a confirmed tree click or by SelectNextPage, and set
		/// back to null by Clear.
		/// </summary>
		public UserActionsEngine.ElementItem NextPageElement=null;
        private System.Windows.Forms.Label lDescription;
        private System.Windows.Forms.CheckBox cDefined;
        private System.Windows.Forms.Button bClear;
        /// <summary>
        /// True except while SelectNextPage calls SelectItem. If the tree raises its click event
        /// during that call, ontreeclick then stores the element without asking.
        /// </summary>
        private bool nextpageAlarm=true;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LNNextPage()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			lnhtmLtree1.OnClickEvent += new OnClickEvent(ontreeclick);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.lnhtmLtree1 = new TelneBex.LNHTMLtree();
            this.lDescription = new System.Windows.Forms.Label();
            this.cDefined = new System.Windows.Forms.CheckBox();
            this.bClear = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lnhtmLtree1
            // 
            this.lnhtmLtree1.Location = new System.Drawing.Point(4, 36);
            this.lnhtmLtree1.Name = "lnhtmLtree1";
            this.lnhtmLtree1.Size = new System.Drawing.Size(260, 272);
            this.lnhtmLtree1.TabIndex = 0;
            // 
            // lDescription
            // 
            this.lDescription.Location = new System.Drawing.Point(12, 8);
            this.lDescription.Name = "lDescription";
            this.lDescription.Size = new System.Drawing.Size(244, 28);
            this.lDescription.TabIndex = 1;
            this.lDescription.Text = "Please click on \'Next page\' element if any,  to teach parser how to download next" +
                " page .";
            // 
            // cDefined
            // 
            this.cDefined.Enabled = false;
            this.cDefined.Location = new System.Drawing.Point(8, 308);
            this.cDefined.Name = "cDefined";
            this.cDefined.Size = new System.Drawing.Size(124, 20);
            this.cDefined.TabIndex = 2;
            this.cDefined.Text = "\'Next page\' defined";
            // 
            // bClear
            // 
            this.bClear.Location = new System.Drawing.Point(188, 308);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(75, 20);
            this.bClear.TabIndex = 3;
            this.bClear.Text = "Clear";
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // 
            // LNNextPage
            // 
            this.Controls.Add(this.bClear);
            this.Controls.Add(this.cDefined);
            this.Controls.Add(this.lDescription);
            this.Controls.Add(this.lnhtmLtree1);
            this.Name = "LNNextPage";
            this.Size = new System.Drawing.Size(268, 332);
            this.SizeChanged += new System.EventHandler(this.LNNextPage_SizeChanged);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Uses the element FindUrl returns (the clicked element itself, or its first link-like
		/// descendant in depth-first order), not necessarily the clicked one. If there is none, it
		/// warns and leaves NextPageElement unchanged.
		/// </summary>
		private void ontreeclick(object sender, UserActionsEngine.ElementItem elemItem)
		{
			UserActionsEngine.ElementItem el;
			el=logic.FindUrl(elemItem);
			if(el!=null)
			{
				string elName=string.Empty;
				// The label is the tag plus the trimmed text. Text longer than 50 characters is
				// cut to its first 49, so 80 characters give 49 and exactly 50 are kept whole.
				if(el.Node.innerText!=null)
					elName=el.Tag+" ("+(el.Node.innerText.Length>50?el.Node.innerText.Substring(0,49).Trim():el.Node.innerText.Trim())+")";
				else
					elName=el.Tag;
				if(nextpageAlarm)
				{
					if(MessageBox.Show("Do You want to save '"+elName+"' HTML element as 'Next page' element?","next page",MessageBoxButtons.YesNo)==DialogResult.Yes)
					{
						NextPageElement=el;
						cDefined.Checked=true;
					}
				}
				else
				{
					NextPageElement=el;
					cDefined.Checked=true;
				}
			}
			else
				MessageBox.Show("Can't find URL (web address) in the selected element","alert",
					MessageBoxButtons.OK,MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Stores elItem as given, without the FindUrl search. Setting NextPageElement after the
		/// flag is restored overrides anything the click handler stored during SelectItem.
		/// </summary>
		public void SelectNextPage(UserActionsEngine.ElementItem elItem)
		{
			nextpageAlarm=false;
			lnhtmLtree1.SelectItem(elItem);			
			nextpageAlarm=true;
			NextPageElement=elItem;
			cDefined.Checked=true;
		}

        private void bClear_Click(object sender, System.EventArgs e)
        {
			NextPageElement=null;
			cDefined.Checked=false;
        }

        /// <summary>
        /// Keeps the bottom layout with a fixed width. At the designer height of 332, the tree is
        /// 332-60=272 high and the checkbox and button sit at Y 308, as in InitializeComponent.
        /// </summary>
        private void LNNextPage_SizeChanged(object sender, System.EventArgs e)
        {
			System.Drawing.Size sz=lnhtmLtree1.Size;
			sz.Height=Size.Height-60;
			lnhtmLtree1.Size=sz;
			System.Drawing.Point pt=cDefined.Location;
			pt.Y=Size.Height-24;
			cDefined.Location=pt;
			pt=bClear.Location;
			pt.Y=Size.Height-24;
			bClear.Location=pt;
        }
	}
}
namespace TelneBex
{
	using System.Collections;
	using mshtml;
	using UserActionsEngine;


	/// <summary>
	/// Summary description for LNRecords.
	/// </summary>
	public class LNRecords : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Similarity tolerance passed to the tree's SelectSimilarRows and to OldParser. In
		/// logic.compareScore, 70 accepts scores within 30% of the base score. The % button edits
		/// it.
		/// </summary>
		public int percent=70;
        /// <summary>
        /// When true, SelectAndCheckElement also selects the similar rows after marking the row.
        /// </summary>
        public bool FindSimilar=false;
		private System.Windows.Forms.Button bSelectTag;
		private System.Windows.Forms.Button bSelectAll;
		private System.Windows.Forms.Button bPreview;
		private System.Windows.Forms.Button bDeselectAll;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        internal LNHTMLtree lnhtmLtree1;
		private System.Windows.Forms.Button bPercent;

		public LNRecords()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.bSelectTag = new System.Windows.Forms.Button();
			this.bSelectAll = new System.Windows.Forms.Button();
			this.bPreview = new System.Windows.Forms.Button();
			this.bDeselectAll = new System.Windows.Forms.Button();
			this.lnhtmLtree1 = new TelneBex.LNHTMLtree();
			this.bPercent = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// bSelectTag
			// 
			this.bSelectTag.Location = new System.Drawing.Point(4, 284);
			this.bSelectTag.Name = "bSelectTag";
			this.bSelectTag.Size = new System.Drawing.Size(128, 20);
			this.bSelectTag.TabIndex = 2;
			this.bSelectTag.Text = "Select current Row";
			this.bSelectTag.Click += new System.EventHandler(this.bSelectTag_Click);
			// 
			// bSelectAll
			// 
			this.bSelectAll.Enabled = false;
			this.bSelectAll.Location = new System.Drawing.Point(136, 284);
			this.bSelectAll.Name = "bSelectAll";
			this.bSelectAll.Size = new System.Drawing.Size(128, 20);
			this.bSelectAll.TabIndex = 2;
			this.bSelectAll.Text = "Select all similar Rows";
			this.bSelectAll.Click += new System.EventHandler(this.bSelectAll_Click);
			// 
			// bPreview
			// 
			this.bPreview.Enabled = false;
			this.bPreview.Location = new System.Drawing.Point(156, 308);
			this.bPreview.Name = "bPreview";
			this.bPreview.Size = new System.Drawing.Size(108, 20);
			this.bPreview.TabIndex = 2;
			this.bPreview.Text = "Preview";
			this.bPreview.Click += new System.EventHandler(this.bPreview_Click);
			// 
			// bDeselectAll
			// 
			this.bDeselectAll.Enabled = false;
			this.bDeselectAll.Location = new System.Drawing.Point(4, 308);
			this.bDeselectAll.Name = "bDeselectAll";
			this.bDeselectAll.Size = new System.Drawing.Size(112, 20);
			this.bDeselectAll.TabIndex = 2;
			this.bDeselectAll.Text = "Deselect all Rows";
			this.bDeselectAll.Click += new System.EventHandler(this.bDeselectAll_Click);
			// 
			// lnhtmLtree1
			// 
			this.lnhtmLtree1.Location = new System.Drawing.Point(4, 4);
			this.lnhtmLtree1.Name = "lnhtmLtree1";
			this.lnhtmLtree1.Size = new System.Drawing.Size(260, 280);
			this.lnhtmLtree1.TabIndex = 3;
			// 
			// bPercent
			// 
			this.bPercent.Location = new System.Drawing.Point(120, 308);
			this.bPercent.Name = "bPercent";
			this.bPercent.Size = new System.Drawing.Size(32, 20);
			this.bPercent.TabIndex = 2;
			this.bPercent.Text = "%";
			this.bPercent.Click += new System.EventHandler(this.bPercent_Click);
			// 
			// LNRecords
			// 
			this.Controls.Add(this.lnhtmLtree1);
			this.Controls.Add(this.bSelectTag);
			this.Controls.Add(this.bSelectAll);
			this.Controls.Add(this.bPreview);
			this.Controls.Add(this.bDeselectAll);
			this.Controls.Add(this.bPercent);
			this.Name = "LNRecords";
			this.Size = new System.Drawing.Size(268, 332);
			this.SizeChanged += new System.EventHandler(this.LNRecords_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Acts only when the selected tree node carries an ElementItem. Folders or empty
		/// selections leave the buttons as they are.
		/// </summary>
		private void bSelectTag_Click(object sender, System.EventArgs e)
		{
			if(lnhtmLtree1.trHTML.SelectedNode!=null&&lnhtmLtree1.trHTML.SelectedNode.Tag is ElementItem)
			{
				lnhtmLtree1.SelectRow();				
				bSelectAll.Enabled=true;	
				bDeselectAll.Enabled=true;	
			}
		}
		/// <summary>
		/// Selects the element in the tree and marks its row. Unlike CheckElement, it leaves
		/// "Select all similar" disabled.
		/// </summary>
		private void SelectAndCheckElement(UserActionsEngine.ElementItem elItem)
		{
            lnhtmLtree1.SelectItem(elItem);			
			lnhtmLtree1.SelectRow();						
			bSelectTag.Enabled=true;
			bSelectAll.Enabled=false;
			bDeselectAll.Enabled=true;
            if (FindSimilar)
            {
                lnhtmLtree1.SelectSimilarRows(percent);
                bSelectAll.Enabled = false;
                FindSimilar = true;
            }
		}
        /// <summary>
        /// Programmatic counterpart of the "Select current Row" button. It leaves all three
        /// selection buttons enabled so the user can go on to similar rows.
        /// </summary>
        public void CheckElement(UserActionsEngine.ElementItem elItem)
        {
            lnhtmLtree1.SelectItem(elItem);
            lnhtmLtree1.SelectRow();
            bSelectTag.Enabled = true;
            bSelectAll.Enabled = true;
            bDeselectAll.Enabled = true;
        }
        /// <summary>
        /// Same button state as after bSelectAll_Click, except Deselect is also enabled. Preview
        /// becomes available only once similar rows are selected.
        /// </summary>
        public void CheckAllSimilars()
        {
            lnhtmLtree1.SelectSimilarRows(percent);
            bSelectAll.Enabled = false;
            bSelectTag.Enabled = false;
            bDeselectAll.Enabled = true;
            bPreview.Enabled = true;
        }
		/// <summary>
		/// Returns the buttons to the state before any row was chosen.
		/// </summary>
		private void bDeselectAll_Click(object sender, System.EventArgs e)
		{
			lnhtmLtree1.DeselectAll();
			bSelectAll.Enabled=false;	
			bSelectTag.Enabled=true;	
			bDeselectAll.Enabled=false;	
			bPreview.Enabled=false;
		}

		private void bSelectAll_Click(object sender, System.EventArgs e)
		{
			lnhtmLtree1.SelectSimilarRows(percent);			
			bSelectTag.Enabled=false;
			bSelectAll.Enabled=false;
			bPreview.Enabled=true;
		}

        /// <summary>
        /// percent changes only when the dialog closes with OK. Cancel keeps the old value.
        /// </summary>
        private void bPercent_Click(object sender, System.EventArgs e)
        {
            definePercent dPer = new definePercent();
            dPer.nPercents.Value = percent;
            if (dPer.ShowDialog()==System.Windows.Forms.DialogResult.OK)
            {
                percent = (int)dPer.nPercents.Value;
            }
        }

        /// <summary>
        /// Builds a table for previewItems. The first line is a header sized by the first row:
        /// "Rows" for one column, otherwise "SubRows" in each column. Each cell is an image's src
        /// or an element's innerText.
        /// </summary>
        private void bPreview_Click(object sender, System.EventArgs e)
        {
            ArrayList elemArr=lnhtmLtree1.GetExtractionElements();
            ArrayList rows=new OldParser(elemArr,percent).GetSimilarRows();
            ArrayList lines=new ArrayList();
            if(rows.Count>0)
            {
                // With no rows, no header is added and the dialog gets an empty list.
                string []titleRow=new string[((ArrayList)rows[0]).Count];
                for(int i=0;i<titleRow.Length;i++)
                    if(titleRow.Length==1)titleRow[i]="Rows";else titleRow[i]="SubRows";
                lines.Add(titleRow);
            }

            foreach(ArrayList row in rows)
            {
                string []line=new string[row.Count];
                for(int j=0;j<line.Length;j++)                
                    if(((UserActionsEngine.ElementItem)row[j]).Node is IHTMLImgElement)
                        line[j]=((IHTMLImgElement)((UserActionsEngine.ElementItem)row[j]).Node).src;
                    else
                        line[j]=((UserActionsEngine.ElementItem)row[j]).Node.innerText;
                lines.Add(line);
            }
            previewItems pItems=new previewItems();
            pItems.SetData(lines);
            pItems.ShowDialog();
        }

        /// <summary>
        /// At the designer size 268x332, this gives a 260x280 tree, top buttons at Y 284 and bottom
        /// buttons at Y 308, matching InitializeComponent.
        /// </summary>
        private void LNRecords_SizeChanged(object sender, System.EventArgs e)
        {
            System.Drawing.Size sz=lnhtmLtree1.Size;
            sz.Width=Size.Width-8;
            sz.Height=Size.Height-52;
            lnhtmLtree1.Size=sz;

            System.Drawing.Point pt=bSelectTag.Location;
            pt.Y=Size.Height-48;
            bSelectTag.Location=pt;
            
            pt=bSelectAll.Location;
            pt.Y=Size.Height-48;
            bSelectAll.Location=pt;

            pt=bDeselectAll.Location;
            pt.Y=Size.Height-24;
            bDeselectAll.Location=pt;

            pt=bPercent.Location;
            pt.Y=Size.Height-24;
            bPercent.Location=pt;
            
            pt=bPreview.Location;
            pt.Y=Size.Height-24;
            bPreview.Location=pt;
            
        }

        /// <summary>
        /// Returns the tree's current extraction elements, the same list Preview starts from.
        /// </summary>
        public ArrayList GetRows()
        {
            return lnhtmLtree1.GetExtractionElements();
        }
	}
}
namespace TelneBex
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using UserActionsEngine;

	/// <summary>
	/// Summary description for LNSeparators.
	/// </summary>
	public class LNSeparators : System.Windows.Forms.Form
	{
        private System.Windows.Forms.DataGrid dataGrid1;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bClear;
        private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
        private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn1;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
        /// <summary>
        /// Built in the constructor rather than the designer. Its table is named "mStyle" so that
        /// dataGridTableStyle1's MappingName and column styles apply.
        /// </summary>
        private System.Data.DataSet cdataSet;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Sample text that the field's separators are applied to for the Preview column.
        /// </summary>
        private string pre;
        /// <summary>
        /// Field being edited. OK replaces its SubItems, so SetField must run before the dialog is
        /// confirmed.
        /// </summary>
        private TelneBex.FieldItem fi;
		public LNSeparators()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            cdataSet = new DataSet("mSet");
            DataTable dt = new DataTable("mStyle");
            dt.Columns.Add("mEnabled", typeof(System.Boolean));
            dt.Columns.Add("mName", typeof(System.String));
            dt.Columns.Add("mPreview", typeof(System.String));
            cdataSet.Tables.Add(dt);
			
            dataGrid1.SetDataBinding(cdataSet, "mStyle");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LNSeparators));
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.bOk = new System.Windows.Forms.Button();
            this.bClear = new System.Windows.Forms.Button();
            this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridBoolColumn1 = new System.Windows.Forms.DataGridBoolColumn();
            this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGrid1.CaptionVisible = false;
            this.dataGrid1.DataMember = "";
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(4, 4);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.Size = new System.Drawing.Size(444, 276);
            this.dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle1});
            this.dataGrid1.TabIndex = 0;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(128, 284);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 20);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "Ok";
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bClear
            // 
            this.bClear.Location = new System.Drawing.Point(244, 284);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(75, 20);
            this.bClear.TabIndex = 1;
            this.bClear.Text = "Clear";
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // 
            // dataGridTableStyle1
            // 
            this.dataGridTableStyle1.DataGrid = this.dataGrid1;
            this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridBoolColumn1,
            this.dataGridTextBoxColumn1,
            this.dataGridTextBoxColumn2});
            this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridTableStyle1.MappingName = "mStyle";
            // 
            // dataGridBoolColumn1
            // 
            this.dataGridBoolColumn1.FalseValue = false;
            this.dataGridBoolColumn1.HeaderText = "Enabled";
            this.dataGridBoolColumn1.MappingName = "mEnabled";
            this.dataGridBoolColumn1.NullValue = ((object)(resources.GetObject("dataGridBoolColumn1.NullValue")));
            this.dataGridBoolColumn1.TrueValue = true;
            this.dataGridBoolColumn1.Width = 75;
            // 
            // dataGridTextBoxColumn1
            // 
            this.dataGridTextBoxColumn1.Format = "";
            this.dataGridTextBoxColumn1.FormatInfo = null;
            this.dataGridTextBoxColumn1.HeaderText = "Name";
            this.dataGridTextBoxColumn1.MappingName = "mName";
            this.dataGridTextBoxColumn1.Width = 75;
            // 
            // dataGridTextBoxColumn2
            // 
            this.dataGridTextBoxColumn2.Format = "";
            this.dataGridTextBoxColumn2.FormatInfo = null;
            this.dataGridTextBoxColumn2.HeaderText = "Preview";
            this.dataGridTextBoxColumn2.MappingName = "mPreview";
            this.dataGridTextBoxColumn2.Width = 75;
            // 
            // LNSeparators
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(450, 306);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.bClear);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "LNSeparators";
            this.Text = "LNSeparators";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Fills the grid from the sample text. Existing sub-items are shown when present;
        /// otherwise default rows are shown.
        /// </summary>
        public void SetField(FieldItem fi,string pre)
        {
            this.fi = fi;
            this.pre = pre;
            if (fi.SubItems == null || fi.SubItems.Length == 0)
                SetEmpty();
            else SetExist();
        }

        /// <summary>
        /// One row per piece of the split sample. Sub-item i supplies the name and flag for piece
        /// i. Pieces beyond the existing sub-items get disabled default names, so a field "Price"
        /// with one sub-item and three pieces shows its sub-item, "Price1" and "Price2". Sub-items
        /// beyond the pieces get no row and are dropped on OK.
        /// </summary>
        private void SetExist()
        {
            cdataSet.Tables[0].Rows.Clear();
            string[] pre1 = logic.PerformSeparators(fi, pre);
            // PerformSeparators gives null when the field has no separators, which leaves the grid
            // empty.
            if (pre1 == null) return;
            for (int i = 0; i < pre1.Length; i++)
            {
                System.Data.DataRow dr = cdataSet.Tables[0].NewRow();
                if (fi.SubItems.Length > i)
                {
                    dr["mEnabled"] = fi.SubItems[i].Enabled;
                    dr["mName"] = fi.SubItems[i].Name;
                }
                else
                {
                    dr["mEnabled"] = false;
                    dr["mName"] = fi.Name + i;
                }
                dr["mPreview"] = pre1[i];
                cdataSet.Tables[0].Rows.Add(dr);
            }
        }

        /// <summary>
        /// Same rows as SetExist with no stored sub-items: every piece is disabled and named field
        /// name plus index.
        /// </summary>
        private void SetEmpty()
        {
            cdataSet.Tables[0].Rows.Clear();
            string[] pre1 = logic.PerformSeparators(fi, pre);
            if (pre1 != null)
            {
                for (int i = 0; i < pre1.Length; i++)
                {
                    DataRow dr = cdataSet.Tables[0].NewRow();
                    dr["mEnabled"] = false;
                    dr["mName"] = fi.Name + i;
                    dr["mPreview"] = pre1[i];
                    cdataSet.Tables[0].Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Discards the user's names and flags, as well as the stored sub-items, once OK is
        /// pressed.
        /// </summary>
        private void bClear_Click(object sender, System.EventArgs e)
        {
            SetEmpty();
        }

        /// <summary>
        /// Rebuilds fi.SubItems from the grid in row order, including rows the user added or
        /// renamed. A sub-item's position must match the piece index that GetText assigns it.
        /// </summary>
        private void bOk_Click(object sender, System.EventArgs e)
        {
            ArrayList al = new ArrayList();
            Separations sep;
            foreach (DataRow dr in cdataSet.Tables[0].Rows)
            {
                // A row added in the grid holds database nulls in the cells left empty: a row
                // without a name is skipped, an empty enabled cell counts as not enabled.
                if (dr.ItemArray.Length > 0 && !dr.IsNull(1))
                {
                    sep = new Separations();
                    sep.Enabled = !dr.IsNull(0) && (bool)dr[0];
                    sep.Name = (string)dr[1];
                    al.Add(sep);
                }
            }
            Separations[] seps = new Separations[al.Count];
            for (int i = 0; i < al.Count; i++) seps[i] = (Separations)al[i];
            fi.SubItems = seps;
        }
    }
	}
namespace TelneBex
{
	using System;
	using System.Collections;
	using UserActionsEngine;
	using MSScriptControl;
	using System.Text.RegularExpressions;
	using mshtml;	
	using System.Data;
	using System.Windows.Forms;
	/// <summary>
	/// Summary description for logic.
	/// </summary>
	public partial class logic
	{
		/// <summary>
		/// Private so the class serves only its static helpers.
		/// </summary>
		private logic()
		{			
		}

		/// <summary>
		/// Pre-order walk: the root is tested before its children, so elements gets ancestors ahead
		/// of descendants. Each node is scored by baseElement against the node's Path and kept if
		/// compareScore accepts it.
		/// </summary>
		public static void getSimilarRows(UserActionsEngine.ElementItem rootItem, int baseScore, UserActionsEngine.ElementItem baseElement, int percent, ArrayList elements)
		{            
			if(compareScore(baseScore,baseElement.GetScore(rootItem.Path).Scored,percent))elements.Add(rootItem);
	            
			if(rootItem.Childs!=null && rootItem.Childs.Length>0)
			{
				for(int i=0;i<rootItem.Childs.Length;i++)
					getSimilarRows(rootItem.Childs[i],baseScore, baseElement,percent,elements);
			}
		}

		/// <summary>
		/// Accepts elementScore within baseScore plus or minus tail. percent/100f is float
		/// division, so 70 gives 0.7. With baseScore 200 and percent 70, tail is 60 and 140 to 260
		/// pass. A percent of 100 needs an exact match.
		/// </summary>
		private static bool compareScore(int baseScore, int elementScore, int percent)
		{
			float tail= baseScore*((1.0f-(percent/100f)));			
			if((elementScore>=(baseScore-tail))&&(elementScore<=(baseScore+tail)))return true;
			else return false;
		}

        /// <summary>
        /// Names of all fields across the item's rows, in row order. With no rows, the list is
        /// empty.
        /// </summary>
        public static ArrayList GetFields(ExtractingItem exItem)
        {
            ArrayList fields = new ArrayList();
            if (exItem.Rows != null)
            {
                foreach (RowItem ri in exItem.Rows)
                {
                    if (ri.Fields != null && ri.Fields.Length > 0)
                        fields.AddRange(GetFields(ri.Fields));
                }
            }
            return fields;
        }
		/// <summary>
		/// Every entry must be a FieldItem or the cast throws.
		/// </summary>
		public static ArrayList GetFields(ArrayList fields)
		{
			FieldItem []fis=new FieldItem[fields.Count];			
			for(int i=0;i<fields.Count;i++)
				fis[i]=(FieldItem)fields[i];
			return GetFields(fis);
		}
		/// <summary>
		/// Gives the column names that match GetText's keys. A field with sub-items contributes
		/// only its enabled sub-item names (none if all are disabled); a field without sub-items
		/// contributes its own name.
		/// </summary>
		public static ArrayList GetFields(FieldItem []fis)
		{			
			ArrayList fldNames=new ArrayList();
			foreach(FieldItem fi in fis)
				if(fi.SubItems!=null && fi.SubItems.Length>0)
				{					
					foreach(Separations sep in fi.SubItems)
						if(sep.Enabled)fldNames.Add(sep.Name);
				}
				else fldNames.Add(fi.Name);
			return fldNames;
		}
		/// <summary>
		/// fi.ElItem is set to srcElem before any JavaScript runs, because PerformJS passes
		/// fi.ElItem's node to the script. Splitting happens only when the field has both
		/// separators and sub-items.
		/// </summary>
		public static Hashtable GetText(FieldItem fi, UserActionsEngine.ElementItem srcElem)
		{
			Hashtable ht=new Hashtable();
			string txt=GetTextPreview(fi,srcElem);
			fi.ElItem=srcElem;
			if(fi.Separators!=null && fi.Separators.Length>0 && fi.SubItems!=null && fi.SubItems.Length>0)
			{
				try
				{
					// Sub-item i takes piece i, skipping disabled or null sub-items and missing
					// pieces. With pieces "a","b","c" and sub-items X on, Y off and Z on, the
					// result is {X:a, Z:c}. Any exception ends the loop and keeps the entries set
					// so far.
					string []arr=logic.PerformSeparators(fi,txt);					
					for(int i=0;i<fi.SubItems.Length;i++)
						if(fi.SubItems[i]!=null && fi.SubItems[i].Enabled && arr.Length>i)
						{
							txt=arr[i];
							if(fi.UseJS)txt=logic.PerformJS(fi,txt,null);
							ht[fi.SubItems[i].Name]=txt;
						}
				}
				catch{}
			}
			else 
			{
				if(fi.UseJS) txt=logic.PerformJS(fi,txt,null);
				ht[fi.Name]=txt;
			}
			return ht;
		}

		public static Hashtable GetText(FieldItem fi)
		{
			return GetText(fi,fi.ElItem);			
		}

        public static Hashtable GetText(ExtractingItem exItem)
        {
            return null;
        }

		public static string GetTextPreview(FieldItem fi)
		{
			return GetTextPreview(fi,fi.ElItem);
		}

		/// <summary>
		/// The text of the given element (not fi.ElItem) as the field's Type reads it: Text gives the
		/// innerText; URL the absolute address of the first link FindUrl finds (a link's or area's
		/// href, an image's src, a button's form action); Other the part OthType names. A null element
		/// gives an empty string.
		/// </summary>
		public static string GetTextPreview(FieldItem fi, UserActionsEngine.ElementItem elItem)
		{
			if(elItem==null)return string.Empty;
			switch(fi.Type)
			{
				case FieldItem.FieldType.URL:
					ElementItem urlItem=FindUrl(elItem);
					if(urlItem==null)return string.Empty;
					if(urlItem.Node is IHTMLAnchorElement)return ((IHTMLAnchorElement)urlItem.Node).href;
					if(urlItem.Node is IHTMLAreaElement)return ((IHTMLAreaElement)urlItem.Node).href;
					if(urlItem.Node is IHTMLImgElement)return ((IHTMLImgElement)urlItem.Node).src;
					// Reached for submit and image inputs, which read their address from the
					// enclosing form's action. With no form, the result is empty.
					ElementItem form=MainDocument.GetFormByChild(urlItem);
					return (form!=null)?((IHTMLFormElement)form.Node).action:string.Empty;
				case FieldItem.FieldType.Other:
					switch(fi.OthType)
					{
						case FieldItem.OtherType.OuterText: return elItem.Node.outerText;
						case FieldItem.OtherType.InnerHTML: return elItem.Node.innerHTML;
						case FieldItem.OtherType.OuterHTML: return elItem.Node.outerHTML;
					}
					// An unlisted OthType, like the Text type, falls through to innerText.
					break;
			}
			return elItem.Node.innerText;
		}

		/// <summary>
		/// Runs fi.JSMethod as the body of ModifyField(obj, arg), with obj the node of fi.ElItem
		/// and arg the text. A new script control is made on each call. A script error, a
		/// non-string result or a null ElItem gives an empty string.
		/// </summary>
		public static string PerformJS(FieldItem fi, string text, object sender)
		{
			try
			{
				ScriptControlClass sc = new ScriptControlClass();
				sc.Language = "JavaScript";				
				sc.AddCode("function ModifyField(obj,arg){"+fi.JSMethod+"}");
				object[] oArr={fi.ElItem.Node,text};			
				return(string)sc.Run("ModifyField",ref oArr);				
			}
			catch{}
            return string.Empty;
		}

		/// <summary>
		/// Each separator is escaped to match literally, except "[enter]" in any case, which
		/// matches CRLF. The escaped separators are joined as regex alternatives. For example,
		/// separators {",", "[enter]"} split "a,b\r\nc" into a, b and c, and "a,,b" keeps an empty
		/// middle piece. A Validator keeps only the matching pieces, which shifts the indices that
		/// sub-items are matched to. With no separators, the result is null.
		/// </summary>
		public static string [] PerformSeparators(FieldItem fi, string text)
		{
			if(fi.Separators!=null && fi.Separators.Length>0)
			{
				ArrayList al=new ArrayList();
				string []strarrEscaped=new string[fi.Separators.Length];
				for(int i=0;i<fi.Separators.Length;i++)
				{
					if(fi.Separators[i].ToLower()=="[enter]")strarrEscaped[i]="\r\n";
					else strarrEscaped[i]=Regex.Escape(fi.Separators[i]);
				}
				
				string []strarr= Regex.Split(text,string.Join("|",strarrEscaped));
				
                foreach (string s in strarr)
                    if (fi.Validator != null && fi.Validator.Length > 0)
                    {                        
                        if (Regex.IsMatch(s, fi.Validator))
                            al.Add(s);
                    }
                    else al.Add(s);

				string[] pieces=new string[al.Count];
                for (int i=0;i<al.Count;i++ )                
					pieces[i]=(string)al[i];
                return pieces;
	
			}
			else return null;
		}

		/// <summary>
		/// Depth-first search that returns the first anchor, image, area, or submit or image input.
		/// The start element is tested first, then each child's subtree in order. The result is
		/// null if none is found.
		/// </summary>
		public static UserActionsEngine.ElementItem FindUrl(UserActionsEngine.ElementItem startAt)
		{
			if((startAt.Node is IHTMLAnchorElement)
				||(startAt.Node is IHTMLImgElement)
				||(startAt.Node is HTMLAreaElementClass)
				||((startAt.Node is IHTMLInputElement)&&((((IHTMLInputElement)startAt.Node).type.ToLower()=="submit") ||
				(((IHTMLInputElement)startAt.Node).type.ToLower()=="image"))))return startAt;
			else
			{
                if (startAt.Childs != null && startAt.Childs.Length > 0) 
				{
					for(int i =0;i<startAt.Childs.Length;i++)
					{
						ElementItem elItem=FindUrl(startAt.Childs[i]);
						if(elItem!=null)return elItem;
					}
                }
                return null;
			}
		}
		/// <summary>
		/// Tests only this element, and unlike FindUrl it does not count a plain image.
		/// </summary>
		public static bool CanNavigate(UserActionsEngine.ElementItem elItem)
		{
			if((elItem.Node is IHTMLAnchorElement)||
				(elItem.Node is HTMLAreaElementClass)||
				((elItem.Node is IHTMLInputElement)&&((((IHTMLInputElement)elItem.Node).type.ToLower()=="submit") ||
				(((IHTMLInputElement)elItem.Node).type.ToLower()=="image"))))return true;
			else return false;
		}

	}
}
