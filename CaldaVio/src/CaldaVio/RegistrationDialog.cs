/*
 * Lets a user paste a registration key, checks it, and registers the product it names. The static
 * ShowDialog fills ct with allowed product codes. RegisterButton_Click decrypts the key's first
 * dash-separated part and matches it by prefix against those codes through findcode. On a match it
 * writes "code" and "product" into ct and closes the form, and ShowDialog then builds a
 * Registration and registers it. When rg is set, the click handler registers through rg instead,
 * and first runs an upgrade check if the decrypted text has a bracketed product after rg.Product.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace CaldaVio
{
	public class RegistrationDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button RegisterButton;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.Button buttonOrder;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// When null, the dialog runs in the ct mode used by the static ShowDialog; when set, Load
		/// pre-fills the key and the click handler registers through it.
		/// </summary>
		public Registrator rg = null;
		public string OrderURL = "http://www.vendor.example/howToOrder.html";
		public bool AskForUpgradeLicense = true;
		private License ls = null;
		private string password = "YOUR_LICENSE_PASSWORD";
		/// <summary>
		/// Holds the allowed codes, each mapped to itself, until a click clears it and possibly
		/// stores the "code" and "product" results.
		/// </summary>
		public Hashtable ct;
		
		public RegistrationDialog()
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
				if(components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.RegisterButton = new System.Windows.Forms.Button();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.buttonOrder = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			this.SuspendLayout();
			// 
			// RegisterButton
			// 
			this.RegisterButton.Enabled = false;
			this.RegisterButton.Location = new System.Drawing.Point(80, 114);
			this.RegisterButton.Name = "RegisterButton";
			this.RegisterButton.Size = new System.Drawing.Size(96, 24);
			this.RegisterButton.TabIndex = 0;
			this.RegisterButton.Text = "Register";
			this.RegisterButton.Click += new System.EventHandler(this.RegisterButton_Click);
			// 
			// txtCode
			// 
			this.txtCode.Location = new System.Drawing.Point(8, 68);
			this.txtCode.Multiline = true;
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new System.Drawing.Size(520, 32);
			this.txtCode.TabIndex = 1;
			this.txtCode.Text = "";
			this.txtCode.TextChanged += new System.EventHandler(this.txtCode_TextChanged);
			// 
			// buttonOrder
			// 
			this.buttonOrder.Location = new System.Drawing.Point(352, 114);
			this.buttonOrder.Name = "buttonOrder";
			this.buttonOrder.Size = new System.Drawing.Size(96, 24);
			this.buttonOrder.TabIndex = 2;
			this.buttonOrder.Text = "Order";
			this.buttonOrder.Click += new System.EventHandler(this.buttonOrder_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(9, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(512, 56);
			this.label1.TabIndex = 3;
			this.label1.Text = "Please pay attention that registration key is your private property that You sh" +
				"ouldn\'t share with anybody. It gives You a right to use the software on single c" +
				"omputer. Permanent use of this key on several computers is a violation of license" +
				" agreement and can lead to cancellation of your right to use the key";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 154);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						   this.statusBarPanel1});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(538, 16);
			this.statusBar1.TabIndex = 4;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel1.Width = 522;
			// 
			// RegistrationDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(538, 170);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonOrder);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.RegisterButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "RegistrationDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "  Registration dialog";
			this.Load += new System.EventHandler(this.RegistrationDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			this.ResumeLayout(false);

		}

		private void txtCode_TextChanged(object sender, System.EventArgs e)
		{
			txtCode.Text=txtCode.Text.Replace("\r","");
			txtCode.Text=txtCode.Text.Replace(" ","");
			txtCode.Text=txtCode.Text.Replace("\t","");
			txtCode.Text=txtCode.Text.Replace("\n","");
			// The button stays disabled until the key passes License.KeyValid; text shorter than 5
			// characters is not checked, so no alert appears while typing begins.
			RegisterButton.Enabled=false;
			if (txtCode.Text.Length<5) return;
			if (!License.KeyValid(txtCode.Text,password.Substring(1,4),password.Substring(9,4)))
			{
				MessageBox.Show("The password is incorrect. Please  select, copy and paste the number "+
					"from registration email using CTRL-C for the copy and CTRL-V for the paste."+
					" Usually the number is 2 lines long.","Alert");
				return;
			}
			RegisterButton.Enabled=true;

		}

		private void buttonOrder_Click(object sender, System.EventArgs e)
		{
			RegistrationDialog.ShellExecute("http://www.vendor.example/howToOrder.html");
		}

		/// <summary>
		/// Opens the given file or URL with the system's default handler; any failure to start is
		/// ignored.
		/// </summary>
		static public void ShellExecute(string fileName)
		{
			try
			{
				System.Diagnostics.Process proc=new System.Diagnostics.Process();
				proc.StartInfo.FileName=fileName;
				proc.Start();
			}
			catch
			{
			}
		}

		static public Registration ShowDialog(string[] AllowedCodes)
		{
			RegistrationDialog rd=new RegistrationDialog ();
			rd.ct=new System.Collections.Hashtable ();
			foreach(string s in AllowedCodes)
			{
				rd.ct[s]=s;
			}


			rd.ShowDialog ();
			// ct is cleared on every click in this mode, so a missing product means no key was
			// matched before the form closed.
			if (rd.ct["product"]==null) return null;
			if (rd.ct.Count>0)
			{
				Registration r=new Registration ((string)(rd.ct["product"]),true );
				if (!r.rg.Register ((string)(rd.ct["code"])))
				{
					MessageBox.Show (r.rg.Explanation ,"Error");
					return null;
				}
				MessageBox.Show ("Your registration finished successfully.","Thank You!");
				return r;
			}
			return null;
		}

		/// <summary>
		/// Returns the leading part of rr that equals a key of ct ignoring case: rr "AbcPro[x]"
		/// with key "abcpro" gives "AbcPro". Keys longer than rr never match, and the table's order
		/// decides the winner when several match.
		/// </summary>
		private string findcode(string rr)
		{
			if (ct==null) return "";
			foreach(string s1 in ct.Keys)
			{
				string s="";
				if (rr.Length>=s1.Length) s=rr.Substring (0,s1.Length);
				if (s.ToLower ()==s1.ToLower ())
				{
					return s;
				}
			}
			return "";
		}
		private void RegisterButton_Click(object sender, System.EventArgs e)
		{
			// Only the text before the first dash is decrypted; it holds the product name,
			// possibly followed by a bracketed earlier product.
			string[] pp=txtCode.Text.Split("-".ToCharArray());
			string _Key1=License.DeCrypt(pp[0],password.Substring(1,4));
			if (rg==null&&ct!=null)
			{
				string rr=findcode (_Key1);
				ct.Clear ();
				if (string.IsNullOrEmpty(rr))
				{
					MessageBox.Show ("Wrong product","Error");
				}
				else
				{
					ct["code"]=txtCode.Text;
					ct["product"]=rr;
					this.Close ();
				}
				return;
			}
			if (_Key1.Length<rg.Product.Length) 
			{
				MessageBox.Show ("Wrong product","Error");
				return;
			}
			// With rg.Product "Pro" and decrypted text "Pro[Lite]", ss becomes "Lite", the earlier
			// product whose license is checked next.
			if (_Key1.Length>rg.Product.Length&&AskForUpgradeLicense&&
				_Key1.Substring (rg.Product.Length,1)=="[")
			{
				string ss=_Key1.Substring (rg.Product.Length+1);
				ss=ss.Substring (0,ss.IndexOf ("]"));
				ls=new License (ss,rg.Project ,false,rg.SeniorProducts ,rg.license.LNXMLHelper );
				// A shareware, non-working or same-key earlier license makes the user enter the
				// previous key in a separate dialog; if the rechecked license still fails,
				// registration stops.
				if (ls.m_shareware ||!ls.CanWork ||
					ls.key==txtCode.Text)
				{
					MessageBox.Show ("This is an upgrade license. You'll be asked for the license key of previous version");
					CaldaVio.Registrator rg1=new Registrator (ls);
					rg1.ShowDialog("UPGRADE LICENSE DIALOG");
					License lss=new License (ss ,rg.Project ,false,rg1.SeniorProducts ,rg1.license.LNXMLHelper);
					if (lss.m_shareware ||!lss.CanWork ||
						lss.key==txtCode.Text)
					{
						if (ls.Explanation .Length>1)
							MessageBox.Show (ls.Explanation );
						return;
					}
				}
			}
			if (!rg.Register (txtCode.Text))
			{
				MessageBox.Show (rg.Explanation ,"Error");
			}
			else
			{
				MessageBox.Show ("Your registration finished successfully.","Thank You!");
			}
			// Closes whether or not Register succeeded.
			this.Close ();
		}

		/// <summary>
		/// Only in rg mode: setting the box's text runs the TextChanged check on the stored key,
		/// and the status bar shows the license explanation.
		/// </summary>
		private void RegistrationDialog_Load(object sender, System.EventArgs e)
		{
			if (rg==null) return;
			License l=new License (rg.Product ,rg.Project ,false,rg.SeniorProducts,rg.license .LNXMLHelper );
			txtCode.Text=l.key ;
			statusBar1.Panels[0].Text=l.Explanation;
		}
	}
}
