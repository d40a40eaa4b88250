/*
 * Shows a navigation item's query variables, post variables, cookies and URL login as four
 * editable grids, and applies the grid contents back to that item. The constructor builds one
 * DataSet per part through FillGrid, binds each grid to it and picks a starting tab. On Ok,
 * updateData runs once per part: it regroups rows by name, updates the item's Asks table along the
 * way, and passes the names and values to updateGET, updatePOST, updateCOOKIES or a rewrite of the
 * URL's credentials. The Navigate item is the only state shared across these steps, and each step
 * reads what the step before it wrote.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Veldaren.WebCracker;
using RecorderEngine;


namespace IERecorder
{
	/// <summary>
	/// Dialog that edits one Navigate item. Four grids are filled from its URL, post data and
	/// cookies, and the edits are written back only when Ok is clicked.
	/// </summary>
	public class NavEditorCons : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabGet;
		private System.Windows.Forms.TabPage tabPost;
		private System.Windows.Forms.TabPage tabCookies;
		private System.Windows.Forms.TabPage tabAuth;
		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.DataGrid datGet;
		private System.Windows.Forms.DataGrid datPost;
		private System.Windows.Forms.DataGrid datCookies;
		private System.Windows.Forms.DataGrid datAuth;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle3;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle4;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
		private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn3;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn4;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn5;
		private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn2;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn6;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn7;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn8;
		private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn3;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn9;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn10;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn11;
		/// <summary>
		/// The item being edited. FillGrid reads it to build the grids, and the update methods
		/// change its Url, PostDataString, Cookies and Asks.
		/// </summary>
		internal RecorderEngine.Navigate navItem;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Each DataSet gets exactly one table, added by FillGrid. The constructor and updateData
		/// therefore read it as Tables[0].
		/// </summary>
		private DataSet GETdataSet = new DataSet("GETSet");
		private DataSet POSTdataSet = new DataSet("POSTSet");
		private DataSet COOKIESdataSet = new DataSet("COOKIESSet");
		private DataSet AUTHdataSet = new DataSet("AUTHSet");
		private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn4;
		private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn5;
		private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn6;

		public NavEditorCons(Navigate navItem)
		{
			InitializeComponent();
			// Must be assigned before the FillGrid calls, which read Url, PostDataString, Cookies
			// and Asks from this field.
			this.navItem = navItem;
			// The tables must exist before SetDataBinding below, since each binding is looked up
			// by table name.
			FillGrid(EditType.GET);
			FillGrid(EditType.POST);
			FillGrid(EditType.COOKIES);
			FillGrid(EditType.AUTH);
			
			// The member names must match the table names in FillGrid and each table style's
			// MappingName, or the grid falls back to default columns.
			datGet.SetDataBinding(GETdataSet, "tabGet");
			datPost.SetDataBinding(POSTdataSet, "tabPost");
			datCookies.SetDataBinding(COOKIESdataSet, "tabCookies");
			datAuth.SetDataBinding(AUTHdataSet, "tabAuth");
			// Opens the first non-empty tab among Get, Post and Cookies. When all three are empty,
			// the Get tab stays selected and the login tab is never chosen.
			if(GETdataSet.Tables[0].Rows.Count > 0) 
			{
				tabControl1.SelectedTab = tabGet;
			}
			else if(POSTdataSet.Tables[0].Rows.Count > 0) 
			{
				tabControl1.SelectedTab = tabPost;
			}
			else if(COOKIESdataSet.Tables[0].Rows.Count > 0) 
			{
				tabControl1.SelectedTab = tabCookies;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Builds four tab pages with one grid each. The first three grids use the same five column
		/// styles, mapped to var, val, varAsk, valAsk and onreq, while the login grid has only var
		/// and val. Every Variable column is read-only, so names come only from the parsed item and
		/// the user edits values and Ask settings.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NavEditorCons));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabGet = new System.Windows.Forms.TabPage();
			this.datGet = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn1 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn4 = new System.Windows.Forms.DataGridBoolColumn();
			this.tabPost = new System.Windows.Forms.TabPage();
			this.datPost = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn4 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn5 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn2 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridTextBoxColumn6 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn5 = new System.Windows.Forms.DataGridBoolColumn();
			this.tabCookies = new System.Windows.Forms.TabPage();
			this.datCookies = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle3 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn7 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn8 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn3 = new System.Windows.Forms.DataGridBoolColumn();
			this.dataGridTextBoxColumn9 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridBoolColumn6 = new System.Windows.Forms.DataGridBoolColumn();
			this.tabAuth = new System.Windows.Forms.TabPage();
			this.datAuth = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle4 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn10 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn11 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.bOk = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabGet.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.datGet)).BeginInit();
			this.tabPost.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.datPost)).BeginInit();
			this.tabCookies.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.datCookies)).BeginInit();
			this.tabAuth.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.datAuth)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabGet);
			this.tabControl1.Controls.Add(this.tabPost);
			this.tabControl1.Controls.Add(this.tabCookies);
			this.tabControl1.Controls.Add(this.tabAuth);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(582, 288);
			this.tabControl1.TabIndex = 0;
			// 
			// tabGet
			// 
			this.tabGet.Controls.Add(this.datGet);
			this.tabGet.Location = new System.Drawing.Point(4, 22);
			this.tabGet.Name = "tabGet";
			this.tabGet.Size = new System.Drawing.Size(574, 262);
			this.tabGet.TabIndex = 0;
			this.tabGet.Text = "Get";
			// 
			// datGet
			// 
			this.datGet.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.datGet.CaptionText = "Editor";
			this.datGet.CaptionVisible = false;
			this.datGet.DataMember = "";
			this.datGet.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.datGet.Location = new System.Drawing.Point(4, 3);
			this.datGet.Name = "datGet";
			this.datGet.Size = new System.Drawing.Size(566, 256);
			this.datGet.TabIndex = 1;
			this.datGet.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								this.dataGridTableStyle1});
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.DataGrid = this.datGet;
			this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												   this.dataGridTextBoxColumn1,
																												   this.dataGridTextBoxColumn2,
																												   this.dataGridBoolColumn1,
																												   this.dataGridTextBoxColumn3,
																												   this.dataGridBoolColumn4});
			this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle1.MappingName = "tabGet";
			// 
			// dataGridTextBoxColumn1
			// 
			this.dataGridTextBoxColumn1.Format = "";
			this.dataGridTextBoxColumn1.FormatInfo = null;
			this.dataGridTextBoxColumn1.HeaderText = "Variable";
			this.dataGridTextBoxColumn1.MappingName = "var";
			this.dataGridTextBoxColumn1.ReadOnly = true;
			this.dataGridTextBoxColumn1.Width = 130;
			// 
			// dataGridTextBoxColumn2
			// 
			this.dataGridTextBoxColumn2.Format = "";
			this.dataGridTextBoxColumn2.FormatInfo = null;
			this.dataGridTextBoxColumn2.HeaderText = "Value";
			this.dataGridTextBoxColumn2.MappingName = "val";
			this.dataGridTextBoxColumn2.Width = 150;
			// 
			// dataGridBoolColumn1
			// 
			this.dataGridBoolColumn1.AllowNull = false;
			this.dataGridBoolColumn1.FalseValue = false;
			this.dataGridBoolColumn1.HeaderText = "Dynamic";
			this.dataGridBoolColumn1.MappingName = "varAsk";
			this.dataGridBoolColumn1.NullValue = ((object)(resources.GetObject("dataGridBoolColumn1.NullValue")));
			this.dataGridBoolColumn1.TrueValue = true;
			this.dataGridBoolColumn1.Width = 50;
			// 
			// dataGridTextBoxColumn3
			// 
			this.dataGridTextBoxColumn3.Format = "";
			this.dataGridTextBoxColumn3.FormatInfo = null;
			this.dataGridTextBoxColumn3.HeaderText = "Question";
			this.dataGridTextBoxColumn3.MappingName = "valAsk";
			this.dataGridTextBoxColumn3.Width = 130;
			// 
			// dataGridBoolColumn4
			// 
			this.dataGridBoolColumn4.AllowNull = false;
			this.dataGridBoolColumn4.FalseValue = false;
			this.dataGridBoolColumn4.HeaderText = "OnReq";
			this.dataGridBoolColumn4.MappingName = "onreq";
			this.dataGridBoolColumn4.NullValue = ((object)(resources.GetObject("dataGridBoolColumn4.NullValue")));
			this.dataGridBoolColumn4.TrueValue = true;
			this.dataGridBoolColumn4.Width = 50;
			// 
			// tabPost
			// 
			this.tabPost.Controls.Add(this.datPost);
			this.tabPost.Location = new System.Drawing.Point(4, 22);
			this.tabPost.Name = "tabPost";
			this.tabPost.Size = new System.Drawing.Size(574, 262);
			this.tabPost.TabIndex = 1;
			this.tabPost.Text = "Post";
			// 
			// datPost
			// 
			this.datPost.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.datPost.CaptionText = "Editor";
			this.datPost.CaptionVisible = false;
			this.datPost.DataMember = "";
			this.datPost.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.datPost.Location = new System.Drawing.Point(4, 3);
			this.datPost.Name = "datPost";
			this.datPost.Size = new System.Drawing.Size(566, 256);
			this.datPost.TabIndex = 1;
			this.datPost.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								 this.dataGridTableStyle2});
			// 
			// dataGridTableStyle2
			// 
			this.dataGridTableStyle2.DataGrid = this.datPost;
			this.dataGridTableStyle2.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												   this.dataGridTextBoxColumn4,
																												   this.dataGridTextBoxColumn5,
																												   this.dataGridBoolColumn2,
																												   this.dataGridTextBoxColumn6,
																												   this.dataGridBoolColumn5});
			this.dataGridTableStyle2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle2.MappingName = "tabPost";
			// 
			// dataGridTextBoxColumn4
			// 
			this.dataGridTextBoxColumn4.Format = "";
			this.dataGridTextBoxColumn4.FormatInfo = null;
			this.dataGridTextBoxColumn4.HeaderText = "Variable";
			this.dataGridTextBoxColumn4.MappingName = "var";
			this.dataGridTextBoxColumn4.ReadOnly = true;
			this.dataGridTextBoxColumn4.Width = 130;
			// 
			// dataGridTextBoxColumn5
			// 
			this.dataGridTextBoxColumn5.Format = "";
			this.dataGridTextBoxColumn5.FormatInfo = null;
			this.dataGridTextBoxColumn5.HeaderText = "Value";
			this.dataGridTextBoxColumn5.MappingName = "val";
			this.dataGridTextBoxColumn5.Width = 150;
			// 
			// dataGridBoolColumn2
			// 
			this.dataGridBoolColumn2.AllowNull = false;
			this.dataGridBoolColumn2.FalseValue = false;
			this.dataGridBoolColumn2.HeaderText = "Dynamic";
			this.dataGridBoolColumn2.MappingName = "varAsk";
			this.dataGridBoolColumn2.NullValue = ((object)(resources.GetObject("dataGridBoolColumn2.NullValue")));
			this.dataGridBoolColumn2.TrueValue = true;
			this.dataGridBoolColumn2.Width = 50;
			// 
			// dataGridTextBoxColumn6
			// 
			this.dataGridTextBoxColumn6.Format = "";
			this.dataGridTextBoxColumn6.FormatInfo = null;
			this.dataGridTextBoxColumn6.HeaderText = "Question";
			this.dataGridTextBoxColumn6.MappingName = "valAsk";
			this.dataGridTextBoxColumn6.Width = 130;
			// 
			// dataGridBoolColumn5
			// 
			this.dataGridBoolColumn5.AllowNull = false;
			this.dataGridBoolColumn5.FalseValue = false;
			this.dataGridBoolColumn5.HeaderText = "OnReq";
			this.dataGridBoolColumn5.MappingName = "onreq";
			this.dataGridBoolColumn5.NullValue = ((object)(resources.GetObject("dataGridBoolColumn5.NullValue")));
			this.dataGridBoolColumn5.TrueValue = true;
			this.dataGridBoolColumn5.Width = 50;
			// 
			// tabCookies
			// 
			this.tabCookies.Controls.Add(this.datCookies);
			this.tabCookies.Location = new System.Drawing.Point(4, 22);
			this.tabCookies.Name = "tabCookies";
			this.tabCookies.Size = new System.Drawing.Size(574, 262);
			this.tabCookies.TabIndex = 2;
			this.tabCookies.Text = "Cookies";
			// 
			// datCookies
			// 
			this.datCookies.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.datCookies.CaptionText = "Editor";
			this.datCookies.CaptionVisible = false;
			this.datCookies.DataMember = "";
			this.datCookies.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.datCookies.Location = new System.Drawing.Point(8, 4);
			this.datCookies.Name = "datCookies";
			this.datCookies.Size = new System.Drawing.Size(566, 256);
			this.datCookies.TabIndex = 1;
			this.datCookies.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								   this.dataGridTableStyle3});
			// 
			// dataGridTableStyle3
			// 
			this.dataGridTableStyle3.DataGrid = this.datCookies;
			this.dataGridTableStyle3.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												   this.dataGridTextBoxColumn7,
																												   this.dataGridTextBoxColumn8,
																												   this.dataGridBoolColumn3,
																												   this.dataGridTextBoxColumn9,
																												   this.dataGridBoolColumn6});
			this.dataGridTableStyle3.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle3.MappingName = "tabCookies";
			// 
			// dataGridTextBoxColumn7
			// 
			this.dataGridTextBoxColumn7.Format = "";
			this.dataGridTextBoxColumn7.FormatInfo = null;
			this.dataGridTextBoxColumn7.HeaderText = "Variable";
			this.dataGridTextBoxColumn7.MappingName = "var";
			this.dataGridTextBoxColumn7.ReadOnly = true;
			this.dataGridTextBoxColumn7.Width = 130;
			// 
			// dataGridTextBoxColumn8
			// 
			this.dataGridTextBoxColumn8.Format = "";
			this.dataGridTextBoxColumn8.FormatInfo = null;
			this.dataGridTextBoxColumn8.HeaderText = "Value";
			this.dataGridTextBoxColumn8.MappingName = "val";
			this.dataGridTextBoxColumn8.Width = 150;
			// 
			// dataGridBoolColumn3
			// 
			this.dataGridBoolColumn3.AllowNull = false;
			this.dataGridBoolColumn3.FalseValue = false;
			this.dataGridBoolColumn3.HeaderText = "Dynamic";
			this.dataGridBoolColumn3.MappingName = "varAsk";
			this.dataGridBoolColumn3.NullValue = ((object)(resources.GetObject("dataGridBoolColumn3.NullValue")));
			this.dataGridBoolColumn3.TrueValue = true;
			this.dataGridBoolColumn3.Width = 50;
			// 
			// dataGridTextBoxColumn9
			// 
			this.dataGridTextBoxColumn9.Format = "";
			this.dataGridTextBoxColumn9.FormatInfo = null;
			this.dataGridTextBoxColumn9.HeaderText = "Question";
			this.dataGridTextBoxColumn9.MappingName = "valAsk";
			this.dataGridTextBoxColumn9.Width = 130;
			// 
			// dataGridBoolColumn6
			// 
			this.dataGridBoolColumn6.AllowNull = false;
			this.dataGridBoolColumn6.FalseValue = false;
			this.dataGridBoolColumn6.HeaderText = "OnReq";
			this.dataGridBoolColumn6.MappingName = "onreq";
			this.dataGridBoolColumn6.NullValue = ((object)(resources.GetObject("dataGridBoolColumn6.NullValue")));
			this.dataGridBoolColumn6.TrueValue = true;
			this.dataGridBoolColumn6.Width = 50;
			// 
			// tabAuth
			// 
			this.tabAuth.Controls.Add(this.datAuth);
			this.tabAuth.Location = new System.Drawing.Point(4, 22);
			this.tabAuth.Name = "tabAuth";
			this.tabAuth.Size = new System.Drawing.Size(574, 262);
			this.tabAuth.TabIndex = 3;
			this.tabAuth.Text = "Popup Login";
			// 
			// datAuth
			// 
			this.datAuth.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.datAuth.CaptionText = "Editor";
			this.datAuth.CaptionVisible = false;
			this.datAuth.DataMember = "";
			this.datAuth.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.datAuth.Location = new System.Drawing.Point(4, 3);
			this.datAuth.Name = "datAuth";
			this.datAuth.Size = new System.Drawing.Size(566, 256);
			this.datAuth.TabIndex = 1;
			this.datAuth.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								 this.dataGridTableStyle4});
			// 
			// dataGridTableStyle4
			// 
			this.dataGridTableStyle4.DataGrid = this.datAuth;
			this.dataGridTableStyle4.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												   this.dataGridTextBoxColumn10,
																												   this.dataGridTextBoxColumn11});
			this.dataGridTableStyle4.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle4.MappingName = "tabAuth";
			// 
			// dataGridTextBoxColumn10
			// 
			this.dataGridTextBoxColumn10.Format = "";
			this.dataGridTextBoxColumn10.FormatInfo = null;
			this.dataGridTextBoxColumn10.HeaderText = "Variable";
			this.dataGridTextBoxColumn10.MappingName = "var";
			this.dataGridTextBoxColumn10.ReadOnly = true;
			this.dataGridTextBoxColumn10.Width = 130;
			// 
			// dataGridTextBoxColumn11
			// 
			this.dataGridTextBoxColumn11.Format = "";
			this.dataGridTextBoxColumn11.FormatInfo = null;
			this.dataGridTextBoxColumn11.HeaderText = "Value";
			this.dataGridTextBoxColumn11.MappingName = "val";
			this.dataGridTextBoxColumn11.Width = 150;
			// 
			// bOk
			// 
			this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOk.Image = ((System.Drawing.Image)(resources.GetObject("bOk.Image")));
			this.bOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bOk.Location = new System.Drawing.Point(448, 292);
			this.bOk.Name = "bOk";
			this.bOk.Size = new System.Drawing.Size(64, 20);
			this.bOk.TabIndex = 3;
			this.bOk.Text = "Ok";
			this.bOk.Click += new System.EventHandler(this.bOk_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Image = ((System.Drawing.Image)(resources.GetObject("bCancel.Image")));
			this.bCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bCancel.Location = new System.Drawing.Point(516, 292);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(64, 20);
			this.bCancel.TabIndex = 2;
			this.bCancel.Text = "    Cancel";
			// 
			// NavEditorCons
			// 
			this.AcceptButton = this.bOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(584, 314);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "NavEditorCons";
			this.Text = "Navigation Editor";
			this.tabControl1.ResumeLayout(false);
			this.tabGet.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.datGet)).EndInit();
			this.tabPost.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.datPost)).EndInit();
			this.tabCookies.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.datCookies)).EndInit();
			this.tabAuth.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.datAuth)).EndInit();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Builds one table per EditType. A name with several values gets one row per value, so
		/// rows can share a name.
		/// </summary>
		private void FillGrid(EditType edType) 
		{
			System.Data.DataSet ds = null;
			DataTable dt = null;
			NameValueCollection nvCol = null;
			switch(edType) 
			{
				case EditType.GET:
					ds = GETdataSet;
					dt = new DataTable("tabGet");
					IGetProcessor gProc = 
						new WebCracker(navItem.Url);
					// GetHash returns the query variables as a name-to-values collection, which
					// the loop below flattens into rows.
					nvCol = gProc.GetHash();
					break;
				case EditType.POST:
					ds = POSTdataSet;
					dt = new DataTable("tabPost");
					// With no post data string, an empty collection yields an empty table, so the
					// grid can still be bound.
					if(navItem.PostDataString != null) 
					{
						IPostProcessor pProc = 
							new WebCracker();
						pProc.SetData(navItem.PostDataString);						
						nvCol = pProc.GetHash();
					}
					else
					{
						nvCol = new NameValueCollection();
					}
					break;
				case EditType.COOKIES:
					ds = COOKIESdataSet;
					dt = new DataTable("tabCookies");
					// Same as for post data: no cookie string gives an empty table.
					if(navItem.Cookies != null) 
					{
						ICookieProcessor cProc = 
							new WebCracker();
						cProc.SetData(navItem.Cookies);						
						nvCol = cProc.GetHash();
					}
					else
					{
						nvCol = new NameValueCollection();
					}
					break;
				case EditType.AUTH:
					ds = AUTHdataSet;
					dt = new DataTable("tabAuth");
					// The login rows are read from the user name and password carried in the URL,
					// not from any separate field of the item.
					WebCracker authProc = 
						new WebCracker(navItem.Url);
					nvCol = new NameValueCollection();
					nvCol["Username"] = authProc.UserName;
					nvCol["Password"] = authProc.Password;						
						
					break;
				default:
					nvCol = new System.Collections.Specialized.NameValueCollection();
					break;
			}
			// updateData reads these columns by position (0 var, 1 val, 2 varAsk, 3 valAsk, 4
			// onreq), so their order must not change.
			dt.Columns.Add("var",  typeof(String));
			dt.Columns.Add("val",  typeof(String));
			// Login rows have only name and value, so they never take part in Asks.
			if(edType != EditType.AUTH)
			{
				dt.Columns.Add("varAsk",  typeof(Boolean));
				dt.Columns.Add("valAsk", typeof(String));
				dt.Columns.Add("onreq", typeof(Boolean));
			}
			ds.Tables.Add(dt);
			// Iterates by index so that GetValues(ii) returns every value of the key at that
			// position. For a collection holding a with values 1 and 2 and b with 3, the rows are
			// (a,1), (a,2), (b,3).
			for(int ii = 0; ii < nvCol.Count; ii++) 
			{
				string key = nvCol.GetKey(ii);
				DataRow dr;
				foreach(string sVal in nvCol.GetValues(ii))
				{
					dr = dt.NewRow();
					dr["var"] = key;
					dr["val"] = sVal;
					if(edType != EditType.AUTH)
					{
						// Asks is keyed by name only, so every row for a repeated name shows the
						// same question and OnReq flag.
						if(navItem.Asks != null && 
							navItem.Asks.ContainsKey(key))
						{
							// The Asks entry supplies the question text and the OnQuery flag shown
							// in the Question and OnReq columns.
							dr["varAsk"] = true;
							AskParamItem api = 
								(AskParamItem)navItem.Asks[key];
							dr["valAsk"] = api.Question;
							dr["onreq"] = api.OnQuery;

						}
						else
						{
							// Rows without an Ask still get explicit false and empty values rather
							// than DBNull. updateData later casts column 2 and column 4 to bool.
							dr["varAsk"] = false;
							dr["valAsk"] = String.Empty;
							dr["onreq"] = false;
						}
					}
					dt.Rows.Add(dr);
				}
			}
		}

		/// <summary>
		/// Runs before the OK result closes the dialog. Cancel writes nothing back.
		/// </summary>
		private void bOk_Click(object sender, System.EventArgs e)
		{
			updateData(EditType.GET);
			updateData(EditType.POST);
			updateData(EditType.COOKIES);
			// Runs after GET, so it reads the URL as already rebuilt from the query grid.
			updateData(EditType.AUTH);

		}
		/// <summary>
		/// Turns one grid's rows back into a name-to-values collection and updates navItem.Asks for
		/// every non-login row. It then hands the collection to the writer for that part.
		/// </summary>
		private void updateData(EditType edType) 
		{
			System.Collections.Specialized.NameValueCollection tmpCol;
			DataSet ds = null;
			switch(edType) 
			{
				case EditType.GET:
					ds = GETdataSet;
					break;
				case EditType.POST:
					ds = POSTdataSet;
					break;
				case EditType.COOKIES:
					ds = COOKIESdataSet;
					break;
				case EditType.AUTH:
					ds = AUTHdataSet;
					break;
			}
			tmpCol = new System.Collections.Specialized.NameValueCollection();
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				// Rows with an empty name are dropped.
				if(dr.ItemArray.Length > 0 && 
					dr[0] != null && dr[1] != null && 
					Convert.ToString(dr[0]).Length > 0)
				{
					// Add appends to an existing key, so repeated rows turn back into one key with
					// several values.
					tmpCol.Add((string)dr[0], (string)dr[1]);
					if(edType != EditType.AUTH)
					{
						// A checked row writes an Asks entry, replacing any earlier one with the
						// same name; an unchecked row removes it.
						if((bool)dr[2] == true)
						{
							AskParamItem api = new AskParamItem((string)dr[3], (bool)dr[4]);
							navItem.Asks[(string)dr[0]] = api;
						}	
						else
							navItem.Asks.Remove((string)dr[0]);
					}
				}

			}
			switch(edType) 
			{
				case EditType.GET:
					updateGET(tmpCol);
					break;
				case EditType.POST:
					updatePOST(tmpCol);
					break;
				case EditType.COOKIES:
					updateCOOKIES(tmpCol);
					break;
				case EditType.AUTH:
					// Only the user name and password are replaced. The rest of the URL, as left
					// by the GET step, is kept.
					WebCracker wc = new WebCracker(navItem.Url);
					wc.UserName = tmpCol["Username"];
					wc.Password = tmpCol["Password"];
					navItem.Url = wc.AbsoluteUri;
					break;
			}
		}
		/// <summary>
		/// Rebuilds the query from the grid alone, so a name whose rows were all deleted in the
		/// grid is missing from the new URL.
		/// </summary>
		private void updateGET(System.Collections.Specialized.NameValueCollection nvCol) 
		{
			IGetProcessor gProc = 
				new WebCracker(navItem.Url);
			// Clears every query variable before re-adding them, so the rebuilt query follows the
			// grid's order and values.
			foreach(string sVar in gProc.GetVariableNames())
			{
				gProc.RemoveVariable(sVar);
			}
			
			foreach(String key in nvCol.AllKeys)
			{
				string[] aVals = nvCol.GetValues(key);
				
				// AddVariableValue is called once per value in both branches, so a name with
				// values 1 and 2 gets two additions.
				if(aVals.Length == 1)
				{
					gProc.AddVariableValue(key, aVals[0]);
				}
				else
				{
					foreach(String val in aVals)
					{
						gProc.AddVariableValue(key, val);
					}
					
				}
			}
			// The cast holds because gProc was created as a WebCracker above.
			navItem.Url = ((WebCracker)gProc).AbsoluteUri;
		}
		/// <summary>
		/// Sets variables onto the parsed original post data instead of clearing it first. A name
		/// whose rows were deleted in the grid is therefore not removed by this loop.
		/// </summary>
		private void updatePOST(System.Collections.Specialized.NameValueCollection nvCol) 
		{
			// Leaves the post data as it is when there was none.
			if(navItem.PostData != null && 
				navItem.PostData.Length > 0)
			{
				IPostProcessor pProc = 
					new WebCracker();
				pProc.SetData(navItem.PostDataString);
				foreach(String key in nvCol.AllKeys)
				{
					string[] aVals = nvCol.GetValues(key);
					if(aVals.Length == 1)
					{
						// One value goes through the string overload and several through the array
						// overload, so a repeated name keeps all its values.
						pProc.SetVariableValue(key, aVals[0]);
					}
					else
					{
						pProc.SetVariableValue(key, aVals);
					}
				}				

				navItem.PostDataString = pProc.GetData();
			}
		}
		/// <summary>
		/// Applies the grid onto the parsed existing cookie string and stores the result. When the
		/// item has no cookie string, Cookies stays unchanged.
		/// </summary>
		private void updateCOOKIES(System.Collections.Specialized.NameValueCollection nvCol) 
		{
			if(navItem.Cookies != null && 
				navItem.Cookies.Length > 0)
			{

				ICookieProcessor cProc = 
					new WebCracker();
				cProc.SetData(navItem.Cookies);
				foreach(String key in nvCol.AllKeys)
				{
					string[] aVals = nvCol.GetValues(key);
					// Only names with exactly one value are written into the cookie string.
					if(aVals.Length == 1)
					{
						cProc.SetVariableValue(key, aVals[0]);
					}
				}
				
				navItem.Cookies = cProc.GetData();
			}
		}
		/// <summary>
		/// Selects which grid, data set and part of the Navigate item a method works on.
		/// </summary>
		public enum EditType
		{
			GET,
			POST,
			COOKIES,
			AUTH
		}
	}
}
