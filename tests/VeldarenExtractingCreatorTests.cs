/*
 * Drives the creator wizard through its steps (file choice, recording, extraction, extra logic,
 * download, settings, finished) over four generated pages, checking its private state after each
 * button. The wizard reads and writes a licence file and registry keys. The constructor therefore
 * saves and removes them, and Dispose puts them back. Every opened wizard is kept so Dispose can
 * detach its closing handler, stop its registration service and dispose it. Tests that start past
 * the first steps get a project file written directly by the saving engine instead of recording
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using mshtml;
using MySql.Data.MySqlClient;
using RecorderEngine;
using SHDocVw;
using TelneBex;
using Veldaren.ExtractingCreator;
using Xunit;
using static Tests.Helpers;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    // The creator wizard (Veldaren.ExtractingCreator.Form1) as Main starts it, driven through its buttons and its pages' controls
    // over pages written to a temporary folder. Form1 holds the licence check: the tests run unregistered
    // from no licence store (as CaldaVioTests), and the recent-projects list is put back afterwards.
    [Collection("Licence store")]
    public class VeldarenExtractingCreatorTests : IDisposable
    {
        /// <summary>
        /// The licence file under the common application data folder. Its bytes are kept while the
        /// tests run without it.
        /// </summary>
        static readonly string licence = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Veldaren", "Licenses.xml");
        /// <summary>
        /// The stamp is the default value of the first key, under the current user. The
        /// recent-projects list is stored as values of the second key, under the local machine.
        /// </summary>
        const string stampKey = @"SOFTWARE\Veldaren software Inc", recentKey = @"SOFTWARE\Veldaren software Inc\Veldaren.Extractor\1.0\Recent";
        readonly byte[] savedLicence;
        readonly object savedStamp;
        readonly Dictionary<string, object> savedRecent = new Dictionary<string, object>();
        readonly string dir = Path.Combine(Path.GetTempPath(), "creator-tests-" + Guid.NewGuid().ToString("N"));
        readonly List<Form1> forms = new List<Form1>();
        readonly Navigate index, list, book, list2;

        public VeldarenExtractingCreatorTests()
        {
            // Reading the bytes before deleting the file lets Dispose write back exactly what was
            // there.
            if (File.Exists(licence)) { savedLicence = File.ReadAllBytes(licence); File.Delete(licence); }
            // If the key does not exist, k is null and the saved stamp stays null.
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(stampKey)) savedStamp = k?.GetValue(null);
            // CreateSubKey opens the key or makes it. Every value is copied and then deleted, so
            // the recent list starts empty.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(recentKey))
                foreach (string name in k.GetValueNames()) { savedRecent[name] = k.GetValue(name); k.DeleteValue(name); }

            Directory.CreateDirectory(dir);
            // Three rows, each with a link to book{n}.html and a price of n+4, giving Alpha 5.00,
            // Beta 6.00 and Gamma 7.00.
            string rows = string.Join("", new[] { "Alpha", "Beta", "Gamma" }.Select((t, i) => "<tr><td><a href='book" + (i + 1) + ".html'>" + t + "</a></td><td>" + (i + 5) + ".00</td></tr>"));
            index = new RegularNavigate(Page(dir, "index.html", "<html><body><a href='list.html'>Books</a></body></html>"));
            list = new RegularNavigate(Page(dir, "list.html", "<html><body><table>" + rows + "</table><a href='list2.html'>Next page</a></body></html>"));
            book = new RegularNavigate(Page(dir, "book1.html", "<html><body><table><tr><td>Author</td><td>Ann</td></tr></table></body></html>"));
            // The second list page has the same rows but no next-page link.
            list2 = new RegularNavigate(Page(dir, "list2.html", "<html><body><table>" + rows + "</table></body></html>"));
        }

        public void Dispose()
        {
            foreach (Form1 form in forms)
            {
                // Closing Form1 ends the process: its handler is taken off before the window goes.
                form.Closing -= (System.ComponentModel.CancelEventHandler)Delegate.CreateDelegate(typeof(System.ComponentModel.CancelEventHandler), form, typeof(Form1).GetMethod("Form1_Closing", BindingFlags.Instance | BindingFlags.NonPublic));
                ((CaldaVio.Registration)F(form, "registrator")).StopService();
                form.Dispose();
            }
            // If a licence existed it is restored; otherwise any file the wizard made is deleted.
            if (savedLicence != null) File.WriteAllBytes(licence, savedLicence); else File.Delete(licence);
            if (savedStamp != null) using (RegistryKey k = Registry.CurrentUser.CreateSubKey(stampKey)) k.SetValue(null, savedStamp);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(recentKey))
            {
                // Values the test added are removed before the saved ones are written back.
                foreach (string name in k.GetValueNames()) k.DeleteValue(name);
                foreach (var v in savedRecent) k.SetValue(v.Key, v.Value);
            }
            Directory.Delete(dir, true);
        }


        Form1 Open(params string[] args)
        {
            // The arguments are passed as the wizard's command line, for example a project path.
            Form1 form = new Form1(args);
            forms.Add(form);
            form.Show();
            Application.DoEvents();
            return form;
        }
        static string State(Form1 form) { return F(form, "state").ToString(); }

        // A project of the four pages, the given ones defined, saved by the project file engine.
        string Project(params ExtractingItem[] defined)
        {
            ArrayList items = new ArrayList();
            foreach (Navigate n in new[] { index, list, book, list2 })
                items.Add(defined.FirstOrDefault(d => d.NavItem == n) ?? new ExtractingItem { NavItem = n });
            string file = Path.Combine(dir, "books.lnex");
            TelneBex.SavingEngine.Save(items, file, new ProjectSettings { OutputFile = Path.Combine(dir, "out", "books.txt"), DelayNavigation = "0" });
            return file;
        }
        static ExtractingItem Defined(Navigate page, string row, params string[] fields)
        {
            // Field i reads cell ::td.i. A name starting with "link" becomes a URL field and any
            // other name a text field.
            return new ExtractingItem { NavItem = page, ExtractionExist = true, Rows = new[] { new RowItem { RowPath = row,
                Fields = fields.Select((f, i) => new FieldItem { Name = f, RelativePath = "::td." + i, Type = f.StartsWith("link") ? FieldItem.FieldType.URL : FieldItem.FieldType.Text }).ToArray() } } };
        }
        /// <summary>
        /// The link column reads the first cell and the title column the second.
        /// </summary>
        ExtractingItem ListPage(Navigate page, string link) { return Defined(page, "::html::body.0::table.0::tr.0", link, "title"); }

        [Fact]
        public void NewProjectIsRecordedAndItsPagesGoToTheExtractor()
        {
            Form1 form = Open();
            SelectFile select = C<SelectFile>(form, "selectFile1");
            Veldaren.ExtractingCreator.Recorder recorder = C<Veldaren.ExtractingCreator.Recorder>(form, "recorder1");

            // With no file chosen, Next stays on the first step and shows this message.
            Assert.Equal(new[] { "Please choose file first" }, Press(form, "bNext"));
            C<TextBox>(select, "tNew").Text = Path.Combine(dir, "books.xyz");
            // The .xyz extension is replaced by .lnex, and an output name books.txt is derived
            // from the project name.
            Press(form, "bNext");
            Assert.Equal("Recorder", State(form));
            Assert.EndsWith("books.lnex", C<TextBox>(select, "tNew").Text);
            Assert.EndsWith("books.txt", C<TextBox>(F(form, "output1"), "tFilename").Text);
            // The recorder refuses to go on until something has been navigated.
            Assert.Equal(new[] { "Please, make navigations first" }, Press(form, "bNext"));

            Press(recorder, "bRec");
            C<TextBox>(recorder, "tAddress").Text = index.Url;
            Press(recorder, "bGo");
            // While recording, both Next and Back are refused.
            Assert.Equal(new[] { "Please, stop record first" }, Press(form, "bNext"));
            Assert.Equal(new[] { "Please, stop record first" }, Press(form, "bBack"));
            ((IHTMLElement)((HTMLDocument)((WebBrowserClass)C<AxSHDocVw.AxWebBrowser>(recorder, "axWebBrowser1").GetOcx()).Document).getElementsByTagName("a").item(0, 0)).click();
            // Pumping messages lets the navigation the click starts be recorded before recording
            // stops.
            Application.DoEvents();
            Press(recorder, "bRec");
            // The typed address and the clicked link are the two recorded navigations, in order.
            Assert.Equal(new[] { index.Url, list.Url }, C<ArrayList>(recorder, "navigations").Cast<Navigate>().Select(n => n.Url).ToArray());
            Assert.Equal(2, C<ListBox>(recorder, "lstNavigations").Items.Count);

            Press(form, "bNext");
            Assert.Equal("ExtractingCreator", State(form));
            Extractor extractor = C<Extractor>(form, "extractor1");
            Assert.Equal(2, C<ComboBox>(extractor, "cmPages").Items.Count);
            // The recorded pages reach the extractor with no extraction defined yet.
            Assert.All(C<ArrayList>(extractor, "extractions").Cast<ExtractingItem>(), exi => Assert.False(exi.ExtractionExist));
        }

        [Fact]
        public void StartedWithAProjectItLoadsItAndDefinesAPageInTheExtractor()
        {
            // Started with a project path, the wizard skips file choice, loads all four
            // navigations and shows the first page in the recorder.
            Form1 form = Open(Project());
            Veldaren.ExtractingCreator.Recorder recorder = C<Veldaren.ExtractingCreator.Recorder>(form, "recorder1");
            Assert.Equal("Recorder", State(form));
            Assert.Equal(4, C<ArrayList>(recorder, "navigations").Count);
            Assert.Equal(index.Url, ((HTMLDocument)((WebBrowserClass)C<AxSHDocVw.AxWebBrowser>(recorder, "axWebBrowser1").GetOcx()).Document).url);
            Assert.True(C<Button>(form, "bSave").Enabled);

            Press(form, "bNext");
            // The first Next reached the extractor. The second is refused while no field is
            // defined.
            Assert.Equal(new[] { "Extraction must contains at least one defined field" }, Press(form, "bNext"));
            Extractor extractor = C<Extractor>(form, "extractor1");
            // Entry 1 is the list page, which the extractor's editor replays.
            C<ComboBox>(extractor, "cmPages").SelectedIndex = 1;
            TelneBexControl tbc = C<TelneBexControl>(extractor, "telneBexControl1");
            object maker = F(tbc, "lnExtractingMaker1");
            Wait(() => C<Control>(maker, "tabControl1").Visible);
            ((IHTMLElement)((HTMLDocument)((WebBrowserClass)C<AxSHDocVw.AxWebBrowser>(tbc, "axWebBrowser1").GetOcx()).Document).getElementsByTagName("tr").item(0, 0)).click();
            Press(F(maker, "lnRecords1"), "bSelectTag", Accept);
            C<TabControl>(maker, "tabControl1").SelectedIndex = 2;
            object fields = F(maker, "lnFields1");
            TreeView tree = C<TreeView>(F(fields, "lnhtmLtree1"), "trHTML");
            // The root's first child is the row's first cell, so the column reads the title.
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Press(fields, "bNew", box => { if (box is LNColumnEditor) { C<TextBox>(box, "tName").Text = "title"; C<ComboBox>(box, "cmType").SelectedIndex = 0; } Accept(box); });
            // bApply stores the editor's result in the extractions list.
            Press(extractor, "bApply");

            ExtractingItem exi = (ExtractingItem)C<ArrayList>(extractor, "extractions")[1];
            // The definition refers to the same navigation object as the recorder's list, not to a
            // copy.
            Assert.Same(C<ArrayList>(recorder, "navigations")[1], exi.NavItem);
            Assert.Equal(new[] { "title" }, logic.GetFields(exi).Cast<string>());
            // The page's combo entry is relabelled once it has a definition.
            Assert.EndsWith("(defined)", (string)C<ComboBox>(extractor, "cmPages").Items[1]);
            Press(form, "bNext");
            Assert.Equal("ExtraLogic", State(form));
        }

        [Fact]
        public void ExtraLogicRefusesBrokenDependenciesAndDownloadMarksColumns()
        {
            // The index and second list pages are defined with a link and a title, the list page
            // with one author column. The book page stays undefined.
            Form1 form = Open(Project(ListPage(index, "link"), Defined(list, "::html::body.0::table.0::tr.0", "author"), ListPage(list2, "link2")));
            Press(form, "bNext");
            Press(form, "bNext");
            ExtraLogic extra = C<ExtraLogic>(form, "extraLogic1");
            ListView pages = C<ListView>(extra, "lPages");
            ComboBox field = C<ComboBox>(extra, "cmField");
            // Selects a page line, then chooses the column it depends on. "(none)" removes the
            // dependence.
            Action<int, string> depend = (page, name) => { pages.SelectedItems.Clear(); pages.Items[page].Selected = true; field.SelectedItem = name; };

            depend(0, "link");
            // A dependence on page 0 alone is refused: every page after a dependent page must
            // depend too.
            Assert.Equal(new[] { "Extraction contains depending item. All pages after that should depend on each other" }, Press(form, "bNext"));
            depend(1, "author");
            Assert.Equal(new[] { "Depended navigation must contains extraction defined" }, Press(form, "bNext"));
            depend(0, "(none)"); depend(1, "(none)"); depend(3, "link2");
            // The last page has no later page to follow its link2 column.
            Assert.Equal(new[] { "Nothing to depend on url" }, Press(form, "bNext"));
            // The refused choice is still shown in the page's line.
            Assert.Equal("link2", pages.Items[3].SubItems[1].Text);
            depend(3, "(none)");
            // No messages: the wizard moves on to Download.
            Assert.Empty(Press(form, "bNext"));
            Assert.Equal("Download", State(form));

            ListView columns = C<ListView>(F(form, "download1"), "lFields");
            // The columns of all defined pages are listed in page order, with duplicate names such
            // as title kept.
            Assert.Equal(new[] { "link", "title", "author", "link2", "title" }, columns.Items.Cast<ListViewItem>().Select(i => i.Text));
            columns.Items[3].Checked = true;
            columns.Items[3].Selected = true;
            C<TextBox>(F(form, "download1"), "tExtension").Text = "pdf";
            FieldItem link2 = (FieldItem)columns.Items[3].Tag;
            // Checking the column and typing the extension change the FieldItem stored in the
            // line's Tag directly.
            Assert.Equal(new object[] { true, "pdf" }, new object[] { link2.DownloadAsFile, link2.FileExtension });
            Press(form, "bNext");
            Assert.Equal("Settings", State(form));
        }
        // Output file and format, then Finished and Save: the project file holds them, the recent list
        // names it; Back leads through every step to the file page; the recent menu reopens it, delay included.
        [Fact]
        public void OutputIsCheckedSavedAndReopenedFromTheRecentList()
        {
            string file = Project(ListPage(list, "link"));
            Form1 form = Open(file);
            // The recent menu is built by a private method, called by reflection so it can be
            // inspected without opening it.
            Func<Form1, ContextMenu> recentMenu = f => (ContextMenu)typeof(SelectFile).GetMethod("makeMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(C<SelectFile>(f, "selectFile1"), null);
            Registry.LocalMachine.DeleteSubKey(recentKey);
            Assert.Empty(recentMenu(form).MenuItems);
            Assert.Null(Registry.LocalMachine.OpenSubKey(recentKey)); // reading the list makes no key (nor needs the right to)
            // Four Nexts reach the output settings step.
            for (int i = 0; i < 4; i++) Press(form, "bNext");
            Output output = C<Output>(form, "output1");
            // A file named "plain" blocks the output path that uses it as a folder, so the wizard
            // rejects that path.
            File.WriteAllText(Path.Combine(dir, "plain"), "");
            C<TextBox>(output, "tFilename").Text = Path.Combine(dir, "plain", "books.xml");
            Assert.Equal(new[] { "Output file is not valid!" }, Press(form, "bNext"));
            Assert.Equal("Settings", State(form));
            C<TextBox>(output, "tFilename").Text = Path.Combine(dir, "out", "books.xml");
            // Format index 1 is saved as XML.
            C<ComboBox>(output, "cmType").SelectedIndex = 1;
            C<TextBox>(output, "tColSep").Text = ";";
            C<TextBox>(output, "tTxtQual").Text = "'";
            // The numeric delay is saved as the text "3".
            output.DelayNav.Value = 3;
            Press(form, "bNext");
            Assert.Equal("Finished", State(form));
            Assert.Equal(file, C<Finished>(form, "Finished").filename);
            // Finishing creates the output file in the out folder.
            Assert.True(File.Exists(Path.Combine(dir, "out", "books.xml")));
            Press(form, "bSave");

            ProjectSettings saved = new ProjectSettings();
            Assert.Equal(4, TelneBex.SavingEngine.Load(file, saved).Count);
            Assert.Equal(new object[] { Path.Combine(dir, "out", "books.xml"), ProjectSettings.FileFormat.XML, ";", "'", "3" },
                new object[] { saved.OutputFile, saved.OutputFormat, saved.ColumnSeparator, saved.TextQualifier, saved.DelayNavigation });
            // Saving recreated the recent key with the project as entry "1 " followed by its path.
            Assert.Equal(new[] { "1 " + file }, (string[])typeof(Settings).GetMethod("GetRecent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Settings(), null));
            List<string> steps = new List<string>();
            // Six Backs go through every step back to file choice.
            for (int i = 0; i < 6; i++) { Press(form, "bBack"); steps.Add(State(form)); }
            Assert.Equal(new[] { "Settings", "Download", "ExtraLogic", "ExtractingCreator", "Recorder", "ChooseFile" }, steps);

            Form1 again = Open();
            SelectFile select = C<SelectFile>(again, "selectFile1");
            C<RadioButton>(select, "rbProject").Checked = true;
            ContextMenu menu = recentMenu(again);
            // The menu shows the entry's number and the file name, not the full path.
            Assert.Equal("1. books.lnex", menu.MenuItems.Cast<MenuItem>().Single().Text);
            menu.MenuItems[0].PerformClick();
            Assert.Equal(file, C<TextBox>(select, "tExist").Text);
            Press(again, "bNext");
            Output reopened = C<Output>(again, "output1");
            // 3m because the delay control's Value is a decimal.
            Assert.Equal(new object[] { 1, ";", "'", 3m }, new object[] { C<ComboBox>(reopened, "cmType").SelectedIndex, C<TextBox>(reopened, "tColSep").Text, C<TextBox>(reopened, "tTxtQual").Text, reopened.DelayNav.Value });
        }

        // The database output: a connection through the data-link prompt, the table picked from the list
        // of the database's tables, its columns loaded and mapped; Save keeps them (SUITE_TEST_DB, tests/run).
        [Fact]
        public void OutputToADatabaseListsTablesLoadsColumnsAndMapsThem()
        {
            // The server, port, database and user come from the environment variable, which must
            // be set for this test.
            MySqlConnectionStringBuilder db = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("SUITE_TEST_DB"));
            using (MySqlConnection mc = new MySqlConnection(db.ConnectionString))
            {
                mc.Open();
                // The table is recreated with two columns, so the column list below is fixed.
                new MySqlCommand("DROP TABLE IF EXISTS wizard_books; CREATE TABLE wizard_books (title VARCHAR(50), url VARCHAR(100))", mc).ExecuteNonQuery();
            }
            // An ODBC string built from the same parts, entered into the wizard's connection
            // prompt.
            string odbc = "Driver={MariaDB Unicode};Server=" + db.Server + ";Port=" + db.Port + ";Database=" + db.Database + ";User=" + db.UserID + ";";
            string file = Project(ListPage(list, "link"));
            Form1 form = Open(file);
            for (int i = 0; i < 4; i++) Press(form, "bNext");
            Output output = C<Output>(form, "output1");
            // The second tab holds the database settings.
            C<TabControl>(output, "tabControl1").SelectedIndex = 1;

            // The connection prompt has a single text box, which receives the string before it is
            // accepted.
            Press(output, "bChooseConn", box => { box.Controls.OfType<TextBox>().Single().Text = odbc; Accept(box); });
            Assert.Equal(odbc, C<TextBox>(output, "tConnString").Text);
            Press(output, "bListTables", box =>
            {
                ListBox tables = C<ListBox>(box, "lstTables");
                tables.SelectedItem = "wizard_books";
                Accept(box);
            });
            Assert.Equal("wizard_books", C<TextBox>(output, "tTable").Text);
            ListBox columns = C<ListBox>(output, "lstColumn"), fields = C<ListBox>(output, "lstField");
            // The field list is loaded from the chosen table's columns, in table order.
            Assert.Equal(new[] { "title", "url" }, fields.Items.Cast<string>());
            columns.SelectedItem = "link";
            fields.SelectedItem = "url";
            // Maps the extraction column link to the table column url.
            Press(output, "bMap");
            Assert.Equal(new[] { "link", "url" }, C<ListView>(output, "lMapping").Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Press(form, "bNext");
            Press(form, "bSave");

            ProjectSettings saved = new ProjectSettings();
            TelneBex.SavingEngine.Load(file, saved);
            // Saved mappings are keyed by extraction column name.
            Assert.Equal(new object[] { odbc, "wizard_books", "url" }, new object[] { saved.ConnectionString, saved.TableName, saved.Mapping["link"] });
        }

        // The buttons beside the steps: Register (unregistered: shown, a wrong code refused), Help and the
        // tutorial video (neither file can be had), Cancel asks first; and the crash report.
        [Fact]
        public void RegisterHelpVideoCancelAndTheCrashReportTakeTheirOwnPaths()
        {
            Form1 form = Open();
            Assert.True(C<Button>(form, "bRegister").Visible);
            string alert = null;
            // Pressing Register blocks while the registration dialog is modal. This timer drives
            // it instead: it types the code while the box is empty, records and closes the alert
            // the check shows, then closes the dialog.
            Timer register = new Timer { Interval = 200 };
            register.Tick += delegate
            {
                Form dialog = Application.OpenForms.OfType<CaldaVio.RegistrationDialog>().FirstOrDefault();
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Alert");
                if (box != null) { alert = (string)F(box, "msgbox_text"); box.Close(); }
                else if (dialog != null && alert == null && dialog.Controls["txtCode"].Text == "")
                    dialog.BeginInvoke((Action)(() => dialog.Controls["txtCode"].Text = "12345-6789abcdef")); // the check's alert opens from the typing
                else if (dialog != null && alert != null) dialog.Close();
            };
            register.Start();
            // Returns only after the dialog has closed, so the alert text is already recorded.
            C<Button>(form, "bRegister").PerformClick();
            register.Stop();
            Assert.StartsWith("The password is incorrect.", alert);
            Assert.True(C<Button>(form, "bRegister").Visible);
            // button1 is the help button.
            Assert.Equal(new[] { "Error: help file not found!" }, Press(form, "button1"));
            // Answering No to the exit question leaves the wizard open.
            Assert.Equal(new[] { "All unsaved data will be lost. Are you sure to exit?" }, Press(form, "bCancel", Click("No")));
            Assert.True(form.Visible);

            C<TextBox>(C<SelectFile>(form, "selectFile1"), "tNew").Text = Path.Combine(dir, "books.lnex");
            // With a new project file named, Next moves to the recorder step, where the tutorial
            // button lives.
            Press(form, "bNext");
            Assert.StartsWith("The video could not be downloaded", Press(form, "btnWatch", null, 1).Single());

            const string ieKey = @"SOFTWARE\Microsoft\Internet Explorer"; // under Mono only an earlier report made it
            // The key is deleted, and the false argument means no error is raised if it is already
            // absent.
            Registry.LocalMachine.DeleteSubKeyTree(ieKey, false);
            Exception error;
            // Throwing and catching gives the exception a real stack trace, as a thread exception
            // would have.
            try { throw new InvalidOperationException("broken"); } catch (Exception e) { error = e; }
            // The private handler is called by reflection. The first box offers Yes and is
            // answered Yes, the second shows only OK, and both texts are collected.
            List<string> report = Answer(() => typeof(Form1).GetMethod("Application_ThreadException", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { form, new ThreadExceptionEventArgs(error) }), box => Click(box.Controls.OfType<Button>().Any(b => b.Text == "Yes") ? "Yes" : "OK")(box), 2);
            Assert.Equal(new[] { "Do You want to report the error to Veldaren's support group?", "Thank You for cooperation, You will be contacted shortly." }, report);
            Assert.Null(Registry.LocalMachine.OpenSubKey(ieKey)); // the browser version is read, no key made
        }
    }
}
