/*
 * A Windows Forms user control that gathers output settings: a target file with format, column
 * separator and text qualifier, a download directory and navigation delay, and a database target
 * given by a connection string and table name. The connection string comes from the OLE DB Data
 * Link dialog, and table and field names are read through ADO schema rowsets. Source columns
 * arrive through SetData(ArrayList), and a saved mapping, connection and table arrive through
 * SetData(ProjectSettings). The user pairs columns with fields, and redrawMapping rebuilds all
 * three lists from the mapping, columns and fields collections after each change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using ADODB;
using MSDASC;
using SHDocVw;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Output section of DD
	/// </summary>
	public class Output : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TextBox tFilename;
		private System.Windows.Forms.Button bFile;
		private System.Windows.Forms.Label label2;
		internal System.Windows.Forms.ComboBox cmType;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		internal System.Windows.Forms.TextBox tColSep;
		internal System.Windows.Forms.TextBox tTxtQual;
		private System.Windows.Forms.Label label5;
		internal System.Windows.Forms.TextBox tDirname;
		private System.Windows.Forms.Button bDirectory;
		private System.Windows.Forms.Label label6;
		internal System.Windows.Forms.TextBox tConnString;
		private System.Windows.Forms.Button bChooseConn;
		private System.Windows.Forms.Label label7;
		internal System.Windows.Forms.TextBox tTable;
		private System.Windows.Forms.Button bListTables;
		private System.Windows.Forms.Button bSelectTable;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox lstColumn;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ListBox lstField;
		private System.Windows.Forms.Button bMap;
		private System.Windows.Forms.Button bDelete;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ListView lMapping;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		/// <summary>
		/// Range is 0 to 300, counted in seconds as label11 shows.
		/// </summary>
		public System.Windows.Forms.NumericUpDown DelayNav;
		private System.Windows.Forms.Label LabelDelay;
		/// <summary>
		/// Keys are source column names and values are table field names, both stored as the
		/// selected list box items.
		/// </summary>
		private Hashtable mapping = new Hashtable();
		/// <summary>
		/// Filled only by SetData(ArrayList). The next list holds field names of the chosen table
		/// and is filled by bSelectTable_Click.
		/// </summary>
		private ArrayList columns = new ArrayList();
		private ArrayList fields = new ArrayList();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// constructor
		/// </summary>
		public Output()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Output));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tColSep = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cmType = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.bFile = new System.Windows.Forms.Button();
			this.tFilename = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tTxtQual = new System.Windows.Forms.TextBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lMapping = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.bMap = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.lstColumn = new System.Windows.Forms.ListBox();
			this.label9 = new System.Windows.Forms.Label();
			this.lstField = new System.Windows.Forms.ListBox();
			this.bDelete = new System.Windows.Forms.Button();
			this.bListTables = new System.Windows.Forms.Button();
			this.tTable = new System.Windows.Forms.TextBox();
			this.bChooseConn = new System.Windows.Forms.Button();
			this.tConnString = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.bSelectTable = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.tDirname = new System.Windows.Forms.TextBox();
			this.bDirectory = new System.Windows.Forms.Button();
			this.label11 = new System.Windows.Forms.Label();
			this.DelayNav = new System.Windows.Forms.NumericUpDown();
			this.LabelDelay = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.DelayNav)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.tabControl1.Location = new System.Drawing.Point(4, 4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(640, 388);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.tColSep);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.cmType);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.bFile);
			this.tabPage1.Controls.Add(this.tFilename);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.tTxtQual);
			this.tabPage1.Location = new System.Drawing.Point(4, 23);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(632, 361);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Output to file";
			// 
			// tColSep
			// 
			this.tColSep.Location = new System.Drawing.Point(452, 48);
			this.tColSep.Name = "tColSep";
			this.tColSep.Size = new System.Drawing.Size(40, 20);
			this.tColSep.TabIndex = 6;
			this.tColSep.Text = ",";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(340, 52);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Column separator:";
			// 
			// cmType
			// 
			this.cmType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmType.Items.AddRange(new object[] {
														"Text",
														"XML"});
			this.cmType.Location = new System.Drawing.Point(124, 48);
			this.cmType.Name = "cmType";
			this.cmType.Size = new System.Drawing.Size(121, 22);
			this.cmType.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Output format:";
			// 
			// bFile
			// 
			this.bFile.Image = ((System.Drawing.Image)(resources.GetObject("bFile.Image")));
			this.bFile.Location = new System.Drawing.Point(604, 20);
			this.bFile.Name = "bFile";
			this.bFile.Size = new System.Drawing.Size(24, 20);
			this.bFile.TabIndex = 2;
			this.bFile.Click += new System.EventHandler(this.bFile_Click);
			// 
			// tFilename
			// 
			this.tFilename.Location = new System.Drawing.Point(124, 20);
			this.tFilename.Name = "tFilename";
			this.tFilename.Size = new System.Drawing.Size(476, 20);
			this.tFilename.TabIndex = 1;
			this.tFilename.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Output Filename:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(340, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 5;
			this.label4.Text = "Text qualifier:";
			// 
			// tTxtQual
			// 
			this.tTxtQual.Location = new System.Drawing.Point(452, 76);
			this.tTxtQual.Name = "tTxtQual";
			this.tTxtQual.Size = new System.Drawing.Size(40, 20);
			this.tTxtQual.TabIndex = 6;
			this.tTxtQual.Text = "\"";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label10);
			this.tabPage2.Controls.Add(this.groupBox1);
			this.tabPage2.Controls.Add(this.bListTables);
			this.tabPage2.Controls.Add(this.tTable);
			this.tabPage2.Controls.Add(this.bChooseConn);
			this.tabPage2.Controls.Add(this.tConnString);
			this.tabPage2.Controls.Add(this.label6);
			this.tabPage2.Controls.Add(this.label7);
			this.tabPage2.Controls.Add(this.bSelectTable);
			this.tabPage2.Location = new System.Drawing.Point(4, 23);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(632, 361);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Output to Database";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label10.Location = new System.Drawing.Point(16, 312);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(608, 44);
			this.label10.TabIndex = 6;
			this.label10.Text = "Datasource name and database table should be defined before You perform the task." +
				" Please use your ODBC administrator to create ODBC source. This is a sample of " +
				"connection string :                                     DSN=Pubs;UID=sa;PWD=pwd;" +
				"   For more information go to http://msdn.microsoft.com";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lMapping);
			this.groupBox1.Controls.Add(this.bMap);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.lstColumn);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.lstField);
			this.groupBox1.Controls.Add(this.bDelete);
			this.groupBox1.Location = new System.Drawing.Point(16, 92);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(608, 212);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Map columns to the table\'s fields";
			// 
			// lMapping
			// 
			this.lMapping.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader1,
																					   this.columnHeader2});
			this.lMapping.FullRowSelect = true;
			this.lMapping.GridLines = true;
			this.lMapping.Location = new System.Drawing.Point(372, 44);
			this.lMapping.Name = "lMapping";
			this.lMapping.Size = new System.Drawing.Size(228, 160);
			this.lMapping.TabIndex = 3;
			this.lMapping.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Column";
			this.columnHeader1.Width = 100;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Field";
			this.columnHeader2.Width = 100;
			// 
			// bMap
			// 
			this.bMap.Location = new System.Drawing.Point(292, 48);
			this.bMap.Name = "bMap";
			this.bMap.Size = new System.Drawing.Size(64, 20);
			this.bMap.TabIndex = 2;
			this.bMap.Text = "Map -->";
			this.bMap.Click += new System.EventHandler(this.bMap_Click);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(16, 24);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 16);
			this.label8.TabIndex = 1;
			this.label8.Text = "Select Column";
			// 
			// lstColumn
			// 
			this.lstColumn.ItemHeight = 14;
			this.lstColumn.Location = new System.Drawing.Point(16, 44);
			this.lstColumn.Name = "lstColumn";
			this.lstColumn.Size = new System.Drawing.Size(120, 158);
			this.lstColumn.TabIndex = 0;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(156, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 16);
			this.label9.TabIndex = 1;
			this.label9.Text = "Select Field";
			// 
			// lstField
			// 
			this.lstField.ItemHeight = 14;
			this.lstField.Location = new System.Drawing.Point(156, 44);
			this.lstField.Name = "lstField";
			this.lstField.Size = new System.Drawing.Size(120, 158);
			this.lstField.TabIndex = 0;
			// 
			// bDelete
			// 
			this.bDelete.Location = new System.Drawing.Point(292, 112);
			this.bDelete.Name = "bDelete";
			this.bDelete.Size = new System.Drawing.Size(64, 20);
			this.bDelete.TabIndex = 2;
			this.bDelete.Text = "<-- Delete";
			this.bDelete.Click += new System.EventHandler(this.bDelete_Click);
			// 
			// bListTables
			// 
			this.bListTables.Location = new System.Drawing.Point(328, 48);
			this.bListTables.Name = "bListTables";
			this.bListTables.Size = new System.Drawing.Size(75, 20);
			this.bListTables.TabIndex = 4;
			this.bListTables.Text = "List Tables";
			this.bListTables.Click += new System.EventHandler(this.bListTables_Click);
			// 
			// tTable
			// 
			this.tTable.Location = new System.Drawing.Point(128, 48);
			this.tTable.Name = "tTable";
			this.tTable.Size = new System.Drawing.Size(192, 20);
			this.tTable.TabIndex = 3;
			this.tTable.Text = "";
			// 
			// bChooseConn
			// 
			this.bChooseConn.Location = new System.Drawing.Point(592, 16);
			this.bChooseConn.Name = "bChooseConn";
			this.bChooseConn.Size = new System.Drawing.Size(24, 20);
			this.bChooseConn.TabIndex = 2;
			this.bChooseConn.Text = "...";
			this.bChooseConn.Click += new System.EventHandler(this.bChooseConn_Click);
			// 
			// tConnString
			// 
			this.tConnString.Location = new System.Drawing.Point(128, 16);
			this.tConnString.Name = "tConnString";
			this.tConnString.Size = new System.Drawing.Size(460, 20);
			this.tConnString.TabIndex = 1;
			this.tConnString.Text = "";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 20);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 16);
			this.label6.TabIndex = 0;
			this.label6.Text = "Connection string:";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 52);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 16);
			this.label7.TabIndex = 0;
			this.label7.Text = "Table Name:";
			// 
			// bSelectTable
			// 
			this.bSelectTable.Location = new System.Drawing.Point(408, 48);
			this.bSelectTable.Name = "bSelectTable";
			this.bSelectTable.Size = new System.Drawing.Size(75, 20);
			this.bSelectTable.TabIndex = 4;
			this.bSelectTable.Text = "Apply Tables";
			this.bSelectTable.Click += new System.EventHandler(this.bSelectTable_Click);
			// 
			// label5
			// 
			this.label5.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label5.Location = new System.Drawing.Point(8, 400);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(192, 16);
			this.label5.TabIndex = 1;
			this.label5.Text = "Output directory for downloaded files:";
			// 
			// tDirname
			// 
			this.tDirname.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.tDirname.Location = new System.Drawing.Point(208, 396);
			this.tDirname.Name = "tDirname";
			this.tDirname.Size = new System.Drawing.Size(408, 20);
			this.tDirname.TabIndex = 1;
			this.tDirname.Text = "";
			// 
			// bDirectory
			// 
			this.bDirectory.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bDirectory.Image = ((System.Drawing.Image)(resources.GetObject("bDirectory.Image")));
			this.bDirectory.Location = new System.Drawing.Point(620, 396);
			this.bDirectory.Name = "bDirectory";
			this.bDirectory.Size = new System.Drawing.Size(24, 20);
			this.bDirectory.TabIndex = 2;
			this.bDirectory.Click += new System.EventHandler(this.bDirectory_Click);
			// 
			// label11
			// 
			this.label11.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label11.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label11.Location = new System.Drawing.Point(200, 424);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(28, 20);
			this.label11.TabIndex = 9;
			this.label11.Text = "sec";
			// 
			// DelayNav
			// 
			this.DelayNav.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.DelayNav.Location = new System.Drawing.Point(156, 420);
			this.DelayNav.Maximum = new System.Decimal(new int[] {
									  300,
									  0,
									  0,
									  0});
			this.DelayNav.Name = "DelayNav";
			this.DelayNav.Size = new System.Drawing.Size(44, 20);
			this.DelayNav.TabIndex = 8;
			// 
			// LabelDelay
			// 
			this.LabelDelay.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.LabelDelay.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.LabelDelay.Location = new System.Drawing.Point(4, 420);
			this.LabelDelay.Name = "LabelDelay";
			this.LabelDelay.Size = new System.Drawing.Size(144, 20);
			this.LabelDelay.TabIndex = 7;
			this.LabelDelay.Text = "Delay between navigations:";
			this.LabelDelay.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Output
			// 
			this.Controls.Add(this.label11);
			this.Controls.Add(this.DelayNav);
			this.Controls.Add(this.LabelDelay);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.tDirname);
			this.Controls.Add(this.bDirectory);
			this.Name = "Output";
			this.Size = new System.Drawing.Size(648, 444);
			this.SizeChanged += new System.EventHandler(this.Output_SizeChanged);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.DelayNav)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private void bFile_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog d = new SaveFileDialog();
			d.CheckPathExists = true;
			d.DefaultExt = "txt";
			d.Filter = "Text Files|*.txt";
			d.RestoreDirectory = true;
			// The dialog starts from the current path, and the text box changes only when the user
			// confirms.
			d.FileName = tFilename.Text;
			if (d.ShowDialog() == DialogResult.OK)
				tFilename.Text = d.FileName;
		}

		private void bDirectory_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog d = new FolderBrowserDialog();
			d.ShowNewFolderButton = true;
			d.SelectedPath = tDirname.Text;
			if (d.ShowDialog() == DialogResult.OK)
				tDirname.Text = d.SelectedPath;
		}

		/// <summary>
		/// An empty connection string opens the Data Link dialog for a new connection, and
		/// otherwise the current string is loaded for editing. Any exception is swallowed, which
		/// leaves the text box as it was.
		/// </summary>
		private void bChooseConn_Click(object sender, System.EventArgs e)
		{
			if (tConnString.Text.Length <= 0)
			{
				try
				{
					DataLinksClass datalink = new DataLinksClass();
					ADODB.Connection conn = (ADODB.Connection) datalink.PromptNew();
					tConnString.Text = conn.ConnectionString;
				}
				catch
				{
				}
			}
			else //Connectionstring defined
			{
				try
				{
					DataLinksClass objDataLink = new DataLinksClass();

					//gets a connection type object
					ADODB.Connection objNewConn = new ADODB.ConnectionClass();

					//assigns the current connection string to the Connection object
					objNewConn.ConnectionString = tConnString.Text;

					// Declares Variant type variable to pass into the PromptEdit method by reference.
					object ByRefVariantVar = objNewConn;

					// PromptEdit method call.
					try
					{
						// PromptEdit takes the connection as a by-ref object and edits it in
						// place, so the string is read back from objNewConn only when the call
						// returns true.
						bool blResult = objDataLink.PromptEdit(ref ByRefVariantVar);
	
						// If the Data Link dialog was confirmed,
						// takes over the edited connection string
						if (blResult)
							tConnString.Text = objNewConn.ConnectionString;
					}
					catch
					{
					}
				}
				catch
				{
				}
			}
		}

		private void bListTables_Click(object sender, System.EventArgs e)
		{
			try
			{
				ADODB.Connection conn = new ADODB.Connection();
				conn.ConnectionString = tConnString.Text;
				conn.Open(conn.ConnectionString, null, null, 0);

				// Unrestricted, this returns one row per schema object, and the loop keeps only
				// rows whose TABLE_TYPE is exactly "TABLE", so other object types are left out.
				Recordset r = conn.OpenSchema(SchemaEnum.adSchemaTables,Missing.Value,Missing.Value);
				ArrayList list = new ArrayList();

				// loop through and get all user tables...
				do
				{
					if ((string)r.Fields["TABLE_TYPE"].Value=="TABLE")
						list.Add((string)r.Fields["TABLE_NAME"].Value);
					r.MoveNext();
				} 
				while (!(r.BOF || r.EOF));
				conn.Close();
				
				//open the dialog
				ListTables dlg = new ListTables();
				dlg.SetTables(list);
				if (dlg.ShowDialog() == DialogResult.OK && dlg.lstTables.SelectedItem != null)
					tTable.Text = (string)dlg.lstTables.SelectedItem;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message+"::"+ex.StackTrace);
			}
			// load the fields of the selected table
			try
			{
				// This runs even when listing failed or the dialog was cancelled, so fields are
				// reloaded for whatever tTable currently holds.
				bSelectTable_Click(null, null);
			} catch {}
		}

		private void bSelectTable_Click(object sender, System.EventArgs e)
		{
			try
			{
				ADODB.Connection conn = new ADODB.Connection();
				conn.ConnectionString = tConnString.Text;
				conn.Open(conn.ConnectionString,null,null,0);
				// With no restrictions, this returns columns of every table, and the loop below
				// filters them by a case-sensitive match on tTable.Text.
				Recordset r = conn.OpenSchema(SchemaEnum.adSchemaColumns, Missing.Value, Missing.Value);

				// Cleared only after the connection opened, so a failed open keeps the previous
				// field list.
				fields.Clear();
				do
				{
					if ((string)r.Fields["TABLE_NAME"].Value == tTable.Text)
						fields.Add((string)r.Fields["COLUMN_NAME"].Value);
					r.MoveNext();
				} 
				while (!(r.BOF || r.EOF));
				conn.Close();

				redrawMapping();
			} 
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message+"::"+ex.StackTrace);
			}
		}

		/// <summary>
		/// This does not redraw, so the lists catch up on the next SetData(columns) or field load.
		/// </summary>
		public void SetData(ProjectSettings prjSett)
		{
			mapping = prjSett.Mapping;
			tConnString.Text = prjSett.ConnectionString;
			tTable.Text = prjSett.TableName;
		}

		public void SetData(ArrayList columns)
		{
			this.columns = columns;
			redrawMapping();
		}

		/// <summary>
		/// Example: columns {A,B}, fields {X,Y}, mapping {A→X, C→Z}. lstColumn gets B, lstField
		/// gets Y, and lMapping shows A→X. C→Z stays in the hashtable but is hidden because C is
		/// not a current column.
		/// </summary>
		private void redrawMapping()
		{
			lMapping.Items.Clear();
			lstColumn.Items.Clear();
			lstField.Items.Clear();

			foreach (string col in columns)
			{
				string fld;
				// A column mapped to a field missing from the current table stays selectable, so
				// it can be mapped again.
				if (mapping.ContainsKey(col))
				{
					fld = (string)mapping[col];
					if (fields.Contains(fld))
						continue;
				}
				lstColumn.Items.Add(col);
			}

			// A field used by any mapping entry is hidden, even one whose column is not currently
			// shown.
			foreach(string fld in fields)
				if (!mapping.ContainsValue(fld))
					lstField.Items.Add(fld);

			foreach (string col in mapping.Keys)
			{
				string fld = (string)mapping[col];
				if (columns.Contains(col) && fields.Contains(fld))
					lMapping.Items.Add(new ListViewItem(new string[]{col, fld}));
			}
		}

		private void bMap_Click(object sender, System.EventArgs e)
		{
			if (lstColumn.SelectedItem != null && lstField.SelectedItem != null)
			{
				// This overwrites any existing entry for the column, including a stale one
				// pointing at a field no longer in the table.
				mapping[lstColumn.SelectedItem] = lstField.SelectedItem;
				redrawMapping();
			}
		}

		private void bDelete_Click(object sender, System.EventArgs e)
		{
			if (lMapping.SelectedItems.Count > 0)
			{
				// An item's Text is its first subitem, the column name, which is the mapping key.
				string key = lMapping.SelectedItems[0].Text;
				mapping.Remove(key);
				redrawMapping();
			}
		}

		/// <summary>
		/// Each offset is measured from the control's right or bottom edge so these controls follow
		/// resizing. For example, growing Width from 648 to 848 moves bFile.Left from 608 to 808.
		/// </summary>
		private void Output_SizeChanged(object sender, System.EventArgs e)
		{
			tabControl1.Width = Width - 4;
			tabControl1.Height = Height - 55;
			tDirname.Width = Width - 236;
			tFilename.Width = Width - 168;
			bFile.Left = Width - 40;
			label3.Left = Width - 304;
			label4.Left = Width - 304;
			tColSep.Left = Width - 192;
			tTxtQual.Left = Width - 192;

			tConnString.Width = Width - 184;
			bChooseConn.Left = Width - 52;
			tTable.Width = Width - 452; 
			bListTables.Left = Width - 316;
			bSelectTable.Left = Width - 236;
		}
	}
}
