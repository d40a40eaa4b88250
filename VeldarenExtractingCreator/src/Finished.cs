using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Last section of the wizard: the project is defined and Save writes it to the file shown.
	/// </summary>
	public class Finished : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lFilename;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Finished()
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
			this.lFilename = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(40, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(568, 48);
			this.label1.TabIndex = 0;
			this.label1.Text = "The extraction project is defined. Press Save to write it to:";
			// 
			// lFilename
			// 
			this.lFilename.Location = new System.Drawing.Point(40, 176);
			this.lFilename.Name = "lFilename";
			this.lFilename.Size = new System.Drawing.Size(568, 40);
			this.lFilename.TabIndex = 1;
			this.lFilename.Text = "";
			// 
			// Finished
			// 
			this.Controls.Add(this.lFilename);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "Finished";
			this.Size = new System.Drawing.Size(648, 424);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The project file the wizard saves to.
		/// </summary>
		public string filename
		{
			get { return lFilename.Text; }
			set { lFilename.Text = value; }
		}
	}
}
