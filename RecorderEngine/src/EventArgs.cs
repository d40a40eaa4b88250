using System;
using UserActionsEngine;

namespace RecorderEngine
{
	public delegate void OnPlayingComplete(object sender, OnPlayingCompleteEventArg e);
	public delegate void OnBeforePlayItem(object sender, OnBeforeItemEventArg e);
	public delegate void OnBeforeAskParam(object sender, AskParam[] askItems);
	public delegate void OnAfterParseDocument(object sender, OnAfterParseDocumentEventArg e);
	public delegate void OnEmptyEvent(object sender);

	/// <summary>
	/// A navigation about to start. Handlers may change every member; the recorder keeps what they
	/// leave, and Cancel goes back to the browser.
	/// </summary>
	public class OnBeforeNavigateEventArg
	{
		public string Url;
		public string FrameName;
		public byte[] PostData;
		public string Cookies;
		public string Headers;
		public bool Cancel;

		public OnBeforeNavigateEventArg(string url, string frameName, byte[] postData, string cookies, string headers, bool cancel, object browser)
		{
			Url = url;
			FrameName = frameName;
			PostData = postData;
			Cookies = cookies;
			Headers = headers;
			Cancel = cancel;
		}
	}

	/// <summary>
	/// A step about to be recorded or played; Cancel skips it.
	/// </summary>
	public class OnBeforeItemEventArg
	{
		public Navigate NavItem;
		public bool Cancel;

		public OnBeforeItemEventArg(Navigate navItem, bool cancel)
		{
			NavItem = navItem;
			Cancel = cancel;
		}
	}

	/// <summary>
	/// Playback reached its end. KillThread false keeps the player waiting for more steps.
	/// </summary>
	public class OnPlayingCompleteEventArg
	{
		public bool KillThread;

		public OnPlayingCompleteEventArg(bool killThread)
		{
			KillThread = killThread;
		}
	}

	/// <summary>
	/// A document loaded while playing the step NavItem, parsed into MainDoc.
	/// </summary>
	public class OnAfterParseDocumentEventArg
	{
		public Navigate NavItem;
		public MainDocument MainDoc;

		public OnAfterParseDocumentEventArg(Navigate navItem, MainDocument mainDoc)
		{
			NavItem = navItem;
			MainDoc = mainDoc;
		}
	}
}
