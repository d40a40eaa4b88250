using System;
using System.Xml;

namespace LNXMLHelper
{
	/// <summary>
	/// The XML store that holds the licence file: root element LMXMLsclib, a key path "a/b/c" is
	/// nested elements, and a key's value sits in its attribute DATA. The downloader thread writes
	/// to it too, so every call locks.
	/// </summary>
	public class LNXMLHelper
	{
		private XmlDocument doc = new XmlDocument();
		private string file = null;

		public LNXMLHelper()
		{
			doc.AppendChild(doc.CreateElement("LMXMLsclib"));
		}

		/// <summary>
		/// The file the store is kept in; setting it loads the file.
		/// </summary>
		public string useFile
		{
			get{ return file;}
			set
			{
				lock(this)
				{
					XmlDocument d = new XmlDocument();
					d.Load(value);
					doc = d;
					file = value;
				}
			}
		}

		public void SaveToFile(string fileName)
		{
			lock(this)
			{
				file = fileName;
				doc.Save(fileName);
			}
		}

		public void SaveToFile()
		{
			SaveToFile(file);
		}

		private XmlElement Find(string path, bool create)
		{
			XmlElement el = doc.DocumentElement;
			foreach(string name in path.Split('/'))
			{
				XmlElement child = el[name];
				if( child==null)
				{
					if( !create) return null;
					child = (XmlElement)el.AppendChild(doc.CreateElement(name));
				}
				el = child;
			}
			return el;
		}

		public bool KeyExists(string path)
		{
			lock(this) return Find(path, false)!=null;
		}

		public string GetKey(string path)
		{
			lock(this)
			{
				XmlElement el = Find(path, false);
				return el==null ? null : el.GetAttribute("DATA");
			}
		}

		/// <summary>
		/// Sets the value of the key at path, making the key where it is missing; a null name is
		/// the key's own value (DATA).
		/// </summary>
		public void PutKey(string path, string name, string value)
		{
			lock(this) Find(path, true).SetAttribute(name==null ? "DATA" : name, value);
		}

		/// <summary>
		/// Removes the key at path with all the keys under it.
		/// </summary>
		public void DelKey(string path)
		{
			lock(this)
			{
				XmlElement el = Find(path, false);
				if( el!=null) el.ParentNode.RemoveChild(el);
			}
		}
	}
}
