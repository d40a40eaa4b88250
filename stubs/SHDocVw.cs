// Stand-in for the SHDocVw interop assembly (the Internet Explorer browser object), which needs
// Internet Explorer and COM. WebBrowserClass loads file://, http:// and https:// pages (with post data,
// request headers and a cookie jar shared by every browser, following redirects) and about:blank, and
// hands the code an mshtml DOM of them (see mshtml.cs); frames and iframes load in child browsers.
// Threading: a navigation runs to its end on the thread that asks for it (Navigate, Navigate2, GoBack,
// or an element's click()/submit()), raising BeforeNavigate2, NavigateComplete2, then the frames' own
// events, then DocumentComplete, on that thread; when the call returns, Busy is false and ReadyState
// is READYSTATE_COMPLETE. Events of frames are raised by the top browser with the frame's browser as
// pDisp. Nothing is drawn here (AxSHDocVw.AxWebBrowser shows the page) and no script runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace SHDocVw
{
    public enum tagREADYSTATE
    {
        READYSTATE_UNINITIALIZED = 0,
        READYSTATE_LOADING = 1,
        READYSTATE_LOADED = 2,
        READYSTATE_INTERACTIVE = 3,
        READYSTATE_COMPLETE = 4
    }

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object pDisp, ref object URL);
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);

    /// <summary>
    /// Only these members are here; Internet Explorer's IWebBrowser2 also has Stop, Refresh,
    /// GoForward, Quit and many more.
    /// </summary>
    public interface IWebBrowser2
    {
        object Document { get; }
        string LocationURL { get; }
        tagREADYSTATE ReadyState { get; }
        bool Busy { get; }
        bool Visible { get; set; }
        bool Silent { get; set; }
        void GoBack();
        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }

    /// <summary>
    /// Only three events are here; Internet Explorer's DWebBrowserEvents2 also raises
    /// NavigateError, NewWindow2, DownloadComplete and others, which nothing here raises.
    /// </summary>
    public interface DWebBrowserEvents2_Event
    {
        event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
    }

    public interface WebBrowser : IWebBrowser2, DWebBrowserEvents2_Event { }

    public class WebBrowserClass : WebBrowser
    {
        /// <summary>The cookies of every browser in the process, as Internet Explorer shares its own.</summary>
        public static readonly CookieContainer Cookies = new CookieContainer();

        internal readonly mshtml.HTMLWindow2Class window;
        readonly WebBrowserClass parent;
        object document;
        string location = string.Empty;
        tagREADYSTATE state = tagREADYSTATE.READYSTATE_UNINITIALIZED;
        bool busy;
        int navigation;
        readonly List<object[]> history = new List<object[]>();
        /// <summary>Set by a view that shows this browser: scrollIntoView asks it to show the element.</summary>
        internal Action<mshtml.IHTMLElement> show;

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        public WebBrowserClass() : this(null, string.Empty) { }
        internal WebBrowserClass(WebBrowserClass parent, string name)
        {
            this.parent = parent;
            window = new mshtml.HTMLWindow2Class { browser = this, name = name };
        }

        WebBrowserClass Top { get { return parent == null ? this : parent.Top; } }

        public object Document { get { return document; } }
        public string LocationURL { get { return location; } }
        public tagREADYSTATE ReadyState { get { return state; } }
        public bool Busy { get { return busy; } }
        /// <summary>
        /// Visible and Silent are only stored here, since nothing is drawn; in Internet Explorer,
        /// Visible shows or hides the window and Silent keeps dialog boxes from showing.
        /// </summary>
        public bool Visible { get; set; }
        public bool Silent { get; set; }

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            // Flags is ignored here, unlike Internet Explorer, where flags such as
            // navOpenInNewWindow or navNoHistory change the navigation.
            Go(URL, Bytes(PostData), Headers as string, TargetFrameName as string, null);
        }
        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Go(Convert.ToString(URL), Bytes(PostData), Headers as string, TargetFrameName as string, null);
        }
        static byte[] Bytes(object postData)
        {
            return postData is string ? Encoding.ASCII.GetBytes((string)postData) : postData as byte[];
        }

        /// <summary>Loads the page before the current one again (post data and headers included).</summary>
        public void GoBack()
        {
            if (history.Count < 2) return;
            history.RemoveAt(history.Count - 1);
            object[] h = history[history.Count - 1];
            Load((string)h[0], (byte[])h[1], (string)h[2], null, null, false);
        }

        internal void ShowElement(mshtml.IHTMLElement e)
        {
            if (Top.show != null) Top.show(e);
        }

        /// <summary>Navigates the browser the target names (a frame name, _top, _parent, _self), or this one.</summary>
        internal void Go(string url, byte[] post, string headers, string target, string referrer)
        {
            WebBrowserClass b = this;
            string t = (target ?? string.Empty).ToLowerInvariant();
            // A _blank target, or a name that no frame has, loads into this browser here; Internet
            // Explorer opens a new window for either.
            if (t == "_top") b = Top;
            else if (t == "_parent") b = parent ?? this;
            else if (t.Length > 0 && t != "_self" && t != "_blank") b = Top.Find(target) ?? this;
            b.Load(url, post, headers, target, referrer, true);
        }

        WebBrowserClass Find(string name)
        {
            if (window.name == name) return this;
            mshtml.HTMLDocumentClass d = document as mshtml.HTMLDocumentClass;
            if (d != null)
                foreach (WebBrowserClass f in d.frameBrowsers)
                {
                    WebBrowserClass r = f.Find(name);
                    if (r != null) return r;
                }
            return null;
        }

        /// <summary>
        /// Internet Explorer's Navigate returns at once and raises these events later from its
        /// message loop, whereas Load here finishes the whole navigation, frames included, before
        /// it returns.
        /// </summary>
        void Load(string url, byte[] post, string headers, string target, string referrer, bool remember)
        {
            // A navigation started from an event handler replaces this one: this one then stops.
            int mine = ++navigation;
            WebBrowserClass top = Top;
            object oUrl = url, flags = 0, frame = target, oPost = post, oHeaders = headers;
            bool cancel = false;
            if (top.BeforeNavigate2 != null) top.BeforeNavigate2(this, ref oUrl, ref flags, ref frame, ref oPost, ref oHeaders, ref cancel);
            if (cancel && mine == navigation) navigation--;
            if (cancel || mine != navigation) return;

            busy = true;
            state = tagREADYSTATE.READYSTATE_LOADING;
            string final;
            Encoding enc;
            string source = Fetch(url, post, headers, referrer, out final, out enc);
            mshtml.HTMLDocumentClass doc = new mshtml.HTMLDocumentClass(this, source, final, referrer, enc);
            document = doc;
            location = final;
            state = tagREADYSTATE.READYSTATE_INTERACTIVE;
            // Only top-level pages are remembered here, so GoBack never undoes a navigation inside
            // a frame, which Internet Explorer's history does.
            if (remember && parent == null) history.Add(new object[] { url, post, headers });
            object done = final;
            if (top.NavigateComplete2 != null) top.NavigateComplete2(this, ref done);
            if (mine != navigation) return;

            List<HtmlNode> frames = new List<HtmlNode>();
            foreach (HtmlNode n in doc.html.DocumentNode.Descendants())
                if (n.Name == "frame" || n.Name == "iframe")
                {
                    frames.Add(n);
                    doc.frameBrowsers.Add(new WebBrowserClass(this, HtmlEntity.DeEntitize(n.GetAttributeValue("name", string.Empty))));
                }
            for (int i = 0; i < frames.Count; i++)
            {
                string src = HtmlEntity.DeEntitize(frames[i].GetAttributeValue("src", string.Empty)).Trim();
                doc.frameBrowsers[i].Load(src.Length > 0 ? doc.Resolve(src) : "about:blank", null, null, null, final, false);
                if (mine != navigation) return;
            }

            doc.state = "complete";
            state = tagREADYSTATE.READYSTATE_COMPLETE;
            busy = false;
            done = final;
            if (top.DocumentComplete != null) top.DocumentComplete(this, ref done);
        }

        /// <summary>Reads the page; a page that cannot be had gives an error page, as a browser shows.</summary>
        static string Fetch(string url, byte[] post, string headers, string referrer, out string final, out Encoding enc)
        {
            final = url;
            enc = Encoding.UTF8;
            try
            {
                Uri u = new Uri(url);
                if (u.Scheme == "about") return "<html><head></head><body></body></html>";
                byte[] bytes;
                string contentType = null;
                if (u.IsFile) bytes = File.ReadAllBytes(u.LocalPath);
                else if (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps) bytes = Http(u, post, headers, referrer, out final, out contentType);
                else throw new NotSupportedException("This browser does not load " + u.Scheme + ": addresses.");
                Match m = Regex.Match(contentType ?? string.Empty, @"charset\s*=\s*[""']?([\w.:-]+)", RegexOptions.IgnoreCase);
                if (!m.Success) m = Regex.Match(Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 4096)), @"<meta[^>]+charset\s*=\s*[""']?([\w.:-]+)", RegexOptions.IgnoreCase);
                if (m.Success) try { enc = Encoding.GetEncoding(m.Groups[1].Value); } catch (ArgumentException) { }
                using (StreamReader r = new StreamReader(new MemoryStream(bytes), enc, true))
                {
                    string text = r.ReadToEnd();
                    enc = r.CurrentEncoding;
                    return text;
                }
            }
            catch (Exception e)
            {
                // A failed load gives this page and no NavigateError event, which Internet
                // Explorer raises before it shows its own error page.
                return "<html><head><title>The page cannot be displayed</title></head><body>" + WebUtility.HtmlEncode(url + ": " + e.Message) + "</body></html>";
            }
        }

        static byte[] Http(Uri u, byte[] post, string headers, string referrer, out string final, out string contentType)
        {
            string method = post != null ? "POST" : "GET";
            for (int hop = 0; ; hop++)
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(u);
                req.AllowAutoRedirect = false;
                req.CookieContainer = Cookies;
                req.Method = method;
                req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
                if (!string.IsNullOrEmpty(referrer)) req.Referer = referrer;
                foreach (string line in (headers ?? string.Empty).Split('\r', '\n'))
                {
                    int c = line.IndexOf(':');
                    if (c <= 0) continue;
                    string n = line.Substring(0, c).Trim(), v = line.Substring(c + 1).Trim();
                    if (n.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = v;
                    else if (n.Equals("Referer", StringComparison.OrdinalIgnoreCase)) req.Referer = v;
                    // Cookies handed in the headers join the jar, which sends them with the others.
                    else if (n.Equals("Cookie", StringComparison.OrdinalIgnoreCase))
                        foreach (string pair in v.Split(';'))
                        {
                            // Cookies from the headers stay in the shared jar for later requests
                            // here, whereas Internet Explorer sends extra headers with that one
                            // request only.
                            int eq = pair.IndexOf('=');
                            if (eq > 0) try { Cookies.Add(u, new Cookie(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim(), "/")); } catch (CookieException) { }
                        }
                    else try { req.Headers[n] = v; } catch (ArgumentException) { }
                }
                if (method == "POST")
                {
                    if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
                    req.ContentLength = post.Length;
                    using (Stream s = req.GetRequestStream()) s.Write(post, 0, post.Length);
                }
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
                using (resp)
                {
                    int code = (int)resp.StatusCode;
                    string loc = resp.Headers["Location"];
                    if (code >= 300 && code < 400 && loc != null && hop < 20)
                    {
                        u = new Uri(u, loc);
                        if (code != 307 && code != 308) { method = "GET"; post = null; headers = null; }
                        continue;
                    }
                    final = u.AbsoluteUri;
                    contentType = resp.ContentType;
                    MemoryStream body = new MemoryStream();
                    using (Stream s = resp.GetResponseStream()) s.CopyTo(body);
                    return body.ToArray();
                }
            }
        }
    }
}
