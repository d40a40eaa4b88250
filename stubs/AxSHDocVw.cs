// Stand-in for the AxSHDocVw ActiveX wrapper of the Internet Explorer browser control. Mono's AxHost
// cannot make a window, so AxWebBrowser is a plain Control (OcxState is ignored) whose browser is an
// SHDocVw.WebBrowserClass (GetOcx). It shows the page as a tree of its elements: clicking a node
// clicks the element (so links and submit buttons navigate), editing a field's label sets its value.
using System;
using System.ComponentModel;
using System.Windows.Forms;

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

        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;

        public AxWebBrowser()
        {
            ocx.NavigateComplete2 += (object pDisp, ref object url) =>
            {
                if (NavigateComplete2 != null) NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(pDisp, url));
            };
        }

        /// <summary>The saved state of the ActiveX control: ignored.</summary>
        [Browsable(false)]
        public AxHost.State OcxState { get; set; }

        public object GetOcx() { return ocx; }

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
