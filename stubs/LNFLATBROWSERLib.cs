// Stand-in for the LNFlatBrowser ActiveX control, the maker's browser-hosting control (a COM server
// that cannot be had here): the server that AxLNFLATBROWSERLib.AxLNFlatBrowser hosts. GetBrowser hands
// back the control's browser, the stand-in Internet Explorer SHDocVw.WebBrowserClass; its properties
// keep what is set; SetTemplate is not stood in (nothing in the suite calls it).
using System;
using System.Runtime.InteropServices;

namespace LNFLATBROWSERLib
{
    [Guid("1EA41CB9-3E8D-43C4-961F-637F83B8D72B")]
    public class LNFlatBrowserServer : StandIns.ConnectionPointServer, _DLNFlatBrowser
    {
        private object browser;

        public LNFlatBrowserServer() : base(typeof(_DLNFlatBrowserEvents))
        {
        }

        public string defaultLocation { get; set; }

        public int flags { get; set; }

        public bool menu { get; set; }

        public int Ambient { get; set; }

        /// <summary>
        /// The control's one browser, made on the first call.
        /// </summary>
        public object GetBrowser()
        {
            if (browser == null)
                browser = new SHDocVw.WebBrowserClass();
            return browser;
        }

        public void SetTemplate(string name)
        {
            throw new NotSupportedException("The LNFlatBrowser stand-in has no templates (nothing in the suite calls SetTemplate).");
        }
    }
}
