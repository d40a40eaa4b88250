/*
 * A user control where the user either names a new .lnex save file or loads an existing one, from
 * a file dialog or a recent-files menu. The two radio buttons switch which of the two groups is
 * enabled. Loading goes through TelneBex.SavingEngine.Load, which returns the extraction list and
 * fills projSett, whose Description is then shown. Any edit to either path box raises the Changed
 * flag. Resizing repositions controls by fixed offsets from the control's size.
 */
using System;
namespace Veldaren.ExtractingCreator {
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.IO;
	using Microsoft.Win32;
	using System.Security.AccessControl;
	using System.Collections;
	using System.Xml.XPath;

	public class SelectFile : System.Windows.Forms.UserControl {
		internal System.Windows.Forms.RadioButton radioButton1;
		internal System.Windows.Forms.RadioButton rbProject;
		internal System.Windows.Forms.TextBox tDescription;
		private System.Windows.Forms.GroupBox grNew;
		internal System.Windows.Forms.TextBox tNew;
		private System.Windows.Forms.GroupBox grExist;
		internal System.Windows.Forms.TextBox tExist;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox picVeldaren;
		private System.Windows.Forms.Button bChooseNew;
		private System.Windows.Forms.Button bLoadExist;
		private System.Windows.Forms.Button bRecent;
		/// <summary>
		/// Set by either path box's TextChanged, including text written by the dialogs or the menu;
		/// this class only clears it through the Changed setter.
		/// </summary>
		private bool changed;
		/// <summary>
		/// Replaced, not appended to, on every successful load.
		/// </summary>
		internal ArrayList extractions = new ArrayList();
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Passed to SavingEngine.Load, which fills it; its Description is copied into tDescription
		/// after each load.
		/// </summary>
		internal ProjectSettings projSett = new ProjectSettings();
		/// <summary>
		/// Supplies the recent-project entries for the menu and for the lookup in mi_Click.
		/// </summary>
		internal Settings setts = new Settings();
		public SelectFile() { this.InitializeComponent();}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Code généré par le Concepteur de composants
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectFile));
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.rbProject = new System.Windows.Forms.RadioButton();
			this.tDescription = new System.Windows.Forms.TextBox();
			this.grNew = new System.Windows.Forms.GroupBox();
			this.bChooseNew = new System.Windows.Forms.Button();
			this.tNew = new System.Windows.Forms.TextBox();
			this.grExist = new System.Windows.Forms.GroupBox();
			this.bLoadExist = new System.Windows.Forms.Button();
			this.tExist = new System.Windows.Forms.TextBox();
			this.bRecent = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.picVeldaren = new System.Windows.Forms.PictureBox();
			this.grNew.SuspendLayout();
			this.grExist.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButton1
			// 
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(20, 108);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "New Project";
			this.radioButton1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// rbProject
			// 
			this.rbProject.Location = new System.Drawing.Point(20, 176);
			this.rbProject.Name = "rbProject";
			this.rbProject.TabIndex = 1;
			this.rbProject.Text = "Existing Project";
			this.rbProject.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.rbProject.CheckedChanged += new System.EventHandler(this.rbProject_CheckedChanged);
			// 
			// tDescription
			// 
			this.tDescription.Location = new System.Drawing.Point(40, 264);
			this.tDescription.Multiline = true;
			this.tDescription.Name = "tDescription";
			this.tDescription.Size = new System.Drawing.Size(568, 156);
			this.tDescription.TabIndex = 8;
			this.tDescription.Text = "";
			// 
			// grNew
			// 
			this.grNew.Controls.Add(this.bChooseNew);
			this.grNew.Controls.Add(this.tNew);
			this.grNew.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
													  ((System.Byte)(204)));
			this.grNew.Location = new System.Drawing.Point(40, 108);
			this.grNew.Name = "grNew";
			this.grNew.Size = new System.Drawing.Size(564, 56);
			this.grNew.TabIndex = 4;
			this.grNew.TabStop = false;
			this.grNew.Text = "New Project";
			// 
			// bChooseNew
			// 
			this.bChooseNew.Image = ((System.Drawing.Image)(resources.GetObject("bChooseNew.Image")));
			this.bChooseNew.Location = new System.Drawing.Point(528, 24);
			this.bChooseNew.Name = "bChooseNew";
			this.bChooseNew.Size = new System.Drawing.Size(24, 20);
			this.bChooseNew.TabIndex = 4;
			this.bChooseNew.Click += new System.EventHandler(this.bChooseNew_Click);
			// 
			// tNew
			// 
			this.tNew.Location = new System.Drawing.Point(12, 24);
			this.tNew.Name = "tNew";
			this.tNew.Size = new System.Drawing.Size(512, 20);
			this.tNew.TabIndex = 3;
			this.tNew.Text = "";
			this.tNew.TextChanged += new System.EventHandler(this.tNew_TextChanged);
			// 
			// grExist
			// 
			this.grExist.Controls.Add(this.bLoadExist);
			this.grExist.Controls.Add(this.tExist);
			this.grExist.Controls.Add(this.bRecent);
			this.grExist.Enabled = false;
			this.grExist.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
														((System.Byte)(204)));
			this.grExist.Location = new System.Drawing.Point(40, 176);
			this.grExist.Name = "grExist";
			this.grExist.Size = new System.Drawing.Size(564, 56);
			this.grExist.TabIndex = 5;
			this.grExist.TabStop = false;
			this.grExist.Text = "Existing Project";
			// 
			// bLoadExist
			// 
			this.bLoadExist.Image = ((System.Drawing.Image)(resources.GetObject("bLoadExist.Image")));
			this.bLoadExist.Location = new System.Drawing.Point(516, 24);
			this.bLoadExist.Name = "bLoadExist";
			this.bLoadExist.Size = new System.Drawing.Size(24, 20);
			this.bLoadExist.TabIndex = 4;
			this.bLoadExist.Click += new System.EventHandler(this.bLoadExist_Click);
			// 
			// tExist
			// 
			this.tExist.Location = new System.Drawing.Point(12, 24);
			this.tExist.Name = "tExist";
			this.tExist.Size = new System.Drawing.Size(500, 20);
			this.tExist.TabIndex = 3;
			this.tExist.Text = "";
			this.tExist.TextChanged += new System.EventHandler(this.tExist_TextChanged);
			// 
			// bRecent
			// 
			this.bRecent.Image = ((System.Drawing.Image)(resources.GetObject("bRecent.Image")));
			this.bRecent.Location = new System.Drawing.Point(540, 24);
			this.bRecent.Name = "bRecent";
			this.bRecent.Size = new System.Drawing.Size(12, 20);
			this.bRecent.TabIndex = 4;
			this.bRecent.Click += new System.EventHandler(this.bRecent_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
													   ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(72, 240);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Description:";
			// 
			// picVeldaren
			// 
			this.picVeldaren.Image = ((System.Drawing.Image)(resources.GetObject("picVeldaren.Image")));
			this.picVeldaren.Location = new System.Drawing.Point(340, 8);
			this.picVeldaren.Name = "picVeldaren";
			this.picVeldaren.Size = new System.Drawing.Size(268, 96);
			this.picVeldaren.TabIndex = 7;
			this.picVeldaren.TabStop = false;
			// 
			// SelectFile
			// 
			this.Controls.Add(this.picVeldaren);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.grExist);
			this.Controls.Add(this.grNew);
			this.Controls.Add(this.tDescription);
			this.Controls.Add(this.rbProject);
			this.Controls.Add(this.radioButton1);
			this.Name = "SelectFile";
			this.Size = new System.Drawing.Size(648, 424);
			this.Load += new System.EventHandler(this.SelectFile_Load);
			this.SizeChanged += new System.EventHandler(this.SelectFile_SizeChanged);
			this.grNew.ResumeLayout(false);
			this.grExist.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void radioButton1_CheckedChanged(object sender, System.EventArgs e) {
			grNew.Enabled = true;
			grExist.Enabled = false;
		}

		private void rbProject_CheckedChanged(object sender, System.EventArgs e) {
			grNew.Enabled = false;
			grExist.Enabled = true;
		}

		private void SelectFile_Load(object sender, System.EventArgs e) {}

		private void bChooseNew_Click(object sender, System.EventArgs e) {
			SaveFileDialog SF = new SaveFileDialog();
			SF.CheckPathExists = true;
			SF.DefaultExt = "lnex";
			SF.Filter = "Extractor saves|*.lnex";
			SF.RestoreDirectory = true;
			// A cancelled dialog leaves tNew untouched, so Changed is not raised.
			if(SF.ShowDialog() == DialogResult.OK) tNew.Text = SF.FileName;
		}

		private void bLoadExist_Click(object sender, System.EventArgs e) {
			OpenFileDialog OF = new OpenFileDialog();
			OF.CheckPathExists = true;
			OF.DefaultExt = "lnex";
			OF.Filter = "Extractor saves|*.lnex";
			OF.RestoreDirectory = true;
			if(OF.ShowDialog() == DialogResult.OK) {
				tExist.Text = OF.FileName;
				extractions = TelneBex.SavingEngine.Load(tExist.Text, projSett);
				tDescription.Text = projSett.Description;
			}
		}

		/// <summary>
		/// The offset is relative to bRecent: the menu opens at the button's left edge at any width.
		/// A Y of 24 is the button's top inside its group, which drops the menu just under the
		/// 20-pixel button.
		/// </summary>
		private void bRecent_Click(object sender, System.EventArgs e) { makeMenu().Show(bRecent, new Point(0, bRecent.Location.Y)); }

		private ContextMenu makeMenu() {
			ContextMenu cm = new ContextMenu();
			string[] recent = setts.GetRecent();

			MenuItem mi;
			// Each recent entry is a number, a space, then a full path that may itself contain
			// spaces. Splitting with a limit of 2 keeps the path whole, so "3 C:\saves\my
			// run.lnex" becomes the label "3. my run.lnex".
			foreach(string path in recent) {
				mi = new MenuItem();
				mi.Text = path.Split(new char[] {' '}, 2)[0] + ". " + Path.GetFileName(path.Split(new char[] {' '}, 2)[1]);
				mi.Click += new EventHandler(mi_Click);
				cm.MenuItems.Add(mi);
			}
			return cm;
		}

		private void mi_Click(object sender, EventArgs e) {
			string text = ((MenuItem) sender).Text;
			// Recovers the entry number from the label: "3. my run.lnex" splits to "3.", then "3",
			// then 3.
			int number = int.Parse(text.Split(' ')[0].Replace(".", ""));
			string[] recent = setts.GetRecent();
			foreach(string path in recent) {
				int entryNumber = int.Parse(path.Split(' ')[0]);
				// Only the first entry with a matching number is loaded. If no entry matches, the
				// path, extractions and description stay unchanged.
				if(entryNumber == number) {
					tExist.Text = path.Split(new char[] {' '}, 2)[1];
					extractions = TelneBex.SavingEngine.Load(tExist.Text, projSett);
					tDescription.Text = projSett.Description;
					break;
				}
			}
		}

		/// <summary>
		/// Each offset is measured from the current size, so right edges stay a fixed distance from
		/// the control's edge. For example, at Width 700, tNew becomes 568 wide and bChooseNew sits
		/// at 584.
		/// </summary>
		private void SelectFile_SizeChanged(object sender, System.EventArgs e) {
			picVeldaren.Left = Width - 304;
			tDescription.Width = Width - 76;
			tDescription.Height = Height - 276;
			grNew.Width = Width - 80;
			grExist.Width = Width - 80;
			bChooseNew.Left = Width - 116;
			bRecent.Left = Width - 104;
			bLoadExist.Left = Width - 128;
			tNew.Width = Width - 132;
			tExist.Width = Width - 144;
		}
		
		public bool Changed { get { return changed; } set { changed = value;} }

		private void tNew_TextChanged(object sender, System.EventArgs e) { changed = true; }

		private void tExist_TextChanged(object sender, System.EventArgs e){ changed = true; }
	}
}
