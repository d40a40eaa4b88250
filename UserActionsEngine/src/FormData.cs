/*
 * Holds a snapshot of HTML form fields as typed items in a FormDataContainer. The container can
 * turn them into a URL-encoded query string and can save and load them as XML.
 * ElementItem.GetChildsFormData fills a container by walking the page tree. When saving, the
 * container creates each "element" node with an empty "type" attribute and lets the item fill it
 * in; when loading, it reads that attribute to choose which item class to rebuild. Radio groups
 * hold their own button items, and SetValue and ResetValues let a caller put stored values back
 * onto the items.
 */
namespace UserActionsEngine
{
	using System;
	using System.Collections;
	using System.Xml;
	using System.Web;

	/// <summary>
	/// Summary description for FormData.
	/// </summary>
	public abstract class FormDataItem
	{
		/// <summary>
		/// The form field name; FindFormDataItem and FindRadioElement compare it with exact,
		/// case-sensitive string equality.
		/// </summary>
		public abstract string Name{get;set;}
		/// <summary>
		/// The URL-encoded "name=value" pair this item adds to the query, or an empty string to add
		/// nothing; DataString skips the empty case.
		/// </summary>
		public abstract string VariableValue{get;}

		/// <summary>
		/// Implementations set the "type" attribute already present on elNode to the tag that
		/// ReadElementsNode switches on, then append their child nodes.
		/// </summary>
		public abstract void FillElementNode(XmlNode elNode, XmlDocument xmDoc);
		public abstract void ReadElementNode(XmlNode elNode);

		public abstract void ResetValues();
		public abstract void SetValue(string data);
	}

	/// <summary>
	/// One checkbox, holding its name, its submitted value and its checked state.
	/// </summary>
	public class FormDataCheckbox : FormDataItem
	{
		/// <summary>
		/// Without a value argument the value defaults to "on".
		/// </summary>
		public FormDataCheckbox(string name, bool check)
		{
			this.name = name;
			this.check = check;
			this.value = "on";
		}

		public FormDataCheckbox(string name, bool check, string value)
		{
			this.name = name;
			this.check = check;
			this.value = value;
		}

		public FormDataCheckbox()
		{
		}

		public override string Name
		{
			get{return name;}
			set{name = value;}
		}

		public string Value
		{
			get{return this.value;}
			set{this.value=value;}
		}

		public bool Checked
		{
			get{return this.check;}
			set{check=value;}
		}

		public override string VariableValue
		{
			get
			{
				// An unchecked box sends nothing, so the browser's default leaves it out of
				// DataString.
				if(!this.Checked)
					return String.Empty;
				else
					return HttpUtility.UrlEncode(name)+"="+HttpUtility.UrlEncode(value);
			}
		}
		
		/// <summary>
		/// Writes name, value and checked children; bool.ToString gives "True" or "False", which
		/// Boolean.Parse in ReadElementNode reads back.
		/// </summary>
		public override void FillElementNode(XmlNode elNode, XmlDocument xmDoc) 
		{
			elNode.Attributes["type"].Value = "checkbox";
			
			XmlNode nameNode = xmDoc.CreateElement("name");
			nameNode.InnerText = this.Name;
			
			XmlNode valueNode = xmDoc.CreateElement("value");
			valueNode.InnerText = this.Value;

			XmlNode checkedNode = xmDoc.CreateElement("checked");
			checkedNode.InnerText = this.Checked.ToString();

			elNode.AppendChild(nameNode);
			elNode.AppendChild(valueNode);
			elNode.AppendChild(checkedNode);
		}

