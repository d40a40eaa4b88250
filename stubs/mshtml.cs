// Stand-in for the mshtml interop assembly (Internet Explorer's HTML DOM), which needs Internet
// Explorer and COM. It offers the interfaces and classes the suite calls, over a page parsed by
// HtmlAgilityPack: one element object per parsed node, form controls that keep their values, click()
// and submit() that navigate the owning SHDocVw.WebBrowserClass, and document events delivered to
// the sinks advised through UCOMIConnectionPointContainer. No script engine runs the pages' scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
        object item(object name, object index);
    }
    public interface HTMLElementCollection : IHTMLElementCollection { }
    public interface IHTMLFramesCollection2
    {
        int length { get; }
        object item(ref object pvarIndex);
    }
    /// <summary>
    /// Only backgroundColor is offered here, read from and written into the style attribute;
    /// MSHTML's IHTMLStyle has a property for each CSS property it supports.
    /// </summary>
    public interface IHTMLStyle { object backgroundColor { get; set; } }
    public interface IHTMLDOMAttribute { object nodeValue { get; } }

    public interface IHTMLElement
    {
        string tagName { get; }
        string id { get; }
        IHTMLElement parentElement { get; }
        object document { get; }
        object children { get; }
        object all { get; }
        void click();
        /// <summary>
        /// Read-only here; in MSHTML innerText, outerText, innerHTML and outerHTML can also be set
        /// to change the element.
        /// </summary>
        string innerText { get; }
        string outerText { get; }
        string innerHTML { get; }
        string outerHTML { get; }
        IHTMLStyle style { get; }
        void scrollIntoView(object varargStart);
    }
    public interface IHTMLElement3 { bool FireEvent(string bstrEventName, ref object pvarEventObject); }
    public interface IHTMLElement4 { IHTMLDOMAttribute getAttributeNode(string bstrname); }

    public interface IHTMLEventObj
    {
        IHTMLElement srcElement { get; }
        int keyCode { get; set; }
        string type { get; }
        object returnValue { get; set; }
    }

    // The tag-specific interfaces extend IHTMLElement, so a link or a form is also an element to its callers.
    public interface IHTMLFormElement : IHTMLElement, IEnumerable
    {
        string name { get; }
        string action { get; }
        void submit();
    }
    public interface IHTMLInputElement : IHTMLElement
    {
        string type { get; }
        string name { get; }
        string value { get; set; }
        bool @checked { get; set; }
    }
    public interface IHTMLOptionButtonElement { }
    public interface IHTMLTextAreaElement : IHTMLElement
    {
        string name { get; }
        string value { get; set; }
    }
    public interface IHTMLSelectElement : IHTMLElement
    {
        string name { get; }
        int selectedIndex { get; set; }
        int length { get; }
        object item(object name, object index);
    }
    public interface IHTMLOptionElement : IHTMLElement
    {
        string value { get; }
        bool selected { get; set; }
    }
    public interface IHTMLAnchorElement : IHTMLElement
    {
        string name { get; }
        string href { get; }
        string target { get; }
    }
    public interface IHTMLAreaElement : IHTMLElement
    {
        string href { get; }
        string target { get; }
    }
    public interface IHTMLImgElement : IHTMLElement { string src { get; } }
    public interface IHTMLButtonElement : IHTMLElement { string name { get; } }
    public interface IHTMLObjectElement : IHTMLElement { string name { get; } }
    public interface IHTMLMapElement : IHTMLElement { string name { get; } }
    public interface IHTMLParamElement : IHTMLElement { string name { get; } }
    public interface IHTMLMetaElement : IHTMLElement { string name { get; } }

    public interface IHTMLWindow2
    {
        string name { get; set; }
        IHTMLDocument2 document { get; }
        IHTMLFramesCollection2 frames { get; }
        object execScript(string code, string language);
    }

    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
        string readyState { get; }
        IHTMLFramesCollection2 frames { get; }
        IHTMLWindow2 parentWindow { get; }
        IHTMLElement activeElement { get; }
        string referrer { get; }
        IHTMLElementCollection forms { get; }
        string url { get; }
    }
    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
        IHTMLElementCollection getElementsByTagName(string v);
    }
    public interface IHTMLDocument4 { IHTMLEventObj CreateEventObject(ref object pvarEventObject); }
    public interface DispHTMLDocument : IHTMLDocument2, IHTMLDocument3, IHTMLDocument4 { }
    public interface HTMLDocument : DispHTMLDocument { }

    /// <summary>The document's event sink interface; sinks advised on a document get its events.</summary>
    [Guid("3050f613-98b5-11cf-bb82-00aa00bdce0b")]
    public interface HTMLDocumentEvents2
    {
        bool onhelp(IHTMLEventObj pEvtObj);
        bool onclick(IHTMLEventObj pEvtObj);
        bool ondblclick(IHTMLEventObj pEvtObj);
        void onkeydown(IHTMLEventObj pEvtObj);
        void onkeyup(IHTMLEventObj pEvtObj);
        bool onkeypress(IHTMLEventObj pEvtObj);
        void onmousedown(IHTMLEventObj pEvtObj);
        void onmousemove(IHTMLEventObj pEvtObj);
        void onmouseup(IHTMLEventObj pEvtObj);
        void onmouseout(IHTMLEventObj pEvtObj);
        void onmouseover(IHTMLEventObj pEvtObj);
        void onreadystatechange(IHTMLEventObj pEvtObj);
        bool onbeforeupdate(IHTMLEventObj pEvtObj);
        void onafterupdate(IHTMLEventObj pEvtObj);
        bool onrowexit(IHTMLEventObj pEvtObj);
        void onrowenter(IHTMLEventObj pEvtObj);
        bool ondragstart(IHTMLEventObj pEvtObj);
        bool onselectstart(IHTMLEventObj pEvtObj);
        bool onerrorupdate(IHTMLEventObj pEvtObj);
        bool oncontextmenu(IHTMLEventObj pEvtObj);
        bool onstop(IHTMLEventObj pEvtObj);
        void onrowsdelete(IHTMLEventObj pEvtObj);
        void onrowsinserted(IHTMLEventObj pEvtObj);
        void oncellchange(IHTMLEventObj pEvtObj);
        void onpropertychange(IHTMLEventObj pEvtObj);
        void ondatasetchanged(IHTMLEventObj pEvtObj);
        void ondataavailable(IHTMLEventObj pEvtObj);
        void ondatasetcomplete(IHTMLEventObj pEvtObj);
        void onbeforeeditfocus(IHTMLEventObj pEvtObj);
        void onselectionchange(IHTMLEventObj pEvtObj);
        bool oncontrolselect(IHTMLEventObj pEvtObj);
        bool onmousewheel(IHTMLEventObj pEvtObj);
        void onfocusin(IHTMLEventObj pEvtObj);
        void onfocusout(IHTMLEventObj pEvtObj);
        void onactivate(IHTMLEventObj pEvtObj);
        void ondeactivate(IHTMLEventObj pEvtObj);
        bool onbeforeactivate(IHTMLEventObj pEvtObj);
        bool onbeforedeactivate(IHTMLEventObj pEvtObj);
    }

    /// <summary>A list of elements in document order; item takes an index or an id/name.</summary>
    public class HTMLElementCollectionClass : HTMLElementCollection
    {
        internal readonly List<IHTMLElement> list;
        internal HTMLElementCollectionClass(List<IHTMLElement> list) { this.list = list; }
        public int length { get { return list.Count; } }
        public object item(object name, object index)
        {
            // A string name gives the first element whose id or name attribute matches, and index
            // is then ignored; in MSHTML several matches give a collection of them, from which
            // index picks one.
            if (name is string)
            {
                foreach (HTMLGenericElementClass e in list)
                    if (e.id == (string)name || e.Attr("name") == (string)name) return e;
                return null;
            }
            int i = name == null ? 0 : Convert.ToInt32(name);
            return i >= 0 && i < list.Count ? list[i] : null;
        }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class HTMLEventObjClass : IHTMLEventObj
    {
        internal IHTMLElement src;
        internal string evType = string.Empty;
        public IHTMLElement srcElement { get { return src; } }
        public int keyCode { get; set; }
        public string type { get { return evType; } }
        public object returnValue { get; set; }
    }

    class HTMLStyleClass : IHTMLStyle
    {
        readonly HTMLGenericElementClass el;
        internal HTMLStyleClass(HTMLGenericElementClass el) { this.el = el; }
        public object backgroundColor
        {
            get
            {
                Match m = Regex.Match(el.Attr("style"), @"background-color\s*:\s*([^;]*)", RegexOptions.IgnoreCase);
                return m.Success ? m.Groups[1].Value.Trim() : string.Empty;
            }
            set
            {
                string rest = Regex.Replace(el.Attr("style"), @"background-color\s*:[^;]*;?", "", RegexOptions.IgnoreCase).Trim();
                string v = Convert.ToString(value);
                el.SetAttr("style", (v.Length > 0 ? "background-color: " + v + ";" : "") + rest);
            }
        }
    }

    class HTMLDOMAttributeClass : IHTMLDOMAttribute
    {
        internal object v;
        public object nodeValue { get { return v; } }
    }

    /// <summary>
    /// An element of a page. The owning document makes exactly one per parsed node, so elements can be
    /// compared with == and Equals. The subclasses give the tag-specific interfaces.
    /// </summary>
    public class HTMLGenericElementClass : IHTMLElement, IHTMLElement3, IHTMLElement4
    {
        internal HtmlNode node;
        internal HTMLDocumentClass doc;
        internal string Attr(string name) { return HtmlEntity.DeEntitize(node.GetAttributeValue(name, string.Empty)); }
        internal bool Has(string name) { return node.Attributes[name] != null; }
        internal void SetAttr(string name, string value) { node.SetAttributeValue(name, WebUtility.HtmlEncode(value)); }
        internal void SetFlag(string name, bool on)
        {
            if (on) node.SetAttributeValue(name, name);
            else node.Attributes.Remove(name);
        }
        internal string Url(string attr) { return Has(attr) ? doc.Resolve(Attr(attr)) : string.Empty; }
        internal List<IHTMLElement> Descendants(string tag)
        {
            List<IHTMLElement> res = new List<IHTMLElement>();
            foreach (HtmlNode n in node.Descendants())
                if (n.NodeType == HtmlNodeType.Element && (tag == null || n.Name == tag)) res.Add(doc.Wrap(n));
            return res;
        }
        internal HTMLFormElementClass Form
        {
            get
            {
                for (HtmlNode n = node.ParentNode; n != null; n = n.ParentNode)
                    if (n.Name == "form") return (HTMLFormElementClass)doc.Wrap(n);
                return null;
            }
        }

        public string tagName { get { return node.Name.ToUpperInvariant(); } }
        public string id { get { return Attr("id"); } }
        public IHTMLElement parentElement
        {
            get { return node.ParentNode != null && node.ParentNode.NodeType == HtmlNodeType.Element ? doc.Wrap(node.ParentNode) : null; }
        }
        public object document { get { return doc; } }
        public object children
        {
            get
            {
                List<IHTMLElement> res = new List<IHTMLElement>();
                foreach (HtmlNode n in node.ChildNodes)
                    if (n.NodeType == HtmlNodeType.Element) res.Add(doc.Wrap(n));
                return new HTMLElementCollectionClass(res);
            }
        }
        public object all { get { return new HTMLElementCollectionClass(Descendants(null)); } }
        public string innerText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                Text(node, sb);
                return Regex.Replace(sb.ToString(), @" *\r\n *", "\r\n").Trim();
            }
        }
        /// <summary>Read, the same text as innerText.</summary>
        public string outerText { get { return innerText; } }
        public string innerHTML { get { return node.InnerHtml; } }
        public string outerHTML { get { return node.OuterHtml; } }
        /// <summary>The text directly inside the element (not in its child elements), as a page view shows it.</summary>
        internal string OwnText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (HtmlNode n in node.ChildNodes) if (n.NodeType == HtmlNodeType.Text) sb.Append(n.InnerText);
                return Regex.Replace(HtmlEntity.DeEntitize(sb.ToString()), @"\s+", " ").Trim();
            }
        }
        static readonly Regex blocks = new Regex("^(p|div|tr|li|ul|ol|table|h[1-6]|form|dl|dt|dd|pre|blockquote|address|center|hr)$");
        static void Text(HtmlNode n, StringBuilder sb)
        {
            if (n.NodeType == HtmlNodeType.Text)
            {
                string t = Regex.Replace(HtmlEntity.DeEntitize(n.InnerText), @"\s+", " ");
                if (t == " " && (sb.Length == 0 || sb[sb.Length - 1] == ' ' || sb[sb.Length - 1] == '\n')) return;
                sb.Append(t);
                return;
            }
            if (n.NodeType != HtmlNodeType.Element || n.Name == "script" || n.Name == "style") return;
            if (n.Name == "br") { sb.Append("\r\n"); return; }
            bool block = blocks.IsMatch(n.Name);
            if (block && sb.Length > 0 && sb[sb.Length - 1] != '\n') sb.Append("\r\n");
            if (n.Name == "textarea" || n.Name == "option" || n.Name == "title") sb.Append(HtmlEntity.DeEntitize(n.InnerText));
            else foreach (HtmlNode c in n.ChildNodes) Text(c, sb);
            if (n.Name == "td" || n.Name == "th") sb.Append('\t');
            if (block && sb.Length > 0 && sb[sb.Length - 1] != '\n') sb.Append("\r\n");
        }
        public IHTMLStyle style { get { return new HTMLStyleClass(this); } }
        /// <summary>
        /// Nothing scrolls unless a view has set the top browser's show callback, and varargStart
        /// is ignored, while MSHTML uses it to align the element with the top or the bottom of the
        /// window.
        /// </summary>
        public void scrollIntoView(object varargStart) { doc.browser.ShowElement(this); }

        /// <summary>
        /// Fires onclick to the document's sinks; unless a sink cancels it, does what a click does:
        /// a link navigates its browser, a submit button submits its form, a check box toggles.
        /// </summary>
        public void click()
        {
            if (this is HTMLAnchorElementClass || this is HTMLAreaElementClass || this is HTMLInputElementClass
                || this is HTMLButtonElementClass || this is HTMLSelectElementClass || this is HTMLTextAreaElementClass)
                doc.active = this;
            // The disabled attribute is not checked here: a disabled control still fires onclick
            // and does its default action, which MSHTML does not do for disabled controls.
            if (!doc.Fire("onclick", this, 0)) return;
            Activate();
        }
        internal virtual void Activate() { }

        public bool FireEvent(string bstrEventName, ref object pvarEventObject)
        {
            HTMLEventObjClass e = pvarEventObject as HTMLEventObjClass;
            // Only keyCode is taken from the given event object here; MSHTML also passes the
            // object's other properties on to the handlers.
            return doc.Fire(bstrEventName, this, e == null ? 0 : e.keyCode);
        }
        public IHTMLDOMAttribute getAttributeNode(string bstrname)
        {
            return Has(bstrname) ? new HTMLDOMAttributeClass { v = Attr(bstrname) } : null;
        }
    }

    public class HTMLAnchorElementClass : HTMLGenericElementClass, IHTMLAnchorElement
    {
        public string name { get { return Attr("name"); } }
        public string href { get { return Url("href"); } }
        public string target { get { return Attr("target"); } }
        internal override void Activate() { doc.FollowLink(href, target); }
    }
    public class HTMLAreaElementClass : HTMLGenericElementClass, IHTMLAreaElement
    {
        public string href { get { return Url("href"); } }
        public string target { get { return Attr("target"); } }
        internal override void Activate() { doc.FollowLink(href, target); }
    }
    public class HTMLImgElementClass : HTMLGenericElementClass, IHTMLImgElement
    {
        public string src { get { return Url("src"); } }
    }
    public class HTMLButtonElementClass : HTMLGenericElementClass, IHTMLButtonElement
    {
        public string name { get { return Attr("name"); } }
        internal override void Activate()
        {
            string t = Attr("type").ToLowerInvariant();
            if ((t == "" || t == "submit") && Form != null) Form.Submit(this);
        }
    }
    public class HTMLObjectElementClass : HTMLGenericElementClass, IHTMLObjectElement { public string name { get { return Attr("name"); } } }
    public class HTMLMapElementClass : HTMLGenericElementClass, IHTMLMapElement { public string name { get { return Attr("name"); } } }
    public class HTMLParamElementClass : HTMLGenericElementClass, IHTMLParamElement { public string name { get { return Attr("name"); } } }
    public class HTMLMetaElementClass : HTMLGenericElementClass, IHTMLMetaElement { public string name { get { return Attr("name"); } } }

    public class HTMLInputElementClass : HTMLGenericElementClass, IHTMLInputElement, IHTMLOptionButtonElement
    {
        public string type { get { string t = Attr("type").ToLowerInvariant(); return t.Length > 0 ? t : "text"; } }
        public string name { get { return Attr("name"); } }
        public string value
        {
            get { return Has("value") ? Attr("value") : (type == "checkbox" || type == "radio" ? "on" : string.Empty); }
            set { SetAttr("value", value ?? string.Empty); }
        }
        public bool @checked
        {
            get { return Has("checked"); }
            set
            {
                // Checking a radio button unchecks the others of its group.
                if (value && type == "radio" && name.Length > 0)
                    foreach (HTMLGenericElementClass e in (Form != null ? Form : (HTMLGenericElementClass)doc.documentElement).Descendants("input"))
                        if (e != this && ((HTMLInputElementClass)e).type == "radio" && ((HTMLInputElementClass)e).name == name) e.SetFlag("checked", false);
                SetFlag("checked", value);
            }
        }
        /// <summary>
        /// An input or button of type reset does nothing here; in MSHTML clicking it puts the
        /// form's controls back to their initial values.
        /// </summary>
        internal override void Activate()
        {
            if (type == "checkbox") @checked = !@checked;
            else if (type == "radio") @checked = true;
            else if ((type == "submit" || type == "image") && Form != null) Form.Submit(this);
        }
    }

    public class HTMLTextAreaElementClass : HTMLGenericElementClass, IHTMLTextAreaElement
    {
        public string name { get { return Attr("name"); } }
        public string value
        {
            get { return HtmlEntity.DeEntitize(node.InnerHtml); }
            set { node.InnerHtml = WebUtility.HtmlEncode(value ?? string.Empty); }
        }
    }

    public class HTMLSelectElementClass : HTMLGenericElementClass, IHTMLSelectElement
    {
        public string name { get { return Attr("name"); } }
        internal List<IHTMLElement> Options { get { return Descendants("option"); } }
        internal bool Single { get { return !Has("multiple"); } }
        public int selectedIndex
        {
            get
            {
                List<IHTMLElement> o = Options;
                for (int i = 0; i < o.Count; i++)
                    if (((HTMLGenericElementClass)o[i]).Has("selected")) return i;
                // A single-choice list with nothing marked shows, and sends, its first option.
                return Single && o.Count > 0 ? 0 : -1;
            }
            set
            {
                List<IHTMLElement> o = Options;
                for (int i = 0; i < o.Count; i++) ((HTMLGenericElementClass)o[i]).SetFlag("selected", i == value);
            }
        }
        public int length { get { return Options.Count; } }
        public object item(object name, object index) { return new HTMLElementCollectionClass(Options).item(name, index); }
    }

    public class HTMLOptionElementClass : HTMLGenericElementClass, IHTMLOptionElement
    {
        HTMLSelectElementClass Select
        {
            get
            {
                for (HtmlNode n = node.ParentNode; n != null; n = n.ParentNode)
                    if (n.Name == "select") return (HTMLSelectElementClass)doc.Wrap(n);
                return null;
            }
        }
        public string value { get { return Has("value") ? Attr("value") : innerText.Trim(); } }
        public bool selected
        {
            get
            {
                HTMLSelectElementClass s = Select;
                return Has("selected") || (s != null && s.Single && s.Options.IndexOf(this) == s.selectedIndex);
            }
            set
            {
                HTMLSelectElementClass s = Select;
                if (value && s != null && s.Single) s.selectedIndex = -1;
                SetFlag("selected", value);
            }
        }
    }

    /// <summary>
    /// No frame interface is offered here: the src, name and contentWindow of MSHTML's frame
    /// elements are missing, and the document's FrameWindow gives the window instead.
    /// </summary>
    public class HTMLFrameElementClass : HTMLGenericElementClass { }

    public class HTMLFormElementClass : HTMLGenericElementClass, IHTMLFormElement
    {
        public string name { get { return Attr("name"); } }
        public string action { get { return doc.Resolve(Attr("action")); } }
        /// <summary>The form's controls, in document order.</summary>
        public IEnumerator GetEnumerator()
        {
            List<IHTMLElement> res = new List<IHTMLElement>();
            foreach (IHTMLElement e in Descendants(null))
                if (e is HTMLInputElementClass || e is HTMLSelectElementClass || e is HTMLTextAreaElementClass
                    || e is HTMLButtonElementClass || e is HTMLObjectElementClass) res.Add(e);
            return res.GetEnumerator();
        }
        public void submit() { Submit(null); }

        /// <summary>
        /// Sends the form's successful controls (and the button that submitted it) url-encoded: by GET in
        /// the query, or by POST as the body, to the form's target frame.
        /// </summary>
        internal void Submit(HTMLGenericElementClass submitter)
        {
            Encoding enc = doc.encoding;
            StringBuilder data = new StringBuilder();
            Action<string, string> add = (n, v) =>
            {
                if (data.Length > 0) data.Append('&');
                data.Append(HttpUtility.UrlEncode(n, enc)).Append('=').Append(HttpUtility.UrlEncode(v, enc));
            };
            IEnumerator it = GetEnumerator();
            while (it.MoveNext())
            {
                HTMLGenericElementClass e = (HTMLGenericElementClass)it.Current;
                string name = e.Attr("name");
                if (name.Length == 0 || e.Has("disabled")) continue;
                if (e is HTMLInputElementClass)
                {
                    HTMLInputElementClass i = (HTMLInputElementClass)e;
                    string t = i.type;
                    if (t == "checkbox" || t == "radio") { if (i.@checked) add(name, i.value); }
                    else if (t == "image") { if (e == submitter) { add(name + ".x", "0"); add(name + ".y", "0"); } }
                    else if (t == "submit" || t == "button" || t == "reset") { if (e == submitter) add(name, i.value); }
                    else if (t != "file") add(name, i.value);
                }
                else if (e is HTMLSelectElementClass)
                {
                    foreach (HTMLOptionElementClass o in ((HTMLSelectElementClass)e).Options)
                        if (o.selected) add(name, o.value);
                }
                else if (e is HTMLTextAreaElementClass) add(name, ((HTMLTextAreaElementClass)e).value);
                else if (e is HTMLButtonElementClass && e == submitter) add(name, e.Attr("value"));
            }
            string url = action;
            // The enctype attribute is ignored, so every form is sent url-encoded and file inputs
            // are left out; MSHTML sends multipart/form-data with the chosen files when enctype
            // asks for it.
            if (Attr("method").ToLowerInvariant() == "post")
                doc.browser.Go(url, Encoding.ASCII.GetBytes(data.ToString()), "Content-Type: application/x-www-form-urlencoded\r\n", Attr("target"), doc.url);
            else
            {
                int cut = url.IndexOfAny(new char[] { '?', '#' });
                doc.browser.Go((cut >= 0 ? url.Substring(0, cut) : url) + "?" + data, null, null, Attr("target"), doc.url);
            }
        }
    }

    /// <summary>The window of one browser (top or frame): it keeps its name across the pages it shows.</summary>
    public class HTMLWindow2Class : IHTMLWindow2
    {
        internal SHDocVw.WebBrowserClass browser;
        public string name { get; set; }
        public IHTMLDocument2 document { get { return browser.Document as IHTMLDocument2; } }
        public IHTMLFramesCollection2 frames { get { return document == null ? null : document.frames; } }
        /// <summary>There is no script engine: the script is not run.</summary>
        public object execScript(string code, string language) { return null; }
    }

    class FramesCollectionClass : IHTMLFramesCollection2
    {
        readonly HTMLDocumentClass doc;
        internal FramesCollectionClass(HTMLDocumentClass doc) { this.doc = doc; }
        public int length { get { return doc.frameBrowsers.Count; } }
        public object item(ref object pvarIndex)
        {
            if (pvarIndex is string)
            {
                foreach (SHDocVw.WebBrowserClass b in doc.frameBrowsers)
                    if (b.window.name == (string)pvarIndex) return b.window;
                return null;
            }
            int i = Convert.ToInt32(pvarIndex);
            return i >= 0 && i < doc.frameBrowsers.Count ? doc.frameBrowsers[i].window : null;
        }
    }

    /// <summary>
    /// One loaded page. Besides the DOM it is the connection point container for HTMLDocumentEvents2
    /// sinks, the OLE container listing its frames' browsers, and takes a UI handler (kept, unused).
    /// </summary>
    public class HTMLDocumentClass : HTMLDocument, UCOMIConnectionPointContainer, UCOMIConnectionPoint,
        OleContInterop.IOleContainer, MsHtmHstInterop.ICustomDoc
    {
        internal readonly SHDocVw.WebBrowserClass browser;
        internal readonly HtmlDocument html;
        internal readonly Encoding encoding;
        internal readonly List<SHDocVw.WebBrowserClass> frameBrowsers = new List<SHDocVw.WebBrowserClass>();
        internal string state = "loading";
        internal IHTMLElement active;
        readonly Dictionary<HtmlNode, HTMLGenericElementClass> wrappers = new Dictionary<HtmlNode, HTMLGenericElementClass>();
        readonly SortedDictionary<int, object> sinks = new SortedDictionary<int, object>();
        int nextCookie = 1;
        readonly string address, referrerUrl;
        internal MsHtmHstInterop.IDocHostUIHandler uiHandler;

        internal HTMLDocumentClass(SHDocVw.WebBrowserClass browser, string source, string url, string referrer, Encoding encoding)
        {
            this.browser = browser;
            this.address = url;
            this.referrerUrl = referrer ?? string.Empty;
            this.encoding = encoding;
            html = new HtmlDocument();
            html.LoadHtml(source);
            Normalize();
        }

        /// <summary>Gives the tree the shape a browser makes of any page: HTML holding HEAD and BODY (or FRAMESET).</summary>
        void Normalize()
        {
            HtmlNode root = html.DocumentNode, top = root.SelectSingleNode("./html");
            if (top == null)
            {
                top = html.CreateElement("html");
                foreach (HtmlNode n in new List<HtmlNode>(root.ChildNodes))
                    if (n.NodeType != HtmlNodeType.Comment || n.InnerHtml.StartsWith("<!--")) { n.Remove(); top.AppendChild(n); }
                root.AppendChild(top);
            }
            HtmlNode head = top.SelectSingleNode("./head"), body = top.SelectSingleNode("./body|./frameset");
            if (head == null) { head = html.CreateElement("head"); top.PrependChild(head); }
            if (body == null)
            {
                body = html.CreateElement("body");
                bool inBody = false;
                foreach (HtmlNode n in new List<HtmlNode>(top.ChildNodes))
                {
                    if (n == head) continue;
                    bool headish = n.NodeType == HtmlNodeType.Element && Regex.IsMatch(n.Name, "^(title|meta|link|style|script|base)$");
                    if (n.NodeType == HtmlNodeType.Element && !headish) inBody = true;
                    n.Remove();
                    if (headish && !inBody) head.AppendChild(n); else body.AppendChild(n);
                }
                top.AppendChild(body);
            }
        }

        internal HTMLGenericElementClass Wrap(HtmlNode n)
        {
            HTMLGenericElementClass e;
            lock (wrappers)
            {
                if (!wrappers.TryGetValue(n, out e)) wrappers[n] = e = NewElement(n);
                return e;
            }
        }
        HTMLGenericElementClass NewElement(HtmlNode n)
        {
            HTMLGenericElementClass e;
            switch (n.Name)
            {
                case "a": e = new HTMLAnchorElementClass(); break;
                case "area": e = new HTMLAreaElementClass(); break;
                case "img": e = new HTMLImgElementClass(); break;
                case "form": e = new HTMLFormElementClass(); break;
                case "input": e = new HTMLInputElementClass(); break;
                case "textarea": e = new HTMLTextAreaElementClass(); break;
                case "select": e = new HTMLSelectElementClass(); break;
                case "option": e = new HTMLOptionElementClass(); break;
                case "button": e = new HTMLButtonElementClass(); break;
                case "object": e = new HTMLObjectElementClass(); break;
                case "map": e = new HTMLMapElementClass(); break;
                case "param": e = new HTMLParamElementClass(); break;
                case "meta": e = new HTMLMetaElementClass(); break;
                case "frame": case "iframe": e = new HTMLFrameElementClass(); break;
                default: e = new HTMLGenericElementClass(); break;
            }
            e.node = n;
            e.doc = this;
            return e;
        }

        /// <summary>The window a frame or iframe element shows: the frames' browsers are in document order.</summary>
        internal IHTMLWindow2 FrameWindow(IHTMLElement frame)
        {
            int i = 0;
            foreach (HtmlNode n in html.DocumentNode.Descendants())
                if (n.Name == "frame" || n.Name == "iframe")
                {
                    if (Wrap(n) == frame) return i < frameBrowsers.Count ? frameBrowsers[i].window : null;
                    i++;
                }
            return null;
        }

        HTMLGenericElementClass Root { get { return Wrap(html.DocumentNode.SelectSingleNode("./html")); } }

        internal string Resolve(string relative)
        {
            HtmlNode b = html.DocumentNode.SelectSingleNode("//head/base[@href]");
            string baseUrl = b != null ? HtmlEntity.DeEntitize(b.GetAttributeValue("href", "")) : address;
            Uri res;
            if (relative.Length == 0) return address;
            if (relative.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return relative;
            try
            {
                if (Uri.TryCreate(new Uri(new Uri(address), baseUrl), relative, out res)) return res.AbsoluteUri;
            }
            catch (UriFormatException) { }
            return relative;
        }

        /// <summary>Follows a clicked link in its target frame; javascript: links and jumps inside the page do not load.</summary>
        internal void FollowLink(string href, string target)
        {
            if (href.Length == 0 || href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return;
            int hash = href.IndexOf('#');
            if (hash >= 0 && string.Compare(href.Substring(0, hash), address.Split('#')[0], StringComparison.OrdinalIgnoreCase) == 0) return;
            browser.Go(href, null, null, target, address);
        }

        /// <summary>Delivers an event to the advised sinks; false when one of them cancels it.</summary>
        internal bool Fire(string name, IHTMLElement src, int keyCode)
        {
            HTMLEventObjClass e = new HTMLEventObjClass { src = src, evType = name.StartsWith("on") ? name.Substring(2) : name, keyCode = keyCode };
            bool go = true;
            List<object> list;
            lock (sinks) list = new List<object>(sinks.Values);
            foreach (object o in list)
            {
                HTMLDocumentEvents2 s = o as HTMLDocumentEvents2;
                if (s == null) continue;
                // Only these seven events reach the sinks; the other methods of
                // HTMLDocumentEvents2, such as onmouseover, onfocusin and onreadystatechange, are
                // never called, though MSHTML calls them as the page loads and is used.
                switch (name.ToLowerInvariant())
                {
                    case "onclick": go &= s.onclick(e); break;
                    case "ondblclick": go &= s.ondblclick(e); break;
                    case "onkeypress": go &= s.onkeypress(e); break;
                    case "onkeydown": s.onkeydown(e); break;
                    case "onkeyup": s.onkeyup(e); break;
                    case "onmousedown": s.onmousedown(e); break;
                    case "onmouseup": s.onmouseup(e); break;
                }
            }
            return go && !(e.returnValue is bool && !(bool)e.returnValue);
        }

        // IHTMLDocument2, IHTMLDocument3, IHTMLDocument4
        public IHTMLElement body { get { HtmlNode n = html.DocumentNode.SelectSingleNode("./html/body|./html/frameset"); return n == null ? null : Wrap(n); } }
        /// <summary>
        /// Goes from "loading" straight to "complete" here; an MSHTML document passes through
        /// "interactive" between them.
        /// </summary>
        public string readyState { get { return state; } }
        public IHTMLFramesCollection2 frames { get { return new FramesCollectionClass(this); } }
        public IHTMLWindow2 parentWindow { get { return browser.window; } }
        public IHTMLElement activeElement { get { return active ?? body; } }
        public string referrer { get { return referrerUrl; } }
        public IHTMLElementCollection forms { get { return getElementsByTagName("form"); } }
        public string url { get { return address; } }
        public IHTMLElement documentElement { get { return Root; } }
        public IHTMLElementCollection getElementsByTagName(string v)
        {
            string tag = v.ToLowerInvariant();
            List<IHTMLElement> res = Root.Descendants(tag == "*" ? null : tag);
            if (tag == "html" || tag == "*") res.Insert(0, Root);
            return new HTMLElementCollectionClass(res);
        }
        public IHTMLEventObj CreateEventObject(ref object pvarEventObject)
        {
            HTMLEventObjClass from = pvarEventObject as HTMLEventObjClass;
            // Only srcElement and keyCode are copied here; MSHTML's createEventObject copies every
            // property of the event object it is given.
            return new HTMLEventObjClass { src = from == null ? null : from.src, keyCode = from == null ? 0 : from.keyCode };
        }

        // UCOMIConnectionPointContainer: the document is its own (only) connection point.
        public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
        {
            // Only HTMLDocumentEvents2 can be connected here; MSHTML's document also has
            // connection points for other interfaces, HTMLDocumentEvents among them.
            if (riid != typeof(HTMLDocumentEvents2).GUID) throw new COMException("No such connection point", unchecked((int)0x80040200));
            ppCP = this;
        }
        /// <summary>
        /// EnumConnectionPoints and EnumConnections throw here, where MSHTML hands back enumerators
        /// of its connection points and of the advised sinks.
        /// </summary>
        public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(HTMLDocumentEvents2).GUID; }
        public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) { ppCPC = this; }
        /// <summary>
        /// Any object is kept as a sink here, though a COM connection point refuses one that lacks
        /// its interface; such a sink gets no events, since Fire skips it.
        /// </summary>
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks) { pdwCookie = nextCookie++; sinks[pdwCookie] = pUnkSink; }
        }
        /// <summary>
        /// An unknown cookie is ignored here, whereas a COM connection point reports it as an
        /// error.
        /// </summary>
        public void Unadvise(int dwCookie) { lock (sinks) sinks.Remove(dwCookie); }
        public void EnumConnections(out UCOMIEnumConnections ppEnum) { throw new NotSupportedException(); }

        // IOleContainer: lists the browsers of the page's frames and iframes.
        public void EnumObjects(uint grfFlags, out OleContInterop.IEnumUnknown ppenum)
        {
            // grfFlags is ignored and only the frames' browsers are listed; MSHTML's document also
            // lists the page's embedded objects, such as ActiveX controls.
            ppenum = new OleContInterop.EnumUnknown(new List<object>(frameBrowsers.ToArray()));
        }

        // ICustomDoc
        public void SetUIHandler(MsHtmHstInterop.IDocHostUIHandler pUIHandler) { uiHandler = pUIHandler; }
    }
}
