/*
 * Drives Recorder and Navigator against a browser object, using pages in a per-test temporary
 * folder and a loopback HttpListener served on a background thread. Recording tests load a page
 * with Go, click elements found by Element and read the steps from GetNavigations. Playback tests
 * hand steps to Play, which waits for StopPlaying, and then check the requests the server logged.
 * The pages map gives a path its HTML and an optional cookie. The server thread fills requests,
 * and LastRequest reads it under the same lock. Dispose closes the listener, which ends Serve, and
 * then deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using mshtml;
using RecorderEngine;
using SHDocVw;
using UserActionsEngine;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    // Records steps in the stand-in browser, saves and loads them, and plays them back, over pages
    // written to a temporary folder and a loopback HTTP server that logs what it receives.
    public class RecorderEngineTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps each test's files apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "recorder-tests-" + Guid.NewGuid().ToString("N"));
        readonly HttpListener listener = new HttpListener();
        readonly string site;
        /// <summary>
        /// Maps a URL path to its HTML and an optional Set-Cookie value; each test fills it before
        /// navigating to that path.
        /// </summary>
        readonly Dictionary<string, string[]> pages = new Dictionary<string, string[]>();
        // "METHOD /path?query body [cookies]", one a request. The browser's cookie jar is shared by
        // every test (cookies are not kept apart by port), so tests look for their own cookies only.
        readonly List<string> requests = new List<string>();

        /// <summary>
        /// The listener must be started before the serving thread calls GetContext.
        /// </summary>
        public RecorderEngineTests()
        {
            Directory.CreateDirectory(dir);
            site = LoopbackSite() + "/";
            listener.Prefixes.Add(site);
            listener.Start();
            // A background thread does not keep the process alive while it is blocked in
            // GetContext.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContext throw, which ends Serve.
            listener.Close();
            Directory.Delete(dir, true);
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                // A throw here is the only way out of the loop.
                try { c = listener.GetContext(); } catch { return; }
                // The body is read in full before logging, so a POST's form data is part of its
                // log line.
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                lock (requests) requests.Add(c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " " + body + " [" + c.Request.Headers["Cookie"] + "]");
                string[] page;
                // The path is looked up without its query, so /list?page=2 matches /list or falls
                // back to the default page.
                if (!pages.TryGetValue(c.Request.Url.AbsolutePath, out page)) page = new[] { "<html><body>done</body></html>" };
                // path=/ makes the browser send the cookie to every path of the server.
                if (page.Length > 1) c.Response.AppendHeader("Set-Cookie", page[1] + "; path=/");
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(page[0]);
                c.Response.ContentType = "text/html; charset=utf-8";
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }

        string LastRequest(string start)
        {
            // Returns the latest matching line, or null when none matched. Callers end the prefix
            // with a space after the query or body to pin it exactly.
            lock (requests) return requests.FindLast(r => r.StartsWith(start));
        }


        static IHTMLElement Element(object document, string tag, int index)
        {
            // Returns the element with that tag at a zero-based position, so 0 and 1 pick the
            // first and second input.
            return (IHTMLElement)((HTMLDocument)document).getElementsByTagName(tag).item(index, index);
        }

        // Plays the steps in a new browser and waits for StopPlaying.
        static WebBrowserClass Play(ArrayList steps, Action<Navigator> hook = null)
        {
            // Each call uses a new browser, so steps from earlier tests do not carry over.
            WebBrowserClass browser = new WebBrowserClass();
            Navigator navigator = new Navigator(browser);
            ManualResetEvent stopped = new ManualResetEvent(false);
            navigator.StopPlaying += (s, e) => stopped.Set();
            // The hook runs before SetNavigations and Play, so its handlers are attached before
            // the first step plays.
            if (hook != null) hook(navigator);
            navigator.SetNavigations(steps);
            navigator.Play();
            // Fails the test if StopPlaying has not fired within 30 seconds.
            Assert.True(stopped.WaitOne(30000), "playback did not end");
            return browser;
        }

        [Fact]
        public void RecordsTypedAddressAndClickedLink()
        {
            string b = Page(dir, "b.html", "<html><body>b</body></html>");
            string a = Page(dir, "a.html", "<html><body><a href='b.html'>to b</a></body></html>");
            WebBrowserClass browser = new WebBrowserClass();
            Recorder recorder = new Recorder(browser);
            int added = 0;
            // Counts the steps as they are added: one for the typed address and one for the
            // clicked link.
            recorder.BeforeAddNav += (s, e) => added++;
            recorder.StartRecording();
            Go(browser, a);
            Element(browser.Document, "a", 0).click();
            recorder.StopRecording();

            ArrayList steps = recorder.GetNavigations();
            Assert.Equal(new[] { a, b }, new[] { ((Navigate)steps[0]).Url, ((Navigate)steps[1]).Url });
            Assert.True(steps[0] is RegularNavigate && steps[1] is RegularNavigate);
            Assert.Equal(2, added);
        }

        [Fact]
        public void RecordsSubmittedFormWithPostDataAndCookies()
        {
            // The form page sets sid=abc, so the recorded POST step must carry that cookie.
            pages["/form"] = new[] { "<html><body><form method='post' action='/post'><input name='who'><input type='submit' value='Send'></form></body></html>", "sid=abc" };
            WebBrowserClass browser = new WebBrowserClass();
            Recorder recorder = new Recorder(browser);
            recorder.TraceUserAction = true;
            recorder.StartRecording();
            Go(browser, site + "form");
            ((IHTMLInputElement)Element(browser.Document, "input", 0)).value = "Ann Lee";
            Element(browser.Document, "input", 1).click();
            recorder.StopRecording();

            Navigate post = (Navigate)recorder.GetNavigations()[1];
            Assert.Equal(site + "post", post.Url);
            // The space in the typed value is URL-encoded as a plus sign.
            Assert.Equal("who=Ann+Lee", post.PostDataString);
            Assert.Contains("application/x-www-form-urlencoded", post.Headers);
            Assert.Contains("sid=abc", post.Cookies);
            // Checks that the server also received the POST with exactly this body.
            Assert.NotNull(LastRequest("POST /post who=Ann+Lee "));
        }

        [Fact]
        public void RecordsNavigationInANamedFrame()
        {
            Page(dir, "main.html", "<html><body>main</body></html>");
            string next = Page(dir, "next.html", "<html><body>next</body></html>");
            Page(dir, "menu.html", "<html><body><a href='next.html' target='main'>next</a></body></html>");
            string frames = Page(dir, "frames.html", "<html><frameset cols='20%,80%'><frame name='menu' src='menu.html'><frame name='main' src='main.html'></frameset></html>");
            WebBrowserClass browser = new WebBrowserClass();
            Recorder recorder = new Recorder(browser);
            recorder.TraceUserAction = true;
            recorder.StartRecording();
            Go(browser, frames);
            // frames.item takes its argument by ref as an object, so the frame name is boxed in a
            // variable.
            object menu = "menu";
            Element(((IHTMLWindow2)((HTMLDocument)browser.Document).frames.item(ref menu)).document, "a", 0).click();
            recorder.StopRecording();

            ArrayList steps = recorder.GetNavigations();
            // The link targets the frame named main, so the last step is frame-named, with the
            // linked page as its URL.
            FrameNamedNavigate last = (FrameNamedNavigate)steps[steps.Count - 1];
            Assert.Equal("main", last.FrameName);
            Assert.Equal(next, last.Url);
            Assert.Equal(frames, ((Navigate)steps[0]).Url);
        }

        [Fact]
        public void RecordsLinksTargetingTheirOwnOrParentFrame()
        {
            string c = Page(dir, "c.html", "<html><body>c</body></html>");
            string b = Page(dir, "b.html", "<html><body><a href='c.html' target='_self'>to c</a></body></html>");
            string a = Page(dir, "a.html", "<html><body><a href='b.html'>to b</a></body></html>");
            Page(dir, "inner.html", "<html><body><a href='c.html' target='_parent'>to c</a></body></html>");
            Page(dir, "outer.html", "<html><frameset><frame name='inner' src='inner.html'></frameset></html>");
            string top = Page(dir, "top.html", "<html><body><a href='outer.html'>outer</a></body></html>");
            WebBrowserClass browser = new WebBrowserClass();
            Recorder recorder = new Recorder(browser);
            recorder.TraceUserAction = true;
            recorder.StartRecording();
            Go(browser, a);
            Element(browser.Document, "a", 0).click();
            // The second click follows the _self link on b, so the third step is c, recorded as a
            // regular navigation.
            Element(browser.Document, "a", 0).click();
            Assert.Equal(c, ((Navigate)recorder.GetNavigations()[2]).Url);
            Assert.IsType<RegularNavigate>(recorder.GetNavigations()[2]);

            recorder.StartRecording();
            Go(browser, top);
            Element(browser.Document, "a", 0).click();
            object inner = "inner";
            // The _parent link inside the inner frame replaces the frameset page, and the
            // assertions below expect c as a regular navigation at the same index.
            Element(((IHTMLWindow2)((HTMLDocument)browser.Document).frames.item(ref inner)).document, "a", 0).click();
            recorder.StopRecording();
            Assert.Equal(c, ((Navigate)recorder.GetNavigations()[2]).Url);
            Assert.IsType<RegularNavigate>(recorder.GetNavigations()[2]);
        }

        [Fact]
        public void SavedStepsLoadBackUnchanged()
        {
            RegularNavigate regular = new RegularNavigate("http://127.0.0.1/a?x=1");
            regular.PostDataString = "a=1&b=%20";
            regular.Cookies = "sid=abc";
            regular.Headers = "Content-Type: application/x-www-form-urlencoded\r\n";
            regular.Asks["a"] = new AskParamItem("Value of a?", true);
            FrameNamedNavigate named = new FrameNamedNavigate("http://127.0.0.1/b");
            named.FrameName = "main";
            FramePathNavigate path = new FramePathNavigate { Url = "http://127.0.0.1/c", FramePath = "1.0" };
            FormDataContainer form = new FormDataContainer { FormPath = "::html.0::body.0::form.0", FormName = "f" };
            form.Add(new FormDataRegular("q", "hello"));
            FormNavigate action = new FormNavigate { Url = "onsubmit", EventType = "onsubmit", ElementPath = "::html.0::body.0::form.0::input.1", FormData = new[] { form } };
            string file = Path.Combine(dir, "steps.xml");

            // Saves one step of each kind to an XML file and loads it back, so every field checked
            // below has survived a file round trip.
            SavingEngine.Save(file, new ArrayList { regular, named, path, action });
            ArrayList loaded = SavingEngine.Load(file);

            RegularNavigate r = (RegularNavigate)loaded[0];
            Assert.Equal(new[] { regular.Url, regular.PostDataString, regular.Cookies, regular.Headers }, new[] { r.Url, r.PostDataString, r.Cookies, r.Headers });
            Assert.Equal("Value of a?", ((AskParamItem)r.Asks["a"]).Question);
            Assert.True(((AskParamItem)r.Asks["a"]).OnQuery);
            Assert.Equal("main", ((FrameNamedNavigate)loaded[1]).FrameName);
            Assert.Equal("1.0", ((FramePathNavigate)loaded[2]).FramePath);
            FormNavigate f = (FormNavigate)loaded[3];
            Assert.Equal(new[] { action.Url, action.EventType, action.ElementPath }, new[] { f.Url, f.EventType, f.ElementPath });
            // PostData was never set on the form step and loads back as null.
            Assert.Null(f.PostData);
            // The form's fields come back as the encoded string q=hello.
            Assert.Equal(new[] { form.FormPath, form.FormName, "q=hello" }, new[] { f.FormData[0].FormPath, f.FormData[0].FormName, f.FormData[0].DataString });
        }

        [Fact]
        public void PlaysGetAndPostStepsInOrder()
        {
            RegularNavigate get = new RegularNavigate(site + "list?page=2");
            RegularNavigate post = new RegularNavigate(site + "save");
            post.PostDataString = "name=Bob";
            List<string> played = new List<string>(), completed = new List<string>();
            WebBrowserClass browser = Play(new ArrayList { get, post }, n =>
            {
                n.BeforePlItem += (s, e) => played.Add(e.NavItem.Url);
                // The DocComplete handler has a ref parameter, so the lambda must spell out its
                // parameter types.
                n.DocComplete += (object s, Navigate item, SHDocVw.WebBrowser w, ref bool parse) => completed.Add(w.LocationURL);
            });

            Assert.Equal(new[] { get.Url, post.Url }, played);
            Assert.Contains(post.Url, completed);
            Assert.NotNull(LastRequest("GET /list?page=2 "));
            Assert.NotNull(LastRequest("POST /save name=Bob "));
            // Playback leaves the browser on the last step's page.
            Assert.Equal(post.Url, browser.LocationURL);
        }

        [Fact]
        public void StoppedPlaybackLeavesNoHandlerOnTheBrowser()
        {
            WebBrowserClass browser = new WebBrowserClass();
            Navigator navigator = new Navigator(browser);
            ManualResetEvent playing = new ManualResetEvent(false);
            int completed = 0;
            navigator.DocComplete += (object s, Navigate item, SHDocVw.WebBrowser w, ref bool parse) => completed++;
            // This handler never returns, so the player thread stays inside the first step until
            // Stop ends it from outside.
            navigator.BeforePlItem += (s, e) => { playing.Set(); while (true) Thread.SpinWait(100); };
            navigator.SetNavigations(new ArrayList { new RegularNavigate(site + "one") });
            navigator.Play();
            Assert.True(playing.WaitOne(30000));
            navigator.Stop();
            // Joining playerThr proves that Stop ended the player thread.
            Assert.True(navigator.playerThr.Join(30000));

            Go(browser, site + "two");
            // Navigating the same browser after Stop must not reach the navigator's DocComplete
            // handler.
            Assert.Equal(0, completed);
        }

        [Fact]
        public void PlaysCookiesRefreshedFromTheBrowser()
        {
            // login sets token=fresh, while the next step was recorded with token=stale; with
            // TraceCookies on, the account request must carry the browser's current cookie.
            pages["/login"] = new[] { "<html><body>in</body></html>", "token=fresh" };
            RegularNavigate login = new RegularNavigate(site + "login");
            RegularNavigate account = new RegularNavigate(site + "account");
            account.Cookies = "token=stale";
            Play(new ArrayList { login, account }, n => n.TraceCookies = true);

            Assert.Contains("token=fresh", LastRequest("GET /account"));
            Assert.DoesNotContain("stale", LastRequest("GET /account"));
        }

        [Fact]
        public void PlaysPostDataWithTheHiddenFieldsOfTheLivePage()
        {
            // The live page's hidden field holds tok=new; with TraceHidden on, playback replaces
            // the recorded tok=old and keeps name=Bob.
            pages["/edit"] = new[] { "<html><body><form method='post' action='/save'><input type='hidden' name='tok' value='new'><input name='name'></form></body></html>" };
            RegularNavigate edit = new RegularNavigate(site + "edit");
            RegularNavigate save = new RegularNavigate(site + "save");
            save.PostDataString = "tok=old&name=Bob";
            Play(new ArrayList { edit, save }, n => n.TraceHidden = true);

            Assert.NotNull(LastRequest("POST /save tok=new&name=Bob "));
        }

        [Fact]
        public void PlaysARecordedFormStepWithItsFields()
        {
            // The form's action points at the loopback server and it has no method, so submitting
            // sends a GET with the fields in the query.
            string form = Page(dir, "search.html", "<html><body><form action='" + site + "result' onsubmit='return true'><input name='q'><input type='submit' value='Find'></form></body></html>");
            WebBrowserClass browser = new WebBrowserClass();
            Recorder recorder = new Recorder(browser);
            recorder.TraceUserAction = true;
            recorder.StartRecording();
            Go(browser, form);
            ((IHTMLInputElement)Element(browser.Document, "input", 0)).value = "green tea";
            Element(browser.Document, "input", 1).click();
            recorder.StopRecording();
            ArrayList steps = recorder.GetNavigations();
            Assert.Equal("onsubmit", ((FormNavigate)steps[1]).EventType);
            // Clears the log so that the assertion below can only match the request made during
            // playback, not the one made during recording.
            lock (requests) requests.Clear();

            Play(steps);

            Assert.NotNull(LastRequest("GET /result?q=green+tea "));
        }
    }
}
