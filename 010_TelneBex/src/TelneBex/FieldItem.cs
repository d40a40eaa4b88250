using System;
using UserActionsEngine;

namespace TelneBex
{
	/// <summary>
	/// Summary description for FieldItem.
	/// </summary>

	public class FieldItem
	{
		public enum FieldType
		{
			Text		= 0,
			URL			= 1,
			Other 		= 2
		}

		public enum OtherType
		{
			InnerText		= 0,
			OuterText		= 1,
			InnerHTML 		= 2,
			OuterHTML		= 3
		}
		// name
		public string Name = string.Empty;
		public UserActionsEngine.ElementItem ElItem = null;
		// clear form for popup
		public UserActionsEngine.ElementItem parentRow = null;
		// relative root - row
		public string RelativePath = string.Empty;
		// text, URL, or others
		public FieldType Type = FieldType.Text;
		// if others - inner text or HTML
		public OtherType OthType = OtherType.InnerText;
		// below depends
		public bool BelowDepends = false;
		// as file
		public bool DownloadAsFile = false;
		/// <summary>
		/// Replaces the server module's extension to form the saved file name.
		/// </summary>
		public string FileExtension = "txt";
		// compute by use js
		public bool UseJS = false;
		/// <summary>
		/// Default script body that returns arg without changing it.
		/// </summary>
		public string JSMethod = "// obj  is an identifier HTML node selected for the column\r\n\t\t\t// arg is a string identifier (or array of strings) containing value depending on\r\n\t\t\t// settings defined in \"Type\", \"Extract text from\" and separators if any.\r\n\t\t\treturn arg;";
		// looking for +,/, etc..
		public string[] Separators = null;
		// validation
		public string Validator = string.Empty;
		// subitems if any
		public Separations[] SubItems = null;

		public FieldItem()
		{
		}
	}
}
