using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using RecorderEngine;
using UserActionsEngine;

namespace IERecorder
{
	/// <summary>
	/// Dialog that edits a form step: one row per recorded form field with its value, and whether
	/// it is asked at playback (its question, and whether it is asked when the step plays). The
	/// edits are written back only when Ok is clicked, as NavEditorCons does for address steps.
	/// </summary>
	public class NavEditorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGrid datForm;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.Button bCancel;
		internal FormNavigate navItem;
		private DataTable dt = new DataTable("tabForm");
		/// <summary>
		/// The field shown in each row, in row order.
		/// </summary>
		private ArrayList items = new ArrayList();

		public NavEditorForm(FormNavigate navItem)
		{
			InitializeComponent();
			this.navItem = navItem;
			// Columns in the order NavEditorCons uses: var, val, varAsk, valAsk, onreq.
			dt.Columns.Add("var", typeof(String));
			dt.Columns.Add("val", typeof(String));
			dt.Columns.Add("varAsk", typeof(Boolean));
			dt.Columns.Add("valAsk", typeof(String));
			dt.Columns.Add("onreq", typeof(Boolean));
			if(navItem.FormData != null)
				foreach(FormDataContainer fdc in navItem.FormData)
					for(int i = 0; i < fdc.Count; i++)
					{
						AskParamItem api = (AskParamItem)navItem.Asks[fdc[i].Name];
						dt.Rows.Add(new object[]{fdc[i].Name, FieldValue(fdc[i]), api != null,
							api != null ? api.Question : String.Empty, api != null && api.OnQuery});
						items.Add(fdc[i]);
					}
			dt.DefaultView.AllowNew = false;
			dt.DefaultView.AllowDelete = false;
			datForm.SetDataBinding(dt.DefaultView, "");
		}

		/// <summary>
		/// The field's value as it is sent: the text, the checked box's or radio's value, the
		/// selected options' values joined by commas.
		/// </summary>
		private static string FieldValue(FormDataItem fdi)
		{
			string val = HttpUtility.ParseQueryString(fdi.VariableValue)[fdi.Name];
			return val == null ? String.Empty : val;
		}

		private void bOk_Click(object sender, System.EventArgs e)
		{
			for(int i = 0; i < items.Count; i++)
			{
				FormDataItem fdi = (FormDataItem)items[i];
				DataRow dr = dt.Rows[i];
				string val = Convert.ToString(dr["val"]);
				if(val != FieldValue(fdi))
				{
					fdi.ResetValues();
					fdi.SetValue(val);
				}
				if(dr["varAsk"] is bool && (bool)dr["varAsk"])
					navItem.Asks[fdi.Name] = new AskParamItem(Convert.ToString(dr["valAsk"]), dr["onreq"] is bool && (bool)dr["onreq"]);
				else
					navItem.Asks.Remove(fdi.Name);
			}
		}

		private void InitializeComponent()
		{
			this.datForm = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.bOk = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.datForm)).BeginInit();
			this.SuspendLayout();
			this.dataGridTableStyle1.MappingName = "tabForm";
			this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
				Column(new DataGridTextBoxColumn(), "Variable", "var", 130),
				Column(new DataGridTextBoxColumn(), "Value", "val", 150),
				Column(new DataGridBoolColumn(), "Dynamic", "varAsk", 50),
				Column(new DataGridTextBoxColumn(), "Question", "valAsk", 130),
				Column(new DataGridBoolColumn(), "OnReq", "onreq", 50)});
			this.dataGridTableStyle1.GridColumnStyles[0].ReadOnly = true;
			this.datForm.CaptionVisible = false;
			this.datForm.Location = new System.Drawing.Point(4, 4);
			this.datForm.Name = "datForm";
			this.datForm.Size = new System.Drawing.Size(574, 280);
			this.datForm.TableStyles.Add(this.dataGridTableStyle1);
			this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOk.Location = new System.Drawing.Point(446, 290);
			this.bOk.Name = "bOk";
			this.bOk.Size = new System.Drawing.Size(64, 23);
			this.bOk.Text = "Ok";
			this.bOk.Click += new System.EventHandler(this.bOk_Click);
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(514, 290);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(64, 23);
			this.bCancel.Text = "Cancel";
			this.AcceptButton = this.bOk;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(582, 318);
			this.Controls.Add(this.datForm);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "NavEditorForm";
			this.ShowInTaskbar = false;
			this.Text = "Form Navigation Editor";
			((System.ComponentModel.ISupportInitialize)(this.datForm)).EndInit();
			this.ResumeLayout(false);
		}

		private static DataGridColumnStyle Column(DataGridColumnStyle col, string header, string mapping, int width)
		{
			col.HeaderText = header;
			col.MappingName = mapping;
			col.Width = width;
			if(col is DataGridBoolColumn)
				((DataGridBoolColumn)col).AllowNull = false;
			return col;
		}
	}
}
