/*
 * Dialog that sets up how one column's value is read from a selected page element: its name,
 * whether it is taken as text, a link or another element property, the separators that split it,
 * and an optional script. Either SetElementItem overload must run before the form is shown,
 * because it creates the working FieldItem that the handlers read and write. Handlers store each
 * change into that copy at once. The combo handlers then call redrawItem, which pushes the copy
 * back into the controls and rebuilds the preview through logic.GetTextPreview. That preview text
 * is also the input for the script test and the separation dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SHDocVw;
using mshtml;
using UserActionsEngine;

namespace TelneBex
{
  /// <summary>
  /// Edits a working copy of a column, fi. FldItem is set to that copy only when OK is clicked.
  /// Cancel leaves FldItem untouched.
  /// </summary>
  public class LNColumnEditor : Form
  {
    private Label label1;
    private TextBox tName;
    private Label label2;
    private ComboBox cmType;
    private Label label3;
    private ComboBox cmOther;
    private Label label4;
    private TextBox tPreview;
    private Button bOk;
    private Button bCancel;
    /// <summary>
    /// Working copy edited by every handler. It is null until a SetElementItem overload assigns it.
    /// </summary>
    private FieldItem fi;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private Label label5;
    private Label label6;
    private TextBox tSeparator;
    private TextBox tValidator;
    private Button bAdd;
    private Button bRemove;
    private ListBox lSeparators;
    private TextBox tJS;
    private CheckBox chJS;
    private Button bJS;
    /// <summary>
    /// Read by the caller after the dialog closes with OK.
    /// </summary>
    public FieldItem FldItem;

    /// <summary>
    /// Stored only by the element-based overload. The field-based overload leaves it null.
    /// </summary>
    private ElementItem elItem = null;
    private Button bDefineSeparation;
    private SHDocVw.WebBrowser webAgent;

    private Container components = null;

    public LNColumnEditor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// New column: the type starts as URL when a link is found for the element, otherwise Text.
    /// FldItem stays null until OK.
    /// </summary>
    public void SetElementItem( ElementItem elItem, SHDocVw.WebBrowser webAgent )
    {
      this.elItem = elItem;
      this.webAgent = webAgent;
      // Only whether a link element is found matters here, not the element itself.
      ElementItem url = logic.FindUrl( this.elItem );
      fi = new FieldItem();
      if( url != null )
        fi.Type = FieldItem.FieldType.URL;
      else
        fi.Type = FieldItem.FieldType.Text;
      fi.ElItem = this.elItem;
      // The combos start with no selection, so this first redraw changes each index it sets. That
      // fires cmType_SelectedIndexChanged, which sets cmOther.Enabled to match the type.
      redrawItem();
    }

    /// <summary>
    /// Every field is copied, and the copy replaces FldItem on OK. Separators and SubItems are
    /// shared, but Add, Remove and the separation dialog assign new arrays, so the originals are
    /// never changed.
    /// </summary>
    public void SetElementItem( FieldItem fi, SHDocVw.WebBrowser webAgent )
    {
      FldItem = fi;
      this.webAgent = webAgent;
      this.fi = new FieldItem();
      this.fi.ElItem       = FldItem.ElItem;
      this.fi.Name         = FldItem.Name;
      this.fi.OthType      = FldItem.OthType;
      this.fi.RelativePath = FldItem.RelativePath;
      this.fi.Type         = FldItem.Type;
      this.fi.parentRow    = FldItem.parentRow;
      this.fi.JSMethod     = FldItem.JSMethod;
      // The copy starts out sharing the original separator array until a handler replaces it.
      this.fi.Separators   = FldItem.Separators;
      this.fi.UseJS        = FldItem.UseJS;
      this.fi.Validator    = FldItem.Validator;
      this.fi.SubItems     = FldItem.SubItems;
      this.fi.BelowDepends = FldItem.BelowDepends;
      this.fi.DownloadAsFile = FldItem.DownloadAsFile;
      this.fi.FileExtension = FldItem.FileExtension;
      redrawItem();
    }

    private void redrawItem()
    {
      // Combo index order must match the designer item lists. Setting the same index again raises
      // no change event, so this cannot call itself forever.
      switch( fi.Type )
      {
        case FieldItem.FieldType.Text:
          cmType.SelectedIndex = 0;
          break;

        case FieldItem.FieldType.URL:
          cmType.SelectedIndex = 1;
          break;

        case FieldItem.FieldType.Other:
          cmType.SelectedIndex = 2;
          break;
      }

      switch( fi.OthType )
      {
        case FieldItem.OtherType.InnerText:
          cmOther.SelectedIndex = 0;
          break;

        case FieldItem.OtherType.OuterText:
          cmOther.SelectedIndex = 1;
          break;

        case FieldItem.OtherType.InnerHTML:
          cmOther.SelectedIndex = 2;
          break;

        case FieldItem.OtherType.OuterHTML:
          cmOther.SelectedIndex = 3;
          break;
      }

      // Filled only while the box is empty, so redraws after combo changes keep a typed name.
      if( tName.Text == string.Empty )
        tName.Text = fi.Name;

      // Cleared and refilled so the list mirrors fi.Separators. A selection made before the redraw
      // is lost.
      lSeparators.Items.Clear();
      if( fi.Separators != null && fi.Separators.Length > 0 )
        foreach( string s in fi.Separators )
          lSeparators.Items.Add( s );

      // The validator box is hidden, but this round trip through tValidator_TextChanged keeps a
      // stored validator on the copy.
      tValidator.Text = fi.Validator;
      // Replaces the designer's sample script with the field's stored script on every redraw.
      tJS.Text = fi.JSMethod;
      // Raises chJS_CheckedChanged only when the value changes. That handler enables or disables
      // the script editor and its run button.
      chJS.Checked = fi.UseJS;
      // Rebuilt from the copy's current type, extraction mode and separators. The script test and
      // the separation dialog read this text.
      tPreview.Text = logic.GetTextPreview( fi );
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
      this.label1 = new System.Windows.Forms.Label();
      this.tName = new System.Windows.Forms.TextBox();
      this.cmType = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.cmOther = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.tPreview = new System.Windows.Forms.TextBox();
      this.bOk = new System.Windows.Forms.Button();
      this.bCancel = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.bDefineSeparation = new System.Windows.Forms.Button();
      this.lSeparators = new System.Windows.Forms.ListBox();
      this.bAdd = new System.Windows.Forms.Button();
      this.tSeparator = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.tValidator = new System.Windows.Forms.TextBox();
      this.bRemove = new System.Windows.Forms.Button();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.bJS = new System.Windows.Forms.Button();
      this.chJS = new System.Windows.Forms.CheckBox();
      this.tJS = new System.Windows.Forms.TextBox();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(164, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Name of column/field:";
      // 
      // tName
      // 
      this.tName.Location = new System.Drawing.Point(192, 4);
      this.tName.Name = "tName";
      this.tName.Size = new System.Drawing.Size(212, 20);
      this.tName.TabIndex = 1;
      this.tName.Text = "";
      this.tName.TextChanged += new System.EventHandler(this.tName_TextChanged);
      // 
      // cmType
      // 
      this.cmType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmType.Items.AddRange(new object[] {
                                                "Text",
                                                "URL",
                                                "Other"});
      this.cmType.Location = new System.Drawing.Point(192, 32);
      this.cmType.Name = "cmType";
      this.cmType.Size = new System.Drawing.Size(212, 21);
      this.cmType.TabIndex = 2;
      this.cmType.SelectedIndexChanged += new System.EventHandler(this.cmType_SelectedIndexChanged);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(8, 36);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(164, 16);
      this.label2.TabIndex = 0;
      this.label2.Text = "Type:";
      // 
      // cmOther
      // 
      this.cmOther.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmOther.Enabled = false;
      this.cmOther.Items.AddRange(new object[] {
                                                 "InnerText",
                                                 "OuterText",
                                                 "InnerHTML",
                                                 "OuterHTML"});
      this.cmOther.Location = new System.Drawing.Point(192, 60);
      this.cmOther.Name = "cmOther";
      this.cmOther.Size = new System.Drawing.Size(212, 21);
      this.cmOther.TabIndex = 2;
      this.cmOther.SelectedIndexChanged += new System.EventHandler(this.cmOther_SelectedIndexChanged);
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(8, 64);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(164, 16);
      this.label3.TabIndex = 0;
      this.label3.Text = "Extract text from:";
      // 
      // label4
      // 
      this.label4.Location = new System.Drawing.Point(8, 92);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(164, 16);
      this.label4.TabIndex = 0;
      this.label4.Text = "Preview:";
      // 
      // tPreview
      // 
      this.tPreview.Location = new System.Drawing.Point(8, 116);
      this.tPreview.Multiline = true;
      this.tPreview.Name = "tPreview";
      this.tPreview.Size = new System.Drawing.Size(396, 84);
      this.tPreview.TabIndex = 3;
      this.tPreview.Text = "";
      // 
      // bOk
      // 
      this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.bOk.Enabled = false;
      this.bOk.Location = new System.Drawing.Point(244, 356);
      this.bOk.Name = "bOk";
      this.bOk.Size = new System.Drawing.Size(75, 20);
      this.bOk.TabIndex = 4;
      this.bOk.Text = "Ok";
      this.bOk.Click += new System.EventHandler(this.bOk_Click);
      // 
      // bCancel
      // 
      this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.bCancel.Location = new System.Drawing.Point(328, 356);
      this.bCancel.Name = "bCancel";
      this.bCancel.Size = new System.Drawing.Size(75, 20);
      this.bCancel.TabIndex = 4;
      this.bCancel.Text = "Cancel";
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Location = new System.Drawing.Point(8, 204);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(396, 148);
      this.tabControl1.TabIndex = 5;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.bDefineSeparation);
      this.tabPage1.Controls.Add(this.lSeparators);
      this.tabPage1.Controls.Add(this.bAdd);
      this.tabPage1.Controls.Add(this.tSeparator);
      this.tabPage1.Controls.Add(this.label5);
      this.tabPage1.Controls.Add(this.label6);
      this.tabPage1.Controls.Add(this.tValidator);
      this.tabPage1.Controls.Add(this.bRemove);
      this.tabPage1.Location = new System.Drawing.Point(4, 22);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Size = new System.Drawing.Size(388, 122);
      this.tabPage1.TabIndex = 0;
      this.tabPage1.Text = "Separators";
      // 
      // bDefineSeparation
      // 
      this.bDefineSeparation.Location = new System.Drawing.Point(184, 92);
      this.bDefineSeparation.Name = "bDefineSeparation";
      this.bDefineSeparation.Size = new System.Drawing.Size(116, 20);
      this.bDefineSeparation.TabIndex = 4;
      this.bDefineSeparation.Text = "Define Separation";
      this.bDefineSeparation.Click += new System.EventHandler(this.bDefineSeparation_Click);
      // 
      // lSeparators
      // 
      this.lSeparators.Location = new System.Drawing.Point(308, 4);
      this.lSeparators.Name = "lSeparators";
      this.lSeparators.Size = new System.Drawing.Size(76, 108);
      this.lSeparators.TabIndex = 3;
      // 
      // bAdd
      // 
      this.bAdd.Location = new System.Drawing.Point(176, 20);
      this.bAdd.Name = "bAdd";
      this.bAdd.Size = new System.Drawing.Size(60, 20);
      this.bAdd.TabIndex = 2;
      this.bAdd.Text = "Add";
      this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
      // 
      // tSeparator
      // 
      this.tSeparator.Location = new System.Drawing.Point(84, 20);
      this.tSeparator.Name = "tSeparator";
      this.tSeparator.Size = new System.Drawing.Size(60, 20);
      this.tSeparator.TabIndex = 1;
      this.tSeparator.Text = "";
      // 
      // label5
      // 
      this.label5.Location = new System.Drawing.Point(4, 24);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(72, 16);
      this.label5.TabIndex = 0;
      this.label5.Text = "Separator:";
      // 
      // label6
      // 
      this.label6.Location = new System.Drawing.Point(4, 60);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(72, 16);
      this.label6.TabIndex = 0;
      this.label6.Text = "Validator:";
      this.label6.Visible = false;
      // 
      // tValidator
      // 
      this.tValidator.Location = new System.Drawing.Point(84, 56);
      this.tValidator.Name = "tValidator";
      this.tValidator.Size = new System.Drawing.Size(216, 20);
      this.tValidator.TabIndex = 1;
      this.tValidator.Text = "";
      this.tValidator.Visible = false;
      this.tValidator.TextChanged += new System.EventHandler(this.tValidator_TextChanged);
      // 
      // bRemove
      // 
      this.bRemove.Location = new System.Drawing.Point(240, 20);
      this.bRemove.Name = "bRemove";
      this.bRemove.Size = new System.Drawing.Size(60, 20);
      this.bRemove.TabIndex = 2;
      this.bRemove.Text = "Remove";
      this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.bJS);
      this.tabPage2.Controls.Add(this.chJS);
      this.tabPage2.Controls.Add(this.tJS);
      this.tabPage2.Location = new System.Drawing.Point(4, 22);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.Size = new System.Drawing.Size(388, 122);
      this.tabPage2.TabIndex = 1;
      this.tabPage2.Text = "Java Script";
      // 
      // bJS
      // 
      this.bJS.Enabled = false;
      this.bJS.Location = new System.Drawing.Point(276, 96);
      this.bJS.Name = "bJS";
      this.bJS.Size = new System.Drawing.Size(108, 23);
      this.bJS.TabIndex = 2;
      this.bJS.Text = "Run and Preview";
      this.bJS.Click += new System.EventHandler(this.bJS_Click);
      // 
      // chJS
      // 
      this.chJS.Location = new System.Drawing.Point(8, 100);
      this.chJS.Name = "chJS";
      this.chJS.Size = new System.Drawing.Size(104, 20);
      this.chJS.TabIndex = 1;
      this.chJS.Text = "Use JavaScript";
      this.chJS.CheckedChanged += new System.EventHandler(this.chJS_CheckedChanged);
      // 
      // tJS
      // 
      this.tJS.AcceptsReturn = true;
      this.tJS.AcceptsTab = true;
      this.tJS.Enabled = false;
      this.tJS.Location = new System.Drawing.Point(4, 4);
      this.tJS.Multiline = true;
      this.tJS.Name = "tJS";
      this.tJS.Size = new System.Drawing.Size(380, 88);
      this.tJS.TabIndex = 0;
      this.tJS.Text = "// obj  is an identifier HTML node selected for the column\r\n// arg is a string id" +
        "entifier (or array of strings) containing value depending on\r\n// settings defin" +
        "ed in \"Type\", \"Extract text from\" and separators if any.\r\nreturn arg;";
      this.tJS.TextChanged += new System.EventHandler(this.tJS_TextChanged);
      // 
      // LNColumnEditor
      // 
      this.AcceptButton = this.bOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.bCancel;
      this.ClientSize = new System.Drawing.Size(406, 378);
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.bOk);
      this.Controls.Add(this.tPreview);
      this.Controls.Add(this.tName);
      this.Controls.Add(this.cmType);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.cmOther);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.bCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "LNColumnEditor";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Specify column data";
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

    /// <summary>
    /// Case numbers follow the items Text, URL, Other. Extract text from is only enabled for Other.
    /// </summary>
    private void cmType_SelectedIndexChanged(object sender, EventArgs e)
    {
      switch( cmType.SelectedIndex )
      {
        case 0: fi.Type = FieldItem.FieldType.Text;
          cmOther.Enabled = false;
          break;
        case 1: fi.Type = FieldItem.FieldType.URL;
          cmOther.Enabled = false;
          break;
        case 2: fi.Type = FieldItem.FieldType.Other;
          cmOther.Enabled = true;
          break;
      }

      // Recomputes the preview for the new type and syncs cmOther's selection with fi.OthType.
      redrawItem();
    }

    private void cmOther_SelectedIndexChanged(object sender, EventArgs e)
    {
      // redrawItem sets this index even while the combo is disabled, so this handler also runs for
      // Text and URL fields.
      switch( cmOther.SelectedIndex )
      {
        case 0: fi.OthType = FieldItem.OtherType.InnerText;
          break;
        case 1: fi.OthType = FieldItem.OtherType.OuterText;
          break;
        case 2: fi.OthType = FieldItem.OtherType.InnerHTML;
          break;
        case 3: fi.OthType = FieldItem.OtherType.OuterHTML;
          break;
      }

      redrawItem();
    }

    /// <summary>
    /// Runs before the dialog closes with OK. The name is taken from the box only at this point.
    /// </summary>
    private void bOk_Click(object sender, EventArgs e)
    {
      // FldItem now refers to the working copy, so the object first passed in is left as it was.
      FldItem = fi;
      FldItem.Name = tName.Text;
    }

    /// <summary>
    /// OK needs a non-empty name. The designer starts it disabled.
    /// </summary>
    private void tName_TextChanged(object sender, EventArgs e)
    {
      if( tName.Text == string.Empty )
        bOk.Enabled = false;
      else
        bOk.Enabled = true;
    }

    /// <summary>
    /// The script runs on the current preview text, not on freshly extracted data.
    /// </summary>
    private void bJS_Click(object sender, EventArgs e)
    {
      // The returned text is only displayed. This handler stores nothing on the field.
      MessageBox.Show( logic.PerformJS( fi, tPreview.Text, this ) );
    }

    private void chJS_CheckedChanged(object sender, EventArgs e)
    {
      tJS.Enabled = chJS.Checked;
      bJS.Enabled = chJS.Checked;
      // Kept in step with the checkbox so redrawItem restores the same state.
      fi.UseJS = chJS.Checked;
    }

    private void tJS_TextChanged(object sender, EventArgs e)
    {
      // Stored on every keystroke. Cancel discards it with the rest of the copy.
      fi.JSMethod = tJS.Text;
    }

    /// <summary>
    /// The array is rebuilt in list order. Empty and duplicate separators are accepted.
    /// </summary>
    private void bAdd_Click(object sender, EventArgs e)
    {
      // The input box is not cleared afterwards. For example, with the list holding "," and ";",
      // adding "|" builds a new three-item array. The array the field was sharing is left
      // unchanged. No redraw follows, so the preview keeps its old text.
      lSeparators.Items.Add( tSeparator.Text );
      fi.Separators = new string[ lSeparators.Items.Count ];
      for( int i = 0; i < lSeparators.Items.Count; i++ )
        fi.Separators[i] = (string)lSeparators.Items[i];
    }

    private void bRemove_Click(object sender, EventArgs e)
    {
      // Does nothing when no item is selected. With duplicates, the first equal entry is removed.
      if( lSeparators.SelectedItem != null )
      {
        lSeparators.Items.Remove( lSeparators.SelectedItem );
        // Removing the last entry leaves an empty array rather than null. redrawItem's check
        // handles both.
        fi.Separators = new string[ lSeparators.Items.Count ];
        for( int i = 0; i < lSeparators.Items.Count; i++ )
          fi.Separators[i] = (string)lSeparators.Items[i];
      }
    }

    private void tValidator_TextChanged(object sender, EventArgs e)
    {
      fi.Validator = tValidator.Text;
    }

    private void bDefineSeparation_Click(object sender, EventArgs e)
    {
      // Opens only when at least one separator exists. Its dialog result is ignored.
      if( lSeparators.Items.Count > 0 )
      {
        LNSeparators ls = new LNSeparators();
        // Receives the working copy and the current preview text, so changes made in that dialog
        // land on the copy and are discarded on Cancel.
        ls.SetField( fi, tPreview.Text );
        ls.ShowDialog();
        // A form shown with ShowDialog is not disposed when it closes, so it is disposed here. The
        // separator list is not redrawn afterwards.
        ls.Dispose();
      }
    }
  }
}
