/*
 * Models a select field as a name, a stored index and an ordered list of FormDataOption entries
 * whose Selected flags decide what gets submitted. VariableValue emits one encoded name=value pair
 * per selected option, so a multi-selection repeats the name. The XML form holds the name, the
 * index and each option's own element, and reading appends options to the existing list instead of
 * replacing it. ResetValues clears every Selected flag while SetValue only sets flags, so call
 * reset before set to end up with exactly the chosen value.
 */
using System;
using System.Web;

namespace UserActionsEngine
{
    /// <summary>
    /// Summary description for FormDataSelect.
    /// </summary>
    public class FormDataSelect : FormDataItem
    {
        private string name = string.Empty;
        /// <summary>
        /// Within this class the index is only stored and carried through XML. Output depends
        /// solely on the options' Selected flags.
        /// </summary>
        private int selectedIndex = 0;

        System.Collections.ArrayList items = new System.Collections.ArrayList();

        public FormDataSelect(string name, int selectedIndex)
        {
            this.name = name;
            this.selectedIndex = selectedIndex;
        }

        public FormDataSelect() {}

        public override string Name
        {
            get {return name;}
            set {name = value;}
        }

        public int SelectedIndex
        {
            get {return selectedIndex;}
            set {selectedIndex = value;}
        }
        /// <summary>
        /// Linear search that compares option values with string equality. It returns the first
        /// match, or null when nothing matches or the list is empty.
        /// </summary>
        public FormDataOption FindItem(string value)
        {
            for (int a=0; a<Count; a++)
            {
                if (value == this[a].Value)
                {
                    return this[a];
                }
            }
            return null;
        }
        public override string VariableValue
        {
            get 
            {
                string s = string.Empty;

                for (int a=0; a<Count; a++)
                {
                    FormDataOption fdo = this[a];
                    // Every selected option adds a pair with a leading "&". For example, name "c"
                    // with options "x" and "y" selected builds "&c=x&c=y".
                    if (fdo.Selected) s += "&" + HttpUtility.UrlEncode(Name) + "=" + HttpUtility.UrlEncode(fdo.Value);
                }

                // Dropping the first character removes the leading "&", giving "c=x&c=y". With
                // nothing selected the result stays empty.
                return (s.Length > 0 ? s.Remove(0, 1) : s);
            }
        }

        public FormDataOption this[int idx]
        {
            // The cast relies on the list holding only FormDataOption entries, which Add and the
            // setter ensure through their parameter types.
            get {return (FormDataOption) items[idx];}
            set {items[idx] = value;}
        }

        public void Add(FormDataOption fdo)
        {
            items.Add(fdo);
        }

        public void RemoveAt(int idx)
        {
            items.RemoveAt(idx);
        }

        public void Remove(FormDataOption fdo)
        {
            items.Remove(fdo);
        }

        public int Count
        {
            get {return items.Count;}
        }

        public override void FillElementNode(System.Xml.XmlNode elNode, System.Xml.XmlDocument xmDoc)
        {
            elNode.Attributes["type"].Value = "select";

            System.Xml.XmlNode nodeName = xmDoc.CreateElement("name");
            nodeName.InnerText = Name;
            elNode.AppendChild(nodeName);

            System.Xml.XmlNode nodeSI = xmDoc.CreateElement("index");
            nodeSI.InnerText = SelectedIndex.ToString();
            elNode.AppendChild(nodeSI);

            for (int a=0; a<Count; a++) elNode.AppendChild(this[a].CreateXmlElement(xmDoc));
        }

        public override void ReadElementNode(System.Xml.XmlNode elNode)
        {
            foreach (System.Xml.XmlNode node in elNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "name":
                        Name = node.InnerText;
                        break;
                    case "index":
                        // Int32.Parse throws on text that is not a whole number, which ends the
                        // read with any earlier options already added.
                        SelectedIndex = Int32.Parse(node.InnerText);
                        break;
                    // Each option element is parsed by FormDataOption itself and then appended, so
                    // reading into a non-empty select keeps its earlier options.
                    case "option":
                        FormDataOption fdo = new FormDataOption();
                        fdo.ReadXmlElement(node);
                        Add(fdo);
                        break;
                    default:
                        break;
                }
            }
        }

        public override void ResetValues()
        {
            for (int a=0; a<Count; a++) this[a].Selected = false;
        }
        public override void SetValue (string data)
        {
            for (int a=0; a<Count; a++)
            {
                // Every option whose value matches becomes selected and none are cleared, so
                // earlier selections stay unless ResetValues runs first.
                if (this[a].Value == data) this[a].Selected = true;
            }
        }
    }
}
