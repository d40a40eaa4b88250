/*
 * Hosts the web browser on the left and the extraction editor on the right, and hands Extract,
 * PrepareExist and Apply straight to the editor. The editor reads the earlier extraction only when
 * playback stops, so PrepareExist is called before Extract.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SHDocVw;
using mshtml;
using UserActionsEngine;
using RecorderEngine;
using OleContInterop;
using IERecorder;



#endregion

namespace TelneBex
{
	/// <summary>
	/// Summary description for TelneBexControl.
	/// </summary>
	public class TelneBexControl : System.Windows.Forms.UserControl
	{
        internal AxSHDocVw.AxWebBrowser axWebBrowser1;
        private LNExtractingMaker lnExtractingMaker1;
        

        
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TelneBexControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // The hosted browser is created with the control's window, so that window is made
            // first. The editor then replays navigations in the browser shown beside it.
            axWebBrowser1.CreateControl();
            lnExtractingMaker1.ConnectWebBrowser((SHDocVw.WebBrowserClass)axWebBrowser1.GetOcx());
		}
        /// <summary>
        /// Replays the navigations and opens the editor on the stop navigation's page.
        /// </summary>
        public void Extract(ArrayList navigations, Navigate stopAt)
        {
            lnExtractingMaker1.ShowPage(navigations, stopAt);
        }
        public void PrepareExist(ExtractingItem exItem)
        {
            lnExtractingMaker1.PrepareExist(exItem);
        }
        /// <summary>
        /// Returns the editor's current selection as a new ExtractingItem.
        /// </summary>
        public ExtractingItem Apply()
        {
            return lnExtractingMaker1.Apply();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TelneBexControl));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.lnExtractingMaker1 = new TelneBex.LNExtractingMaker();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(4, 4);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(476, 392);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // lnExtractingMaker1
            // 
            this.lnExtractingMaker1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(204)));
            this.lnExtractingMaker1.Location = new System.Drawing.Point(484, 4);
            this.lnExtractingMaker1.Name = "lnExtractingMaker1";
            this.lnExtractingMaker1.Size = new System.Drawing.Size(288, 392);
            this.lnExtractingMaker1.TabIndex = 1;
            // 
            // TelneBexControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.lnExtractingMaker1,
                                                                          this.axWebBrowser1});
            this.Name = "TelneBexControl";
            this.Size = new System.Drawing.Size(772, 400);
            this.SizeChanged += new System.EventHandler(this.TelneBexControl_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// The editor keeps its 288-pixel width pinned to the right edge and the browser fills the
        /// rest less margins: at 772x400 the browser is 476x392 and the editor sits at x 484 with
        /// height 392.
        /// </summary>
        private void TelneBexControl_SizeChanged(object sender, System.EventArgs e)
        {
            Size s = this.axWebBrowser1.Size;
            s.Width = this.Width - 296;
            s.Height = this.Height - 8;
            this.axWebBrowser1.Size = s;
            
            s = this.lnExtractingMaker1.Size;
            s.Height = this.Height - 8;
            this.lnExtractingMaker1.Size = s;

            Point p = this.lnExtractingMaker1.Location;
            p.X = this.Width - 288;
            this.lnExtractingMaker1.Location = p;
        }

	}
}
