/*
 * Holds one name/value form field, encodes it as a single query pair, and round-trips it through
 * an XML element. The element is tagged "regular" and carries name and value child elements.
 */
using System.Web;

namespace UserActionsEngine
{
    /// <summary>
    /// Summary description for FormDataRegular.
    /// </summary>
    public class FormDataRegular : FormDataItem
    {
        private string name = string.Empty;
        private string value = string.Empty;

        public FormDataRegular(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public FormDataRegular() {}

        public override string Name
        {
            get {return name;}
            set {name = value;}
        }

        public string Value
        {
            get {return value;}
            set {this.value = value;}
        }

        public override string VariableValue
        {
            get 
            {
                // Each part is encoded on its own so that an '&' or '=' inside it cannot split the
                // pair. For example, name "q" with value "a&b" gives "q=a%26b".
                return HttpUtility.UrlEncode(name) + "=" + HttpUtility.UrlEncode(value);
            }
        }

        public override void FillElementNode(System.Xml.XmlNode elNode, System.Xml.XmlDocument xmDoc)
        {
            // The element must already carry a type attribute, because only its value is
            // overwritten here.
            elNode.Attributes["type"].Value = "regular";

            System.Xml.XmlNode nodeName = xmDoc.CreateElement("name");
            nodeName.InnerText = Name;
            
            System.Xml.XmlNode nodeValue = xmDoc.CreateElement("value");
            nodeValue.InnerText = Value;
            
            elNode.AppendChild(nodeName);
            elNode.AppendChild(nodeValue);
        }

        public override void ReadElementNode(System.Xml.XmlNode elNode)
        {
            // Unknown child elements are skipped, and a repeated tag overwrites the earlier one. A
            // missing tag leaves the current field unchanged.
            foreach (System.Xml.XmlNode node in elNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "name":
                        Name = node.InnerText;
                        break;
                    case "value":
                        Value = node.InnerText;
                        break;
                    default:
                        break;
                }
            }
        }

        public override void ResetValues()
        {
            // Nothing to do, because no "selected" or "checked" information stored -> regular
        }
        /// <summary>
        /// Replaces the stored value outright, unlike a select item, which only marks the options
        /// that match.
        /// </summary>
        public override void SetValue (string data)
        {
            Value	= data;
        }
    }
}
