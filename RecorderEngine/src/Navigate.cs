using System;
using System.Collections;
using System.Text;
using UserActionsEngine;

namespace RecorderEngine
{
	/// <summary>
	/// One recorded step. Steps are compared by reference: two steps with the same address are
	/// still different steps.
	/// </summary>
	public abstract class Navigate
	{
		public string Url;
		public string Cookies;
		public string Headers;
		public byte[] PostData;
		/// <summary>
		/// Variable name to AskParamItem: the values asked for at playback.
		/// </summary>
		public Hashtable Asks = new Hashtable();

		/// <summary>
		/// The post data as text, one character a byte (so any bytes come back unchanged); null when
		/// there is none.
		/// </summary>
		public string PostDataString
		{
			get{ return PostData == null ? null : GetString(PostData); }
			set{ PostData = value == null ? null : latin1.GetBytes(value); }
		}

		static readonly Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
		public static string GetString(byte[] data)
		{
			return latin1.GetString(data);
		}
	}

	/// <summary>
	/// A navigation of the top document.
	/// </summary>
	public class RegularNavigate : Navigate
	{
		public RegularNavigate()
		{
		}
		public RegularNavigate(string url)
		{
			Url = url;
		}
	}

	/// <summary>
	/// A navigation of the frame of that name.
	/// </summary>
	public class FrameNamedNavigate : Navigate
	{
		public string FrameName;
		public FrameNamedNavigate()
		{
		}
		public FrameNamedNavigate(string url)
		{
			Url = url;
		}
	}

	/// <summary>
	/// A navigation of an unnamed frame, found by its index path from the top document ("1.0").
	/// </summary>
	public class FramePathNavigate : Navigate
	{
		public string FramePath;
	}

	/// <summary>
	/// A user action on a page element: the element's path, the event to fire and the data of the
	/// forms around it as they were when the action was recorded.
	/// </summary>
	public class FormNavigate : Navigate
	{
		public string ElementPath;
		public string EventType;
		public FormDataContainer[] FormData;
	}
}
