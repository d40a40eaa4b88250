using System;
using System.Collections;
using System.Xml;
using UserActionsEngine;

namespace RecorderEngine
{
	/// <summary>
	/// Saves steps to XML and reads them back: a "navigations" element holding one "navigate"
	/// element a step. Projects of the extraction tools hold the same "navigate" elements with
	/// children of their own (convertToXml, convertFromXml).
	/// </summary>
	public class SavingEngine
	{
		public static void Save(string file, ArrayList navigations)
		{
			XmlDocument xDoc = new XmlDocument();
			XmlNode root = xDoc.CreateElement("navigations");
			xDoc.AppendChild(root);
			foreach(Navigate navItem in navigations)
			{
				root.AppendChild(convertToXml(navItem, xDoc));
			}
			// Line breaks (as in headers) are written as character references, so they load back
			// as they were.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.NewLineHandling = NewLineHandling.Entitize;
			using(XmlWriter writer = XmlWriter.Create(file, settings))
			{
				xDoc.Save(writer);
			}
		}

		public static ArrayList Load(string file)
		{
			XmlDocument xDoc = new XmlDocument();
			xDoc.Load(file);
			ArrayList navigations = new ArrayList();
			foreach(XmlNode xNav in xDoc.DocumentElement.ChildNodes)
			{
				if(xNav.Name == "navigate")
				{
					navigations.Add(convertFromXml(xNav));
				}
			}
			return navigations;
		}

		/// <summary>
		/// The "navigate" element of a step (not yet added to the document).
		/// </summary>
		public static XmlNode convertToXml(Navigate navItem, XmlDocument xDoc)
		{
			XmlElement xNav = xDoc.CreateElement("navigate");
			if(navItem is FrameNamedNavigate)
			{
				xNav.SetAttribute("type", "NamedFrame");
				xNav.SetAttribute("frameName", ((FrameNamedNavigate)navItem).FrameName);
			}
			else if(navItem is FramePathNavigate)
			{
				xNav.SetAttribute("type", "PathFrame");
				xNav.SetAttribute("framePath", ((FramePathNavigate)navItem).FramePath);
			}
			else if(navItem is FormNavigate)
			{
				FormNavigate formNav = (FormNavigate)navItem;
				xNav.SetAttribute("type", "Form");
				if(formNav.FormData != null)
				{
					XmlNode xForms = xDoc.CreateElement("forms");
					foreach(FormDataContainer fdc in formNav.FormData)
					{
						XmlElement xForm = xDoc.CreateElement("formdata");
						fdc.FillElementsNode(xForm, xDoc);
						xForm.SetAttribute("FormPath", fdc.FormPath);
						xForm.SetAttribute("FormName", fdc.FormName);
						xForms.AppendChild(xForm);
					}
					xNav.AppendChild(xForms);
				}
				addText(xNav, "elementpath", formNav.ElementPath);
				addText(xNav, "eventtype", formNav.EventType);
			}
			else
			{
				xNav.SetAttribute("type", "Regular");
			}
			addText(xNav, "url", navItem.Url);
			addText(xNav, "cookies", navItem.Cookies);
			addText(xNav, "headers", navItem.Headers);
			addText(xNav, "postData", navItem.PostDataString);
			foreach(string key in navItem.Asks.Keys)
			{
				AskParamItem api = (AskParamItem)navItem.Asks[key];
				XmlElement xAsk = xDoc.CreateElement("ask");
				xAsk.SetAttribute("var", key);
				xAsk.SetAttribute("quest", api.Question);
				xAsk.SetAttribute("onreq", api.OnQuery.ToString());
				xNav.AppendChild(xAsk);
			}
			return xNav;
		}

		/// <summary>
		/// Adds a child holding the text; nothing when the text is null.
		/// </summary>
		private static void addText(XmlNode parent, string name, string text)
		{
			if(text != null)
			{
				XmlNode child = parent.OwnerDocument.CreateElement(name);
				child.InnerText = text;
				parent.AppendChild(child);
			}
		}

		/// <summary>
		/// The step of a "navigate" element; children it does not know are left to the caller.
		/// </summary>
		public static Navigate convertFromXml(XmlNode xNav)
		{
			Navigate navItem;
			switch(xNav.Attributes["type"].Value)
			{
				case "NamedFrame":
					navItem = new FrameNamedNavigate();
					((FrameNamedNavigate)navItem).FrameName = xNav.Attributes["frameName"].Value;
					break;
				case "PathFrame":
					navItem = new FramePathNavigate();
					((FramePathNavigate)navItem).FramePath = xNav.Attributes["framePath"].Value;
					break;
				case "Form":
					navItem = new FormNavigate();
					break;
				default:
					navItem = new RegularNavigate();
					break;
			}
			foreach(XmlNode xChild in xNav.ChildNodes)
			{
				switch(xChild.Name)
				{
					case "forms":
						ArrayList forms = new ArrayList();
						foreach(XmlNode xForm in xChild.ChildNodes)
						{
							if(xForm.Name == "formdata")
							{
								FormDataContainer fdc = new FormDataContainer();
								fdc.ReadElementsNode(xForm);
								fdc.FormPath = xForm.Attributes["FormPath"].Value;
								fdc.FormName = xForm.Attributes["FormName"].Value;
								forms.Add(fdc);
							}
						}
						((FormNavigate)navItem).FormData = (FormDataContainer[])forms.ToArray(typeof(FormDataContainer));
						break;
					case "elementpath":
						((FormNavigate)navItem).ElementPath = xChild.InnerText;
						break;
					case "eventtype":
						((FormNavigate)navItem).EventType = xChild.InnerText;
						break;
					case "url":
						navItem.Url = xChild.InnerText;
						break;
					case "cookies":
						navItem.Cookies = xChild.InnerText;
						break;
					case "headers":
						navItem.Headers = xChild.InnerText;
						break;
					case "postData":
						navItem.PostDataString = xChild.InnerText;
						break;
					case "ask":
						navItem.Asks[xChild.Attributes["var"].Value] = new AskParamItem(xChild.Attributes["quest"].Value, bool.Parse(xChild.Attributes["onreq"].Value));
						break;
				}
			}
			return navItem;
		}
	}
}
