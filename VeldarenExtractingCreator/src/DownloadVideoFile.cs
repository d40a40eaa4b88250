using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace Veldaren.ExtractingCreator
{
	/// <summary>
	/// Panel that downloads a tutorial video with its progress shown, then opens it.
	/// </summary>
	public class DownloadVideoFile : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button bCancel;
		private WebClient client = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DownloadVideoFile()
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
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(328, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "Downloading the tutorial video...";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(12, 64);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(328, 20);
			this.progressBar1.TabIndex = 1;
			// 
			// bCancel
			// 
			this.bCancel.Location = new System.Drawing.Point(136, 100);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(80, 23);
			this.bCancel.TabIndex = 2;
			this.bCancel.Text = "Cancel";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// DownloadVideoFile
			// 
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "DownloadVideoFile";
			this.Size = new System.Drawing.Size(352, 144);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the panel and downloads url to localPath; when it is done the file is opened and
		/// the panel hidden. A failed download is reported and leaves no file.
		/// </summary>
		public void DownloadFile(string url, string localPath)
		{
			if (client != null)
				return;
			progressBar1.Value = 0;
			label1.Text = "Downloading " + url;
			Visible = true;
			BringToFront();

			client = new WebClient();
			client.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e)
			{
				progressBar1.Value = e.ProgressPercentage;
			};
			client.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
			{
				client.Dispose();
				client = null;
				Visible = false;
				if (e.Cancelled || e.Error != null)
				{
					try { System.IO.File.Delete(localPath); } catch {}
					if (e.Error != null)
						MessageBox.Show("The video could not be downloaded: " + e.Error.Message, "error",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
					try { Process.Start(localPath); }
					catch (Exception ex) { MessageBox.Show("The video could not be opened: " + ex.Message, "error",
						MessageBoxButtons.OK, MessageBoxIcon.Error); }
			};
			client.DownloadFileAsync(new Uri(url), localPath);
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			if (client != null)
				client.CancelAsync();
		}
	}
}
