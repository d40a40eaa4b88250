/*
 * Fixed dialog asking what percent of likeness records must share to count as search results; the
 * spin box starts at 70.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelneBex
{
  public class definePercent : Form
  {
    private Label lDescription;
    /// <summary>
    /// Internal so the caller can read the chosen value after Ok.
    /// </summary>
    internal NumericUpDown nPercents;
    private Button bOk;

    private Container components = null;

    public definePercent()
    {
      InitializeComponent();
    }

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
    private void InitializeComponent()
    {
      this.lDescription = new System.Windows.Forms.Label();
      this.nPercents = new System.Windows.Forms.NumericUpDown();
      this.bOk = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.nPercents)).BeginInit();
      this.SuspendLayout();
      // 
      // lDescription
      // 
      this.lDescription.Location = new System.Drawing.Point(20, 4);
      this.lDescription.Name = "lDescription";
      this.lDescription.Size = new System.Drawing.Size(260, 80);
      this.lDescription.TabIndex = 0;
      this.lDescription.Text = @"Some search records can be highlighted or contain images or/and additional information that differ them from other search results. The number below tells parser what % of likeness it should use to determinate right search results. By increasing the number You increase strictness of comparison.";
      // 
      // nPercents
      // 
      this.nPercents.Location = new System.Drawing.Point(112, 92);
      this.nPercents.Name = "nPercents";
      this.nPercents.Size = new System.Drawing.Size(72, 20);
      this.nPercents.TabIndex = 1;
      this.nPercents.Value = new System.Decimal(new int[] {
                                                            70,
                                                            0,
                                                            0,
                                                            0});
      // 
      // bOk
      // 
      this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.bOk.Location = new System.Drawing.Point(108, 124);
      this.bOk.Name = "bOk";
      this.bOk.Size = new System.Drawing.Size(80, 23);
      this.bOk.TabIndex = 2;
      this.bOk.Text = "Ok";
      // 
      // definePercent
      // 
      this.AcceptButton = this.bOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 154);
      this.Controls.Add(this.bOk);
      this.Controls.Add(this.nPercents);
      this.Controls.Add(this.lDescription);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "definePercent";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Define % of likeness between records";
      ((System.ComponentModel.ISupportInitialize)(this.nPercents)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

  }
}