		/// <summary>
		/// Children are matched by tag name in any order and unknown tags are ignored; a missing
		/// tag leaves that field at its default, and checked text that is not a boolean makes
		/// Boolean.Parse throw.
		/// </summary>
		public override void ReadElementNode(XmlNode elNode)
		{
			foreach(XmlNode node in elNode.ChildNodes)
			{
				switch(node.Name)
				{
					case "name":
						this.Name = node.InnerText;
						break;

					case "value":
						this.Value = node.InnerText;
						break;

					case "checked":						
						this.Checked = Boolean.Parse(node.InnerText);
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Does nothing for a checkbox, whose state is set only through SetValue or Checked.
		/// </summary>
		public override void ResetValues()
		{			
		}

		public override void SetValue(string data)
		{
			// An empty string unchecks the box and any other text checks it; the stored value
			// stays the same.
			if(data.Length == 0)
				this.Checked = false;
			else
				this.Checked = true;
		}

		private	string name			= string.Empty;
		private string value		= string.Empty;
		private	bool   check		= false;
	}

	public class FormDataContainer
	{
		public FormDataContainer ()
		{
		}
		
		/// <summary>
		/// Index must lie between 0 and Count-1, or the ArrayList throws.
		/// </summary>
		public FormDataItem this[int idx] 
		{
			get{return (FormDataItem)this.items[idx];}
			set {this.items[idx] = value;}
		}

		public void Add(FormDataItem item)
		{
			this.items.Add(item);
		}

		public void Remove(FormDataItem item)
		{
			this.items.Remove(item);
		}

		public void RemoveAt(int idx)
		{
			this.items.RemoveAt(idx);
		}

		public int Count
		{
			get{return this.items.Count;}
		}

		public string DataString 
		{
			get
			{
				string str = string.Empty;
				// Empty items are skipped so there is no "&&". The leading "&" is removed below,
				// giving "a=1&b=2".
				foreach(FormDataItem item in items)
					if(item.VariableValue.Length>0) str+="&"+item.VariableValue;				
				
				if(str.Length>0)
					return  str.Remove(0,1);
				else
					return str;
			}
		}

		public void FillElementsNode(XmlNode parent, XmlDocument xDoc)
		{
			for(int i=0;i<Count;i++)
			{
				XmlNode el = xDoc.CreateElement("element");
				// The type attribute must exist before FillElementNode, because the items write it
				// through Attributes["type"].
				el.Attributes.Append(xDoc.CreateAttribute("type"));
				this[i].FillElementNode(el, xDoc);
				parent.AppendChild(el);
			}
		}

		/// <summary>
		/// Returns the first radio group with this exact name, or null; ElementItem uses it to
		/// gather same-named radio buttons into one group.
		/// </summary>
		public FormDataRadio FindRadioElement(string name)
		{
			for(int i=0;i<Count;i++)
				if(this[i] is FormDataRadio && ((FormDataRadio)this[i]).Name == name)
					return (FormDataRadio)this[i];
			return null;
		}

		/// <summary>
		/// Returns the first item of any type with this name, so a later item that shares the name
		/// can't be reached through it.
		/// </summary>
		public FormDataItem FindFormDataItem(string name)
		{
			for(int i=0;i<Count;i++)
				if(this[i].Name == name)
					return this[i];
			return null;
		}

		/// <summary>
		/// Read items are appended after any that are already in the container, so the old items
		/// stay.
		/// </summary>
		public void ReadElementsNode(XmlNode parent)
		{
			foreach(XmlNode el in parent.ChildNodes)
			{
				// An element without a type attribute throws here; unknown types are ignored.
				switch(el.Attributes["type"].Value)
				{
					case "regular":
						FormDataRegular fdr = new FormDataRegular();
						fdr.ReadElementNode(el);
						this.Add(fdr);
						break;

					case "radio":
						FormDataRadio fdrad = new FormDataRadio();
						fdrad.ReadElementNode(el);
						this.Add(fdrad);
						break;
				
					case "select":
						FormDataSelect fds = new FormDataSelect();
						fds.ReadElementNode(el);
						this.Add(fds);
						break;

					case "checkbox":
						FormDataCheckbox fdc = new FormDataCheckbox();
						fdc.ReadElementNode(el);
						this.Add(fdc);
						break;

					default:
						break;
				}
			}
		}
		
		public string FormPath
		{
			get{return formPath;}
			set{formPath=value;}
		}
		
		public string FormName
		{
			get{return formName;}
			set{formName=value;}
		}

		/// <summary>
		/// FormDataItem objects in insertion order, which is both the DataString order and the XML
		/// order.
		/// </summary>
		private ArrayList items = new ArrayList();
		/// <summary>
		/// FormPath and FormName are only stored here; neither the XML methods nor DataString use
		/// them.
		/// </summary>
		private string formPath = string.Empty;
		private string formName = string.Empty;
	}

	/// <summary>
	/// One option of a select list: its value and whether it is selected.
	/// </summary>
	public class FormDataOption
	{
		public FormDataOption(string value, bool selected)
		{
			Value = value;
			Selected = selected;
		}

		public FormDataOption()
		{
		}

		/// <summary>
		/// Writes an option node with value and selected children, which are the two tags
		/// ReadXmlElement reads back.
		/// </summary>
		public XmlNode CreateXmlElement(XmlDocument exDoc)
		{
			XmlNode nd = exDoc.CreateElement("option");
			
			XmlNode vl = exDoc.CreateElement("value");
			vl.InnerText = Value;
			XmlNode sl = exDoc.CreateElement("selected");
			sl.InnerText = Selected.ToString();
			
			nd.AppendChild(vl);
			nd.AppendChild(sl);
			
			return nd;
		}

		public void ReadXmlElement(XmlNode elNode)
		{
			foreach(XmlNode node in elNode.ChildNodes)
			{
				switch(node.Name)
				{
					case "value":
						Value = node.InnerText;
						break;

					case "selected":						
						Selected = Boolean.Parse(node.InnerText);
						break;

					default:
						break;
				}
			}
		}

		public string	Value		= string.Empty;
		public bool	Selected	= false;
	}

	/// <summary>
	/// A group of radio buttons sharing one name; it sends at most one value.
	/// </summary>
	public class FormDataRadio : FormDataItem
	{
		public FormDataRadio(string name)
		{
			this.name = name;
		}

		public FormDataRadio()
		{
		}

		public override string Name
		{
			get{return name;}
			set{name = value;}
		}
		
		public FormDataRadioItem this[int idx] 
		{
			get{return (FormDataRadioItem)items[idx];}
			set {items[idx] = value;}
		}

		public void Add(FormDataRadioItem item)
		{
			items.Add(item);
		}

		public void Remove(FormDataRadioItem item)
		{
			items.Remove(item);
		}

		public void RemoveAt(int idx)
		{
			items.RemoveAt(idx);
		}

		public int Count
		{
			get{return items.Count;}
		}

		/// <summary>
		/// Returns the first button whose value matches exactly, or null when none does.
		/// </summary>
		public FormDataRadioItem FindItem (string value)
		{
			for(int i=0;i<this.Count;i++)
				if(value == this[i].Value)
					return this[i];
			return null;
		}

		/// <summary>
		/// Example: group "color" with buttons "red" unchecked and "blue" checked returns
		/// "color=blue".
		/// </summary>
		public override string VariableValue
		{
			get
			{
				// The first checked item wins, and nothing is sent when none is checked.
				for (int i=0; i < this.Count; i++)
				{
					FormDataRadioItem item = this[i];
					if (item.Checked)
						return HttpUtility.UrlEncode(this.Name)+"="+HttpUtility.UrlEncode(item.Value);
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Buttons are written in stored order after the name, so reloading keeps the order that
		/// VariableValue and SetValue depend on.
		/// </summary>
		public override void FillElementNode(XmlNode elNode, XmlDocument xmDoc) 
		{
			elNode.Attributes["type"].Value = "radio";

			XmlNode nameNode = xmDoc.CreateElement("name");
			nameNode.InnerText = this.Name;
			elNode.AppendChild(nameNode);
			
			for (int i=0; i < this.Count; i++)
				elNode.AppendChild(this[i].CreateXmlElement(xmDoc));
		}

		public override void ReadElementNode(XmlNode elNode)
		{
			foreach(XmlNode node in elNode.ChildNodes)
			{
				switch(node.Name)
				{
					case "name":
						this.Name = node.InnerText;
						break;

					// The tag matches what FormDataRadioItem.CreateXmlElement writes, so the round
					// trip holds.
					case "radioitem":
						FormDataRadioItem item = new FormDataRadioItem();
						item.ReadXmlElement(node);
						this.Add(item);
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Unchecks every button; followed by SetValue with a known value, this leaves exactly one
		/// button checked.
		/// </summary>
		public override void ResetValues()
		{
			for (int i=0; i < Count; i++)
				this[i].Checked=false;
		}

		/// <summary>
		/// Only the first item with a matching value is checked, and the others are left unchanged.
		/// Callers wanting a single selection call ResetValues first. An unknown value changes
		/// nothing.
		/// </summary>
		public override void SetValue(string data)
		{
			for (int i=0; i < Count; i++)
				if (this[i].Value == data)
				{
					this[i].Checked = true;
					return;
				}
		}

		private ArrayList items = new ArrayList();
		private	string name = string.Empty;
	}

	/// <summary>
	/// One radio button inside a FormDataRadio; it stores no name because the group supplies it.
	/// </summary>
	public class FormDataRadioItem
	{
		public FormDataRadioItem(bool check, string value)
		{
			this.value = value;
			this.check = check;				
		}

		public FormDataRadioItem()
		{
		}

		public string Value
		{
			get{return value;}
			set{this.value = value;}
		}

		public bool Checked
		{
			get{return check;}
			set{check=value;}
		}

		/// <summary>
		/// Example output: a radioitem node containing value "a" and checked "True".
		/// </summary>
		public XmlNode CreateXmlElement(XmlDocument exDoc)
		{
			XmlNode nd = exDoc.CreateElement("radioitem");
			
			XmlNode vl = exDoc.CreateElement("value");
			vl.InnerText = Value;
			XmlNode ch = exDoc.CreateElement("checked");
			ch.InnerText = Checked.ToString();
			
			nd.AppendChild(vl);
			nd.AppendChild(ch);
			
			return nd;
		}

		public void ReadXmlElement(XmlNode elNode)
		{
			foreach(XmlNode node in elNode.ChildNodes)
			{
				switch(node.Name)
				{
					case "value":
						Value = node.InnerText;
						break;

					case "checked":						
						Checked = Boolean.Parse(node.InnerText);
						break;

					default:
						break;
				}
			}
		}

		private string	value	= string.Empty;
		private bool	check	= false;
	}
}
