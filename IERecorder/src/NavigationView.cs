/*
 * Puts a step's fields together into one multi-line text and shows it in a read-only text box; Ok
 * is both the accept and the cancel button, so Enter and Esc both close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RecorderEngine;
using UserActionsEngine;

namespace IERecorder
{
	/// <summary>
	/// Read-only view of one step: its kind, address, frame, headers, cookies, post data, the
	/// values it asks for at playback and, for a form step, the element, event and form fields.
	/// </summary>
	public class NavigationView : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tView;
		private System.Windows.Forms.Button bOk;

		public NavigationView(Navigate navItem)
		{
			InitializeComponent();
			string text = "Step: " + navItem.GetType().Name + "\r\nUrl: " + navItem.Url;
			// The two frame checks are separate; a plain top-document step gets no frame line.
			if(navItem is FrameNamedNavigate)
				text += "\r\nFrame: " + ((FrameNamedNavigate)navItem).FrameName;
			if(navItem is FramePathNavigate)
				text += "\r\nFrame path: " + ((FramePathNavigate)navItem).FramePath;
			// A null header, cookie or post-data value joins as empty text, so its label still
			// shows with nothing after the colon.
			text += "\r\nHeaders: " + navItem.Headers + "\r\nCookies: " + navItem.Cookies + "\r\nPost data: " + navItem.PostDataString;
			foreach(string key in navItem.Asks.Keys)
			{
				AskParamItem api = (AskParamItem)navItem.Asks[key];
				// Asks appear in the Hashtable's key order, which can differ from the order the
				// values were added.
				text += "\r\nAsk " + key + ": " + api.Question + (api.OnQuery ? " (when the step plays)" : "");
			}
			if(navItem is FormNavigate)
			{
				FormNavigate fn = (FormNavigate)navItem;
				text += "\r\nElement: " + fn.ElementPath + "\r\nEvent: " + fn.EventType;
				// A form step without form data shows only its element and event.
				if(fn.FormData != null)
					foreach(FormDataContainer fdc in fn.FormData)
						text += "\r\nForm " + fdc.FormName + ": " + fdc.DataString;
			}
			tView.Text = text;
		}

		private void InitializeComponent()
		{
			this.tView = new System.Windows.Forms.TextBox();
			this.bOk = new System.Windows.Forms.Button();
			this.tView.Multiline = true;
			this.tView.ReadOnly = true;
			this.tView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tView.WordWrap = false;
			this.tView.Location = new System.Drawing.Point(4, 4);
			this.tView.Size = new System.Drawing.Size(476, 200);
			this.tView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOk.Location = new System.Drawing.Point(416, 208);
			this.bOk.Size = new System.Drawing.Size(64, 23);
			this.bOk.Text = "Ok";
			this.bOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.AcceptButton = this.bOk;
			this.CancelButton = this.bOk;
			this.bOk.TabIndex = 0;
			this.tView.TabIndex = 1;
			this.ClientSize = new System.Drawing.Size(484, 236);
			this.Controls.Add(this.tView);
			this.Controls.Add(this.bOk);
			this.Name = "NavigationView";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Navigation";
		}
	}
}
