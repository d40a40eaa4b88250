// Stand-in for the AxSHDocVw ActiveX wrapper of the Internet Explorer browser control. Mono's AxHost
// cannot make a window, so AxWebBrowser is a plain Control (OcxState is ignored) whose browser is an
// SHDocVw.WebBrowserClass (GetOcx). It shows the page as a tree of its elements: clicking a node
// clicks the element (so links and submit buttons navigate), editing a field's label sets its value.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using mshtml;

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_NavigateComplete2Event
    {
        public object pDisp;
        public object uRL;
        public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL)
        {
            this.pDisp = pDisp;
            this.uRL = uRL;
        }
    }
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);

    public class DWebBrowserEvents2_StatusTextChangeEvent
    {
        public string text;
        public DWebBrowserEvents2_StatusTextChangeEvent(string text) { this.text = text; }
    }

    public class AxWebBrowser : Control, ISupportInitialize
    {
        readonly SHDocVw.WebBrowserClass ocx = new SHDocVw.WebBrowserClass();
        readonly TreeView view = new TreeView { Dock = DockStyle.Fill, LabelEdit = true, HideSelection = false };

        /// <summary>
        /// Of the browser's events, only NavigateComplete2 is passed on, with this control as
        /// sender; the aximp-made AxWebBrowser exposes each DWebBrowserEvents2 event.
        /// </summary>
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;

        public AxWebBrowser()
        {
            Controls.Add(view);
            ocx.NavigateComplete2 += (object pDisp, ref object url) =>
            {
                if (NavigateComplete2 != null) NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(pDisp, url));
            };
            ocx.DocumentComplete += (object pDisp, ref object url) =>
            {
                // The tree is rebuilt only when pDisp is this control's own browser; the pages of
                // frames are added by Add through their frame elements.
                if (pDisp != ocx) return;
                if (InvokeRequired && IsHandleCreated) BeginInvoke((MethodInvoker)ShowPage); else ShowPage();
            };
            ocx.show = e =>
            {
                if (InvokeRequired && IsHandleCreated) BeginInvoke((Action<IHTMLElement>)Select, e); else Select(e);
            };
            view.NodeMouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Left && e.Node.Tag is IHTMLElement) ((IHTMLElement)e.Node.Tag).click();
            };
            view.BeforeLabelEdit += (s, e) =>
            {
                e.CancelEdit = !(e.Node.Tag is IHTMLTextAreaElement || (e.Node.Tag is IHTMLInputElement
                    && Array.IndexOf(new[] { "text", "password", "file" }, ((IHTMLInputElement)e.Node.Tag).type) >= 0));
                if (!e.CancelEdit) e.Node.Text = Value(e.Node.Tag);
            };
            view.AfterLabelEdit += (s, e) =>
            {
                if (e.Label != null && e.Node.Tag is IHTMLTextAreaElement) ((IHTMLTextAreaElement)e.Node.Tag).value = e.Label;
                else if (e.Label != null) ((IHTMLInputElement)e.Node.Tag).value = e.Label;
                e.CancelEdit = true;
                e.Node.Text = Caption((IHTMLElement)e.Node.Tag);
            };
        }

        /// <summary>Shows the page (and its frames' pages) as a tree of elements.</summary>
        void ShowPage()
        {
            view.BeginUpdate();
            view.Nodes.Clear();
            IHTMLDocument3 doc = ocx.Document as IHTMLDocument3;
            if (doc != null) Add(view.Nodes, doc.documentElement, (HTMLDocumentClass)doc);
            view.ExpandAll();
            if (view.Nodes.Count > 0) view.Nodes[0].EnsureVisible();
            view.EndUpdate();
        }
        void Add(TreeNodeCollection into, IHTMLElement e, HTMLDocumentClass doc)
        {
            TreeNode n = into.Add(Caption(e));
            n.Tag = e;
            foreach (IHTMLElement c in (IHTMLElementCollection)e.children) Add(n.Nodes, c, doc);
            if (e is HTMLFrameElementClass)
            {
                IHTMLWindow2 w = doc.FrameWindow(e);
                if (w != null && w.document is IHTMLDocument3) Add(n.Nodes, ((IHTMLDocument3)w.document).documentElement, (HTMLDocumentClass)w.document);
            }
        }
        static string Value(object e)
        {
            return e is IHTMLTextAreaElement ? ((IHTMLTextAreaElement)e).value : e is IHTMLInputElement ? ((IHTMLInputElement)e).value : string.Empty;
        }
        static string Caption(IHTMLElement e)
        {
            string text = e is IHTMLInputElement ? ((IHTMLInputElement)e).type + " " + ((IHTMLInputElement)e).name + " = " + Value(e)
                : e is IHTMLTextAreaElement ? ((IHTMLTextAreaElement)e).name + " = " + Value(e)
                : e is IHTMLAnchorElement || e is IHTMLOptionElement ? e.innerText : ((HTMLGenericElementClass)e).OwnText;
            text = text.Replace("\r\n", " ");
            if ((e is IHTMLInputElement && ((IHTMLInputElement)e).@checked) || (e is IHTMLOptionElement && ((IHTMLOptionElement)e).selected)) text += " [x]";
            return e.tagName + (e.id.Length > 0 ? "#" + e.id : string.Empty) + (text.Length > 0 ? ": " + (text.Length > 80 ? text.Substring(0, 80) + "..." : text) : string.Empty);
        }
        void Select(IHTMLElement e)
        {
            TreeNode n = Find(view.Nodes, e);
            if (n == null) return;
            view.SelectedNode = n;
            n.EnsureVisible();
        }
        static TreeNode Find(TreeNodeCollection nodes, IHTMLElement e)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Tag == e) return n;
                TreeNode r = Find(n.Nodes, e);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>The saved state of the ActiveX control: ignored.</summary>
        [Browsable(false)]
        public AxHost.State OcxState { get; set; }

        public object GetOcx() { return ocx; }

        /// <summary>
        /// The aximp-made AxWebBrowser throws InvalidActiveXStateException when Navigate or
        /// Navigate2 is called before its control is created; here the browser object exists from
        /// construction, so both calls always go straight to it.
        /// </summary>
        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            ocx.Navigate(URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
        }
        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            ocx.Navigate2(ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
