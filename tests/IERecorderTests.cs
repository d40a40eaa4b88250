/*
 * Drives the recorder panel MainRec through its buttons as a user would. The constructor docks it
 * beside an AxWebBrowser on a shown form, hands it the browser's WebBrowserClass through SetSite,
 * writes three linked pages to a temporary folder, and empties the panel's registry key after
 * saving its values. Tests reach the panel's buttons, tree, status panels and navigations list
 * through their private fields. Dialogs the panel opens are answered by a timer that takes one
 * queued action per dialog, so a test enqueues its answers in the order the dialogs will open and
 * before the click that opens them. Dispose puts the registry values back and deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxSHDocVw;
using IERecorder;
using Microsoft.Win32;
using mshtml;
using RecorderEngine;
using SHDocVw;
using UserActionsEngine;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    // Each job of the recorder panel (IERecorder.MainRec) from its buttons, with the panel docked beside the
    // stand-in browser and handed it as Internet Explorer does (examples/IERecorderHost.cs), over pages
    // written to a temporary folder. Its dialogs are answered from a timer. The panel's registry key
    // (settings, recent files) starts empty but for Path (the logs' folder) and is put back afterwards.
    public class IERecorderTests : IDisposable
    {
        /// <summary>
        /// Under HKEY_LOCAL_MACHINE, so running these tests needs rights to write there.
        /// </summary>
        const string Key = @"SOFTWARE\Veldaren software Inc\IE Recorder\1.0";
        readonly string dir = Path.Combine(Path.GetTempPath(), "ierecorder-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Values found under the key before the test, with those of the Recent subkey prefixed
        /// "Recent\", for Dispose to restore.
        /// </summary>
        readonly Dictionary<string, object> saved = new Dictionary<string, object>();
        readonly Form host = new Form();
        readonly AxWebBrowser browser = new AxWebBrowser { Dock = DockStyle.Fill };
        readonly MainRec panel;
        readonly string start, search;
        /// <summary>
        /// Every URL BeforeNavigate2 reports; it is written and read only under a lock on the list.
        /// </summary>
        readonly List<string> visited = new List<string>();
        /// <summary>
        /// One answer per dialog, in the order the dialogs will come; a dialog that finds the queue
        /// empty is left open.
        /// </summary>
        readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        readonly Timer answering = new Timer { Interval = 100 };
        int blocked; // ticks a block window has stayed up: past 10 s it is closed, and the block test fails

        public IERecorderTests()
        {
            Directory.CreateDirectory(dir);
            // start.html links to search.html, whose form sends field q to results.html.
            start = Page(dir, "start.html", "<html><body><a href='search.html'>search</a></body></html>");
            search = Page(dir, "search.html", "<html><body><form action='results.html' onsubmit='return true'><input name='q'><input type='submit' value='Find'></form></body></html>");
            Page(dir, "results.html", "<html><body>results</body></html>");
            RegistryKey key = Registry.LocalMachine.CreateSubKey(Key);
            // CreateSubKey opens the key if it already exists; its values and those of Recent are
            // copied before the whole tree is deleted.
            foreach (string name in key.GetValueNames()) saved[name] = key.GetValue(name);
            foreach (string name in key.CreateSubKey("Recent").GetValueNames()) saved["Recent\\" + name] = key.OpenSubKey("Recent").GetValue(name);
            // Passing false means a key that does not exist raises no error.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            Registry.LocalMachine.CreateSubKey(Key).SetValue("Path", dir);

            panel = new MainRec { Dock = DockStyle.Left };
            host.Controls.Add(browser);
            host.Controls.Add(panel);
            // The form is shown before GetOcx is called, so the browser's ActiveX object exists by
            // then.
            host.Show();
            panel.SetSite((WebBrowserClass)browser.GetOcx());
            // Records each navigation's URL, which the multiple-run test filters and compares.
            Explorer.BeforeNavigate2 += (object pDisp, ref object url, ref object flags, ref object frame, ref object post, ref object headers, ref bool cancel) =>
            {
                lock (visited) visited.Add((string)url);
            };
            // Loads start.html so the browser holds a document before any test begins.
            Go(start);
            answering.Tick += (s, e) =>
            {
                // Any visible form other than the host and a BlockWindow is taken as the dialog.
                // An answer must close or replace it, or the next tick hands the next queued
                // answer to the same form.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != host && f.Visible && !(f is BlockWindow));
                if (dialog != null && answers.Count > 0) answers.Dequeue()(dialog);
                Form block = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is BlockWindow && f.Visible);
                // blocked is never reset, so it counts every tick that any block window is visible
                // during a test; the hundredth tick, at 100 ms each, is ten seconds.
                if (block != null && ++blocked == 100) block.Close();
            };
            answering.Start();
        }

        public void Dispose()
        {
            // The timer goes first, so no tick runs against forms being disposed.
            answering.Dispose();
            host.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(Key);
            foreach (KeyValuePair<string, object> v in saved)
                if (v.Key.StartsWith("Recent\\")) key.CreateSubKey("Recent").SetValue(v.Key.Substring(7), v.Value);
                else key.SetValue(v.Key, v.Value);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The same object the panel received through SetSite.
        /// </summary>
        WebBrowserClass Explorer { get { return (WebBrowserClass)browser.GetOcx(); } }

        void Go(string url)
        {
            Helpers.Go(Explorer, url);
        }

        IHTMLElement Element(string tag, int index)
        {
            // item accepts a name or an index as its first argument; a number selects by position
            // among the tag's elements.
            return (IHTMLElement)((HTMLDocument)Explorer.Document).getElementsByTagName(tag).item(index, index);
        }

        void Click(string button)
        {
            C<Button>(panel, button).PerformClick();
        }

        /// <summary>
        /// Depth first, starting with c itself; returns the first match in control order, or null
        /// when nothing matches.
        /// </summary>
        static T Find<T>(Control c, Func<T, bool> match) where T : Control
        {
            if (c is T && match((T)c)) return (T)c;
            foreach (Control child in c.Controls)
            {
                T found = Find(child, match);
                if (found != null) return found;
            }
            return null;
        }

        static void Press(Form dialog, string text)
        {
            // Captions are trimmed, so a button whose text has padding still matches.
            Find<Button>(dialog, b => b.Text.Trim() == text).PerformClick();
        }

        // A file dialog: the path goes in its file name box (the one that takes typing), then its button.
        static Action<Form> FileDialog(string path, string button)
        {
            return f => { Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path; Press(f, button); };
        }

        string[] Tree()
        {
            // Texts of the top-level nodes only, one per step.
            return C<TreeView>(panel, "trMain").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>
        /// Play and the multiple run both wait for this panel to read "idle".
        /// </summary>
        string Mode { get { return C<StatusBarPanel>(panel, "stMode").Text.Trim(); } }

        // From the search page: rec, type a query, submit the form (a form step), stop.
        void Record()
        {
            // Recording starts after start.html has loaded, so start is not a step; the link click
            // and the submit give two steps, search's URL and "action: onsubmit".
            Go(start);
            Click("bRec");
            // The only link on start.html, which leads to search.
            Element("a", 0).click();
            ((IHTMLInputElement)Element("input", 0)).value = "green tea";
            // Input 1 is the Find submit button; input 0 is the q box filled just above.
            Element("input", 1).click();
            // A second press of the same button ends recording.
            Click("bRec");
        }

        void Play()
        {
            Click("bPlay");
            // Play returns only once the mode is back to idle, within the 30-second limit Wait
            // sets.
            Wait(() => Mode == "idle");
        }

        // Opens steps through the panel's load button, from a file written by the recorder engine.
        void Open(params Navigate[] steps)
        {
            string file = Path.Combine(dir, "open.xml");
            SavingEngine.Save(file, new ArrayList(steps));
            // Queued before the click, because the click shows the dialog.
            answers.Enqueue(FileDialog(file, "Open"));
            Click("bLoad");
        }

        void Select(int node)
        {
            TreeView tree = C<TreeView>(panel, "trMain");
            // The view, edit and delete buttons act on the selected step.
            tree.SelectedNode = tree.Nodes[node];
        }

        [Fact]
        public void RecordsABrowsingSessionIntoTheTree()
        {
            Record();

            Assert.Equal(new[] { search, "action: onsubmit" }, Tree());
            // The count panel shows the two recorded steps.
            Assert.Equal("2", C<StatusBarPanel>(panel, "stCount").Text);
            Assert.True(C<Button>(panel, "bPlay").Enabled && C<Button>(panel, "bSave").Enabled);
        }

        [Fact]
        public void ShowsTheBlockWindowWhileAPageLoadsAndClosesIt()
        {
            int shown = 0, closed = 0;
            // The panel's recorder, read from its private field.
            Recorder recorder = C<Recorder>(panel, "recEng");
            // Raised after the panel's own handlers: the window was up, and is closed again.
            recorder.BeforeBlock += (s, w) => shown++;
            recorder.BeforeUnBlock += (s, w) => closed++;

            // Recording stays on until the window has come and gone, as it does while a user waits
            // for the page: the recorder's threads block and unblock only while it records.
            Go(start);
            Click("bRec");
            Element("a", 0).click();
            Wait(() => shown > 0 && closed > 0);
            Click("bRec");

            // If blocked reached 100, the timer closed the window after ten seconds and the page
            // never released it.
            Assert.True(blocked < 100, "the block window stayed up");
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is BlockWindow && f.Visible);
        }

        [Fact]
        public void PlaysTheStepsBackHighlightingEachWithTheDelay()
        {
            Record();
            // One second per step, so two steps give the 2000 ms lower bound below.
            ConfigurationKeeper.appSet.PlayingDelay = 1;
            HashSet<string> bold = new HashSet<string>();
            TreeView tree = C<TreeView>(panel, "trMain");

            Stopwatch watch = Stopwatch.StartNew();
            Click("bPlay");
            // Bold nodes are sampled on every poll, since a node stays bold only while its step
            // plays.
            Wait(() =>
            {
                foreach (TreeNode n in tree.Nodes)
                    if (n.NodeFont != null && n.NodeFont.Bold) bold.Add(n.Text.Trim());
                return Mode == "idle";
            });

            // Two steps at a one-second delay each take at least 2000 ms.
            Assert.True(watch.ElapsedMilliseconds >= 2000);
            // Every node was bold at some point; sorting by tree position makes the comparison
            // independent of the set's order.
            Assert.Equal(Tree(), bold.OrderBy(t => Array.IndexOf(Tree(), t)).ToArray());
            // Playback filled q again and submitted, so the page ends on results.html?q=green+tea,
            // with the space encoded as a plus.
            Assert.Equal(new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?q=green+tea", Explorer.LocationURL);
            // Highlighting is undone afterwards: no node keeps a bold font or a trailing space in
            // its text.
            Assert.DoesNotContain(tree.Nodes.Cast<TreeNode>(), n => n.NodeFont.Bold || n.Text.EndsWith(" "));
            // The buttons shown on selection were made on the panel's thread, so they take clicks.
            Assert.False(C<Button>(panel, "bView").InvokeRequired);
        }

        [Fact]
        public void SavesLoadsAndReopensFromTheRecentMenu()
        {
            string file = Path.Combine(dir, "steps.xml");
            Record();
            answers.Enqueue(FileDialog(file, "Save"));
            Click("bSave");
            // The saved file loads back with both steps.
            Assert.Equal(2, SavingEngine.Load(file).Count);
            RegistryKey recentFiles = Registry.LocalMachine.OpenSubKey(Key + @"\Recent");
            // Saving adds the file to Recent as its only value.
            Assert.Equal(new object[] { file }, recentFiles.GetValueNames().Select(n => recentFiles.GetValue(n)));

            // The steps are saved, so closing asks nothing and no answer is queued.
            Click("bClose");
            answers.Enqueue(FileDialog(file, "Open"));
            Click("bLoad");
            Assert.Equal(new[] { search, "action: onsubmit" }, Tree());

            Click("bClose");
            // makeMenu is private and is called by reflection; the expected item is numbered from
            // 1 and shows only the file's name.
            ContextMenu recent = (ContextMenu)typeof(MainRec).GetMethod("makeMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, null);
            Assert.Equal("1. steps.xml", recent.MenuItems[0].Text);
            recent.MenuItems[0].PerformClick();
            Assert.Equal(new[] { search, "action: onsubmit" }, Tree());
        }

        [Fact]
        public void KeepsOnlyTheNewestRecentFileWhenSetToKeepNone()
        {
            // A limit of zero recent files.
            ConfigurationKeeper.appSet.RecentItems = 0;
            ConfigurationKeeper keeper = C<ConfigurationKeeper>(panel, "confKeep");
            MethodInfo add = typeof(ConfigurationKeeper).GetMethod("AddRecent", BindingFlags.NonPublic | BindingFlags.Instance);
            // On a thread of its own, so a hang fails the test instead of stopping the run.
            System.Threading.Thread adding = new System.Threading.Thread(() =>
            {
                add.Invoke(keeper, new object[] { "a.xml" });
                add.Invoke(keeper, new object[] { "b.xml" });
            }) { IsBackground = true };
            adding.Start();

            Assert.True(adding.Join(10000), "adding a recent file hung");
            RegistryKey recentFiles = Registry.LocalMachine.OpenSubKey(Key + @"\Recent");
            // With a limit of zero the list still keeps one entry, the newest file.
            Assert.Equal(new object[] { "b.xml" }, recentFiles.GetValueNames().Select(n => recentFiles.GetValue(n)));
        }

        [Fact]
        public void CloseAsksToSaveTheUnsavedSteps()
        {
            string file = Path.Combine(dir, "closed.xml");
            Record();
            // "Yes" to the question about saving, then Cancel in the file dialog that follows it.
            answers.Enqueue(f => Press(f, "Yes"));
            answers.Enqueue(f => Press(f, "Cancel"));
            Click("bClose");
            // The save was cancelled: the steps stay open.
            Assert.Equal(new[] { search, "action: onsubmit" }, Tree());
            answers.Enqueue(f => Press(f, "Yes"));
            // This time the save goes through, into closed.xml.
            answers.Enqueue(FileDialog(file, "Save"));

            Click("bClose");

            // The steps were saved, so closing empties the tree.
            Assert.Empty(Tree());
            Assert.Equal(2, SavingEngine.Load(file).Count);
        }

        [Fact]
        public void ViewsAStep()
        {
            // Port 1 is never contacted here, because the step is only opened and viewed, not
            // played.
            Open(new RegularNavigate("http://127.0.0.1:1/list?page=2") { Cookies = "sid=7" });
            string text = null;
            // The view dialog's text is read from its first text box before the dialog is closed.
            answers.Enqueue(f => { text = Find<TextBox>(f, t => true).Text; f.Close(); });

            Select(0);
            Click("bView");

            Assert.Contains("Url: http://127.0.0.1:1/list?page=2", text);
            Assert.Contains("Cookies: sid=7", text);
        }

        [Fact]
        public void EditsTheQueryPostCookieAndLoginOfAUrlStep()
        {
            // One query field (q), one post field (page) and one cookie (sid), with page asked for
            // at run time.
            RegularNavigate step = new RegularNavigate("http://127.0.0.1:1/find?q=tea") { PostDataString = "page=1", Cookies = "sid=7" };
            step.Asks["page"] = new AskParamItem("Which page?", false);
            Open(step);
            answers.Enqueue(f =>
            {
                // Each table holds one row here: q for the query, page for the post data, sid for
                // the cookies and the login for AUTH.
                DataRow q = C<DataSet>(f, "GETdataSet").Tables[0].Rows[0];
                // Setting varAsk with a question adds an ask for q.
                q["varAsk"] = true;
                q["valAsk"] = "Which tea?";
                // Clearing varAsk drops page's ask, and its value becomes 2.
                C<DataSet>(f, "POSTdataSet").Tables[0].Rows[0]["varAsk"] = false;
                C<DataSet>(f, "POSTdataSet").Tables[0].Rows[0]["val"] = "2";
                C<DataSet>(f, "COOKIESdataSet").Tables[0].Rows[0]["val"] = "8";
                C<DataSet>(f, "AUTHdataSet").Tables[0].Rows[0]["val"] = "bob";
                Press(f, "Ok");
            });

            Select(0);
            Click("bEdit");

            // The edited step is read back from the panel's list at the same index.
            step = (RegularNavigate)C<ArrayList>(panel, "navigations")[0];
            Assert.Equal("Which tea?", ((AskParamItem)step.Asks["q"]).Question);
            Assert.False(step.Asks.ContainsKey("page"));
            Assert.Equal("page=2", step.PostDataString);
            Assert.Equal("sid=8", step.Cookies);
            Assert.StartsWith("http://bob@127.0.0.1:1/find", step.Url);
            // An edit leaves unsaved changes, so Save is enabled.
            Assert.True(C<Button>(panel, "bSave").Enabled);
        }

        [Fact]
        public void EditsTheFieldsOfAFormStep()
        {
            FormDataContainer form = new FormDataContainer();
            form.Add(new FormDataRegular("q", "tea"));
            // One form container holding a single field, q with the value tea.
            Open(new FormNavigate { Url = "onsubmit", EventType = "onsubmit", ElementPath = "::html.0::body.0::form.0", FormData = new[] { form } });
            answers.Enqueue(f =>
            {
                // Row 0 is q, the container's only field.
                DataRow q = C<DataTable>(f, "dt").Rows[0];
                q["val"] = "mint";
                q["varAsk"] = true;
                q["valAsk"] = "Which tea?";
                Press(f, "Ok");
            });

            Select(0);
            Click("bEdit");

            FormNavigate step = (FormNavigate)C<ArrayList>(panel, "navigations")[0];
            // FormData[0][0] is the first field of the first container.
            Assert.Equal("mint", ((FormDataRegular)step.FormData[0][0]).Value);
            Assert.Equal("Which tea?", ((AskParamItem)step.Asks["q"]).Question);
            Assert.True(C<Button>(panel, "bSave").Enabled);
        }

        [Fact]
        public void DeletesAStep()
        {
            Open(new RegularNavigate("http://127.0.0.1:1/a"), new RegularNavigate("http://127.0.0.1:1/b"));

            Select(0);
            Click("bDelete");

            // Deleting node 0 leaves only b, in both the tree and the navigations list.
            Assert.Equal(new[] { "http://127.0.0.1:1/b" }, Tree());
            Assert.Single(C<ArrayList>(panel, "navigations"));
            Assert.True(C<Button>(panel, "bSave").Enabled);
        }

        [Fact]
        public void OptionsAreSavedOnOkAndUndoneOnCancel()
        {
            // OK after setting PlayingDelay to 3, which is expected to reach both the registry and
            // appSet.
            answers.Enqueue(f => { ((AppSettings)Find<PropertyGrid>(f, g => true).SelectedObject).PlayingDelay = 3; Press(f, "Ok"); });
            Click("bOptions");
            // Cancel after changing two settings, which are expected to be undone.
            answers.Enqueue(f =>
            {
                AppSettings set = (AppSettings)Find<PropertyGrid>(f, g => true).SelectedObject;
                set.PlayingDelay = 9;
                set.TraceHidden = true;
                Press(f, "Cancel");
            });
            Click("bOptions");

            // Stored as the value "playingDelay" under the panel's key.
            Assert.Equal(3, Registry.LocalMachine.OpenSubKey(Key).GetValue("playingDelay"));
            Assert.Equal(3, ConfigurationKeeper.appSet.PlayingDelay);
            Assert.False(ConfigurationKeeper.appSet.TraceHidden);
        }

        [Fact]
        public void AnswersTheQuestionsAskedDuringPlayback()
        {
            RegularNavigate step = new RegularNavigate(new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?q=tea");
            step.Asks["q"] = new AskParamItem("Which tea?", false);
            Open(step);
            // The question dialog's text box gets the answer "mint".
            answers.Enqueue(f => { Find<TextBox>(f, t => true).Text = "mint"; Press(f, "Ok"); });

            Play();

            // The answer replaced q=tea in the played URL.
            Assert.EndsWith("results.html?q=mint", Explorer.LocationURL);
        }

        [Fact]
        public void MultipleRunPlaysOncePerParameterSet()
        {
            RegularNavigate step = new RegularNavigate(new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?q=tea");
            step.Asks["q"] = new AskParamItem("Which tea?", false);
            Open(step);
            answers.Enqueue(f =>
            {
                // "next >" leads to the page whose table holds one parameter set per row.
                Press(f, "next >");
                DataTable sets = C<DataTable>(C<object>(f, "mParams1"), "dt");
                sets.Rows.Add("oolong");
                sets.Rows.Add("mint");
                Press(f, "finish");
            });
            // Cleared so that only navigations from the multiple run are counted.
            lock (visited) visited.Clear();

            Click("bMultiple");
            Wait(() => Mode == "idle");

            // One visit to results per set, in table order, q=oolong then q=mint; the step's own
            // q=tea never appears.
            lock (visited) Assert.Equal(new[] { "q=oolong", "q=mint" }, visited.Where(u => u.Contains("results.html")).Select(u => u.Substring(u.IndexOf('?') + 1)));
        }

        [Fact]
        public void LogsRecordingAndPlayback()
        {
            // Logs are written under the Path value set in the constructor, in its logs folder.
            ConfigurationKeeper.appSet.EnableLogging = true;

            Record();
            Play();

            Assert.Contains("BeforeNavigate2 (Url: " + search, File.ReadAllText(Path.Combine(dir, "logs", "rec.log")));
            // rec.log records the navigation to search, and play.log records a finished document
            // load.
            Assert.Contains("Document Complete", File.ReadAllText(Path.Combine(dir, "logs", "play.log")));
        }
    }
}
