using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RecorderEngine;

namespace IERecorder
{
	/// <summary>
	/// Second page of the multiple-run wizard: one column per value the steps ask for, one row
	/// per run. param holds a parameter set (variable name to value) per row; an empty cell
	/// leaves that value as recorded.
	/// </summary>
	public class mParams : System.Windows.Forms.UserControl
	{
		public ArrayList param = new ArrayList();
		private System.Windows.Forms.Label lInfo;
		private System.Windows.Forms.DataGrid datParams;
		private DataTable dt;

		public mParams()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Makes a column for each variable the steps ask for.
		/// </summary>
		public void SetNavigations(ArrayList navigations)
		{
			dt = new DataTable("tabParams");
			foreach(Navigate nav in navigations)
				foreach(string key in nav.Asks.Keys)
					if(!dt.Columns.Contains(key))
						dt.Columns.Add(key, typeof(String));
			lInfo.Text = dt.Columns.Count > 0 ? "One row per run, one column per asked value:"
				: "The steps ask for nothing: edit a step and mark a value Dynamic first.";
			datParams.SetDataBinding(dt, "");
		}

		/// <summary>
		/// Reads the rows into param.
		/// </summary>
		public void ReadParams()
		{
			this.BindingContext[dt].EndCurrentEdit();
			param = new ArrayList();
			foreach(DataRow dr in dt.Rows)
			{
				Hashtable set = new Hashtable();
				foreach(DataColumn dc in dt.Columns)
					if(dr[dc] is string)
						set[dc.ColumnName] = (string)dr[dc];
				param.Add(set);
			}
		}

		private void InitializeComponent()
		{
			this.lInfo = new System.Windows.Forms.Label();
			this.datParams = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.datParams)).BeginInit();
			this.lInfo.Location = new System.Drawing.Point(4, 4);
			this.lInfo.Size = new System.Drawing.Size(392, 20);
			this.datParams.CaptionVisible = false;
			this.datParams.Location = new System.Drawing.Point(4, 26);
			this.datParams.Name = "datParams";
			this.datParams.Size = new System.Drawing.Size(392, 204);
			this.Controls.Add(this.lInfo);
			this.Controls.Add(this.datParams);
			this.Name = "mParams";
			this.Size = new System.Drawing.Size(400, 236);
			((System.ComponentModel.ISupportInitialize)(this.datParams)).EndInit();
		}
	}
}
