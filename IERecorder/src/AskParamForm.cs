/*
 * Shows a dialog that asks the user for a set of parameter values, one row per parameter, and
 * writes the answers back into the same parameter objects. The constructor lays out a label and an
 * input control for each parameter and stores that control on the parameter's _Control. When Ok is
 * clicked, updateAskParam reads each stored control back into its parameter. Text boxes serve
 * plain parameters and regular form fields, a check box serves check box fields, and a drop-down
 * list serves radio groups and selects.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using RecorderEngine;
using UserActionsEngine;
using System.Windows.Forms;

namespace IERecorder
{
	public class AskParamForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bOk;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set once in the constructor; drawForm and updateAskParam both walk it in the same order.
		/// </summary>
		private AskParam[] askPar = null;
		public AskParamForm( AskParam[] askP)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			askPar = askP;
			// Must follow InitializeComponent, because drawForm moves bOk, which
			// InitializeComponent creates.
			drawForm();
		}
		
		private void drawForm()
		{
			// Top of the current row; it starts at 8 and grows by 28 for each parameter.
			int spacerTop = 8;
			foreach (AskParam ap in askPar)
			{
				Label l = new Label();
				l.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
				l.Location = new System.Drawing.Point(4, spacerTop);
				l.Name = "lQuestion";
				l.Size = new System.Drawing.Size(140, 20);
				l.TabIndex = 0;
				l.TextAlign = ContentAlignment.MiddleCenter;
				l.Text = ap.Question;

				System.Windows.Forms.Control c = null;

				// Any parameter that is not AskParamRegular goes to the else branch, which casts
				// it to AskParamFormData.
				if (ap is AskParamRegular || (ap is AskParamFormData && ((AskParamFormData)ap).ElementItem is FormDataRegular) )
				{
					// text box
					string txt = string.Empty;
					if (ap is AskParamRegular)
					{
						txt = ((AskParamRegular)ap).DefaultValue;
					}
					else
					{
						txt =((FormDataRegular)((AskParamFormData)ap).ElementItem).Value;
					}
					TextBox tb = new TextBox();
					tb.Location = new System.Drawing.Point(160, spacerTop);
					tb.Name = "tValue";
					tb.Size = new System.Drawing.Size(196, 20);
					tb.TabIndex = 1;
					tb.Text = txt;
					c = tb;
				}
				else
				{
					FormDataItem f = ((AskParamFormData)ap).ElementItem;

					if (f is FormDataCheckbox)
					{
						CheckBox cb = new CheckBox();
						cb.CheckAlign = ContentAlignment.MiddleCenter;
						cb.Location = new System.Drawing.Point(160, spacerTop);
						cb.Name = "chValue";
						cb.Size = new System.Drawing.Size(196, 20);
						cb.TabIndex = 4;
						cb.Checked = ((FormDataCheckbox)f).Checked;
						c = cb;
					}
					else if (f is FormDataRadio || f is FormDataSelect)
					{
						ComboBox cb = new ComboBox();
						cb.DropDownStyle = ComboBoxStyle.DropDownList;
						cb.Location = new System.Drawing.Point(160, spacerTop);
						cb.Name = "coValue";
						cb.Size = new System.Drawing.Size(196, 20);
						cb.TabIndex = 3;
						if (f is FormDataRadio)
						{
							FormDataRadio fdr = (FormDataRadio)f;
							for (int i = 0; i < fdr.Count; i++)
							{
								// Options are added in their own order, so the combo index equals
								// the option index, and updateAskParam maps SelectedIndex straight
								// back. If several options are checked, the last one is selected.
								int d = cb.Items.Add( fdr[i].Value );
								if (fdr[i].Checked)
								{
									cb.SelectedIndex = d;
								}
							}
						}
						else
						{
							FormDataSelect fds = (FormDataSelect)f;
							for (int i = 0; i < fds.Count; i++)
							{
								int d = cb.Items.Add( fds[i].Value );
								if (fds[i].Selected)
								{
									cb.SelectedIndex = d;
								}
							}
						}
						c = cb;
					}
				}
				// Lets updateAskParam find this parameter's input control without searching the
				// form.
				ap._Control = c;
				this.Controls.Add(l);
				this.Controls.Add(c);
				spacerTop += 28;

			}
			// Moves Ok below the last row. With two parameters, spacerTop ends at 8 + 2 × 28 = 64,
			// so Ok sits at y 64 and the client height becomes 90.
			this.bOk.Location = new System.Drawing.Point(this.bOk.Location.X,spacerTop);
			this.ClientSize = new System.Drawing.Size(this.ClientSize.Width,spacerTop+26);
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AskParamForm));
			this.bOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// bOk
			// 
			this.bOk.DialogResult = DialogResult.OK;
			this.bOk.Image = ((System.Drawing.Image)(resources.GetObject("bOk.Image")));
			this.bOk.ImageAlign = ContentAlignment.MiddleLeft;
			this.bOk.Location = new System.Drawing.Point(288, 32);
			this.bOk.Name = "bOk";
			this.bOk.Size = new System.Drawing.Size(64, 23);
			this.bOk.TabIndex = 2;
			this.bOk.Text = "Ok";
			this.bOk.Click += new System.EventHandler(this.bOk_Click);
			// 
			// AskParamForm
			// 
			this.AcceptButton = this.bOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(358, 58);
			this.Controls.Add(this.bOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AskParamForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Param";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		private void tValue_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
		}

		private void bOk_Click(object sender, System.EventArgs e)
		{
			// Runs before the form closes, because bOk's DialogResult is OK.
			updateAskParam();
		}

		private void updateAskParam()
		{
			foreach (AskParam ap in askPar)
			{
				if (ap  is AskParamRegular)
				{
					AskParamRegular apr = (AskParamRegular)ap;
					apr.Value = ((TextBox)ap._Control).Text;
				}
				else
				{
					AskParamFormData apr = (AskParamFormData)ap;
					if (apr.ElementItem is FormDataRegular)
					{
						((FormDataRegular)apr.ElementItem).Value = ((TextBox)ap._Control).Text;
					}
					else if (apr.ElementItem is FormDataCheckbox)
					{
						((FormDataCheckbox)apr.ElementItem).Checked = ((CheckBox)ap._Control).Checked ;
					}
					else if (apr.ElementItem is FormDataRadio)
					{
						FormDataRadio fdr = (FormDataRadio)apr.ElementItem;
						// Clears every option first so that at most the chosen one ends up
						// checked. With no selection, SelectedIndex is -1 and nothing is checked.
						fdr.ResetValues();
						int selected = ((ComboBox)ap._Control).SelectedIndex;
						if (selected >= 0)
						{
							fdr[selected].Checked = true;
						}
					}
					else if (apr.ElementItem is FormDataSelect)
					{
						FormDataSelect fds = (FormDataSelect)apr.ElementItem;
						fds.ResetValues();
						int selected = ((ComboBox)ap._Control).SelectedIndex;
						if (selected >= 0)
						{
							fds[selected].Selected = true;
						}
						// Also records the index itself, which is -1 when nothing is selected.
						fds.SelectedIndex = ((ComboBox)ap._Control).SelectedIndex ;
					}
				}
			}
		}
	}
}
