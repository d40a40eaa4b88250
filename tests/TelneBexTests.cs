/*
 * Drives the extraction editor control from start to finish over pages the constructor writes to a
 * fresh temporary folder: an index page, a list page of four rows ending in a next-page link, and
 * a detail page, recorded as three navigation steps. Each UI test shows the editor on a form and
 * replays it to the list page. It then clicks page elements and presses the editor's own buttons,
 * reaching its private members by name and answering the dialogs they open through callbacks.
 * Apply returns the finished definition, which the tests read back through the logic helpers. The
 * remaining tests exercise text reading, separation and project saving without the editor.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using RecorderEngine;
using SHDocVw;
using TelneBex;
using UserActionsEngine;
using Veldaren.ExtractingCreator;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    // The extraction editor over a list page of four similar rows with a next-page link, written to a
    // temporary folder; the editor's own buttons are pressed and the dialogs they open answered from a timer.
    public class TelneBexTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps runs from sharing files; Dispose removes the folder with
        /// everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "telnebex-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The steps are index, list and book1. Open replays only up to the second, so the third is
        /// a step that follows the extraction page.
        /// </summary>
        readonly ArrayList steps;
        /// <summary>
        /// The list page's address, later compared with the browser document's url and with the
        /// definition's NavItem.Url.
        /// </summary>
        readonly string list;

        public TelneBexTests()
        {
            Directory.CreateDirectory(dir);
            string rows = "";
            // Each entry gives the row number, title, price text and stock word. The number names
            // the link book{n}.html and the image {n}.png, and the word is set in bold before " in
            // stock". Row 4 therefore yields book4.html, 4.png and "rare".
            foreach (string[] r in new[] { new[] { "1", "Alpha", "12.50 USD", "new" }, new[] { "2", "Beta", "7.00 EUR", "used" },
                new[] { "3", "Gamma", "30.10 USD", "new" }, new[] { "4", "Delta", "4.99 GBP", "rare" } })
                rows += "<tr><td><a href='book" + r[0] + ".html'>" + r[1] + "</a></td><td>" + r[2] + "</td><td><img src='" + r[0] + ".png'></td><td><b>" + r[3] + "</b> in stock</td></tr>";
            // The next-page link comes after the table in its own paragraph. That makes it the
            // fifth anchor (index 4), after the four row links, with the path
            // ::html::body.0::p.0::a.0.
            list = Page(dir, "list.html", "<html><body><h1>Books</h1><table>" + rows + "</table><p><a href='list2.html'>Next page</a></p></body></html>");
            string index = Page(dir, "index.html", "<html><body><a href='list.html'>Books</a></body></html>");
            steps = new ArrayList { new RegularNavigate(index), new RegularNavigate(list), new RegularNavigate(Page(dir, "book1.html", "<html><body>Alpha</body></html>")) };
        }

        public void Dispose()
        {
            // ToArray takes a snapshot first, because closing a form removes it from OpenForms
            // while the loop runs.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close();
            Directory.Delete(dir, true);
        }

        // Shows the editor on a form and replays the steps up to the list page (the second step).
        TelneBexControl Open(ExtractingItem exist = null)
        {
            Form form = new Form { Width = 1000, Height = 600 };
            TelneBexControl tbc = new TelneBexControl { Dock = DockStyle.Fill };
            form.Controls.Add(tbc);
            form.Show();
            // PrepareExist runs before Extract, so the saved definition is in place when the page
            // is replayed. With a saved definition, its NavItem replaces the list step as the
            // target.
            if (exist != null) tbc.PrepareExist(exist);
            tbc.Extract(steps, exist != null ? exist.NavItem : (Navigate)steps[1]);
            Control tabs = (Control)F(F(tbc, "lnExtractingMaker1"), "tabControl1");
            // Polls for up to 30 seconds, pumping messages, until the maker's tab control becomes
            // visible, which happens once the replayed page is shown. If it does not, the assert
            // fails with a message.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!tabs.Visible && DateTime.Now < end) Application.DoEvents();
            Assert.True(tabs.Visible, "the page was not shown");
            return tbc;
        }

        static object Part(TelneBexControl tbc, string name) { return F(F(tbc, "lnExtractingMaker1"), name); }
        /// <summary>
        /// Reaches the live document through the browser wrapper's underlying control.
        /// </summary>
        static HTMLDocument Document(TelneBexControl tbc) { return (HTMLDocument)((WebBrowserClass)((AxSHDocVw.AxWebBrowser)F(tbc, "axWebBrowser1")).GetOcx()).Document; }
        /// <summary>
        /// The collection's item takes a name and an index, and passing the position for both picks
        /// by position. For example, ("a", 4) is the next-page link.
        /// </summary>
        static IHTMLElement Element(TelneBexControl tbc, string tag, int index) { return (IHTMLElement)Document(tbc).getElementsByTagName(tag).item(index, index); }
        /// <summary>
        /// DoEvents lets the tab-change handlers run before the next step touches the newly
        /// selected tab.
        /// </summary>
        static void Tab(TelneBexControl tbc, int index) { ((TabControl)Part(tbc, "tabControl1")).SelectedIndex = index; Application.DoEvents(); }

        /// <summary>
        /// Presses the button and copies every line of the opened dialog's lItems list as an array
        /// of its sub-item texts, then closes the dialog. If no dialog opens, the callback never
        /// runs and the result is null.
        /// </summary>
        static string[][] Preview(object owner, string button)
        {
            string[][] rows = null;
            Press(owner, button, box =>
            {
                rows = ((ListView)F(box, "lItems")).Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                box.Close();
            });
            return rows;
        }

        // Rows: a click on the first row in the page picks it, then it and all similar rows are selected.
        static void SelectRows(TelneBexControl tbc)
        {
            // Clicking the first table row in the page picks it as the candidate row node.
            Element(tbc, "tr", 0).click();
            object records = Part(tbc, "lnRecords1");
            // bSelectTag takes the clicked row and bSelectAll then adds the similar rows. Each
            // press answers its confirmation with Accept.
            Press(records, "bSelectTag", Accept);
            Press(records, "bSelectAll", Accept);
        }

        // Columns: picks the node of the row's tree at the element's path below the row, then a new column.
        static void NewColumn(TelneBexControl tbc, string below, Action<Form> answer)
        {
            object fields = Part(tbc, "lnFields1");
            TreeView tree = (TreeView)F(F(fields, "lnhtmLtree1"), "trHTML");
            TreeNode node = tree.Nodes[0];
            // The path lists child indexes from the row node. For example, "2,0" is the third cell
            // and then its first child, the image. Empty pieces are dropped, so "" would keep the
            // row node itself.
            foreach (string index in below.Split(',').Where(s => s.Length > 0)) node = node.Nodes[int.Parse(index)];
            tree.SelectedNode = node;
            Press(fields, "bNew", box =>
            {
                // Only the column editor is handed to the test's callback. Every dialog, the
                // editor included, is then accepted.
                if (box is LNColumnEditor) answer(box);
                Accept(box);
            });
        }
        /// <summary>
        /// type and other are positions in the editor's type and sub-type combo boxes. other
        /// defaults to the first entry.
        /// </summary>
        static void Set(Form editor, string name, int type, int other = 0)
        {
            ((TextBox)F(editor, "tName")).Text = name;
            ((ComboBox)F(editor, "cmType")).SelectedIndex = type;
            ((ComboBox)F(editor, "cmOther")).SelectedIndex = other;
        }

        [Fact]
        public void ReplaysTheStepsUpToThePageAndPreviewsItsSimilarRows()
        {
            TelneBexControl tbc = Open();

            // The replay stopped at the list page, not at book1.html, the last recorded step.
            Assert.Equal(list, Document(tbc).url);
            SelectRows(tbc);
            string[][] rows = Preview(Part(tbc, "lnRecords1"), "bPreview");

            // The first cell of each preview line holds tab-separated texts. Its first piece is
            // the row's link text, so the four titles appear in page order.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Delta" }, rows.Select(r => r[0].Split('\t')[0]).ToArray());
        }

        [Fact]
        public void ColumnsOfEachTypeAndTheNextPageAreAppliedAndReadBack()
        {
            TelneBexControl tbc = Open();
            SelectRows(tbc);
            Tab(tbc, 1);
            // Clicking the link opens a modal question that blocks this thread. The timer checks
            // every 100 ms for a modal form, answers Yes once, and stops itself.
            Timer yes = new Timer { Interval = 100 };
            yes.Tick += delegate { Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal); if (box != null) { yes.Stop(); Click("Yes")(box); } };
            yes.Start();
            Element(tbc, "a", 4).click(); // the page's click shows the link's node, which asks to keep it
            Tab(tbc, 2);
            // Type 0 on the first cell reads its text, giving the title.
            NewColumn(tbc, "0", ed => Set(ed, "title", 0));
            // Type 1 on the row link and on the image gives absolute addresses, as the assert on
            // preview row 4 shows.
            NewColumn(tbc, "0,0", ed => Set(ed, "link", 1));
            NewColumn(tbc, "2,0", ed => Set(ed, "picture", 1));
            // Type 2 with sub-type 3 on the fourth cell previews as that cell's outer HTML,
            // "<td><b>rare</b> in stock</td>".
            NewColumn(tbc, "3", ed => Set(ed, "note", 2, 3));
            NewColumn(tbc, "1", ed =>
            {
                Set(ed, "price", 0);
                ((TextBox)F(ed, "tSeparator")).Text = " ";
                Press(ed, "bAdd", Accept);
                Press(ed, "bDefineSeparation", sep =>
                {
                    // The grid's rows are the split parts in order, so row 0 is the amount and row
                    // 1 is the currency. Both are enabled and named.
                    System.Data.DataTable table = ((System.Data.DataSet)F(sep, "cdataSet")).Tables[0];
                    table.Rows[0]["mEnabled"] = true; table.Rows[0]["mName"] = "amount";
                    table.Rows[1]["mEnabled"] = true; table.Rows[1]["mName"] = "currency";
                    ((Button)F(sep, "bOk")).PerformClick();
                });
                ((CheckBox)F(ed, "chJS")).Checked = true;
                ((TextBox)F(ed, "tJS")).Text = "return obj.tagName + ':' + arg.replace('.', ',');";
            });
            // The preview is taken before Apply, while the field list still reflects the editor's
            // state.
            string[][] preview = Preview(Part(tbc, "lnFields1"), "bPreview");
            ExtractingItem exi = tbc.Apply();

            // The price column is listed as its two enabled sub-items instead of under its own
            // name.
            Assert.Equal(new[] { "title", "link", "picture", "note", "amount", "currency" }, logic.GetFields(exi).Cast<string>().ToArray());
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Delta" }, preview.Select(r => r[0]).ToArray());
            Assert.Equal(new[] { "Delta", new Uri(new Uri(list), "book4.html").AbsoluteUri, new Uri(new Uri(list), "4.png").AbsoluteUri,
                "<td><b>rare</b> in stock</td>", "TD:4,99", "TD:GBP" }, preview[3]);
            FieldItem[] fields = exi.Rows[0].Fields;
            // tr.1 is the Beta row in the first loaded document, used to read the saved fields
            // against a row other than the one picked.
            ElementItem second = ((MainDocument)((ArrayList)Part(tbc, "tempDocuments"))[0]).GetItemFromPath("::html::body.0::table.0::tr.1");
            // A field's element is found by appending its relative path to the row's path.
            Assert.Equal("Beta", logic.GetText(fields[0], second.FindElement(second.Path + fields[0].RelativePath))["title"]);
            Hashtable price = logic.GetText(fields[4], second.FindElement(second.Path + fields[4].RelativePath));
            // "7.00 EUR" goes through the same split and script, giving "TD:7,00" and "TD:EUR".
            Assert.Equal(new[] { "TD:7,00", "TD:EUR" }, new[] { price["amount"], price["currency"] });
            Assert.Equal("::html::body.0::p.0::a.0", exi.NextPagePath);
            Assert.Equal("Next page", exi.NextPageInner);
            // The definition belongs to the list step, not to the later book1 step.
            Assert.Equal(list, exi.NavItem.Url);
        }

        // An edited column keeps what the editor does not show: its sub-items, download settings, dependence.
        [Fact]
        public void EditingAColumnKeepsItsSubItemsAndDownloadSettings()
        {
            TelneBexControl tbc = Open();
            SelectRows(tbc);
            Tab(tbc, 2);
            NewColumn(tbc, "1", ed => Set(ed, "price", 0));
            object fields = Part(tbc, "lnFields1");
            ListView columns = (ListView)F(fields, "lFields");
            // Each line's Tag is the FieldItem itself, so setting properties on it stands in for
            // settings the column editor has no controls for.
            FieldItem price = (FieldItem)columns.Items[0].Tag;
            price.Separators = new[] { " " };
            price.SubItems = new[] { new Separations { Enabled = true, Name = "amount" } };
            price.DownloadAsFile = true;
            price.FileExtension = "pdf";
            price.BelowDepends = true;
            // bEdit works on the selected line, so the column must be selected first.
            columns.Items[0].Selected = true;

            // Only the name is changed. The assertions below check that the settings the editor
            // does not show come through unchanged.
            Press(fields, "bEdit", ed => { ((TextBox)F(ed, "tName")).Text = "cost"; Accept(ed); });

            FieldItem edited = tbc.Apply().Rows[0].Fields[0];
            Assert.Equal("cost", edited.Name);
            Assert.Equal("amount", edited.SubItems.Single().Name);
            Assert.Equal(new object[] { true, "pdf", true }, new object[] { edited.DownloadAsFile, edited.FileExtension, edited.BelowDepends });
        }

        // Rows: a click on the page highlights the element; the window node is no row, first pick or later.
        [Fact]
        public void ClickedElementIsHighlightedAndOnlyElementNodesBecomeRows()
        {
            TelneBexControl tbc = Open();
            object records = Part(tbc, "lnRecords1");
            LNHTMLtree tree = (LNHTMLtree)F(records, "lnhtmLtree1");
            TreeView view = (TreeView)F(tree, "trHTML");
            // The tree's root is the window node, which the test selects and tries to make a row.
            view.SelectedNode = view.Nodes[0];
            // SelectRow is refused both before any row has been picked and, below, after one has.
            Assert.Equal(new[] { "Please choose row node first" }, Answer(tree.SelectRow));
            Element(tbc, "tr", 0).click();
            Press(records, "bSelectTag", Accept);
            view.SelectedNode = view.Nodes[0];
            Assert.Equal(new[] { "Please choose row node first" }, Answer(tree.SelectRow));

            // The refused attempts added nothing, so the single extraction element is still the
            // clicked first row.
            Assert.Equal("::html::body.0::table.0::tr.0", ((ElementItem)tree.GetExtractionElements().Cast<object>().Single()).Path);
            // The clicked row keeps its highlight colour as an inline style.
            Assert.Equal("#FF7F50", Element(tbc, "tr", 0).style.backgroundColor);
        }

        // A row added in the separation grid with a cell left empty: without a name it is dropped, with one it is kept, not enabled.
        [Fact]
        public void SeparationRowsAddedWithEmptyCellsAreTaken()
        {
            FieldItem price = new FieldItem { Name = "price", Separators = new[] { " " } };
            LNSeparators sep = new LNSeparators();
            // The sample "12.50 USD" split on the space fills the grid with two parts, which get
            // default names from the field name: price0 and price1.
            sep.SetField(price, "12.50 USD");
            Answer(() => sep.ShowDialog(), box =>
            {
                System.Data.DataTable table = ((System.Data.DataSet)F(box, "cdataSet")).Tables[0];
                // A row with no Enabled value but with a name: it is kept, and counts as not
                // enabled.
                table.Rows.Add(null, "note");
                // A row that is enabled but has no name: it is dropped.
                table.Rows.Add(true);
                ((Button)F(box, "bOk")).PerformClick();
            });

            Assert.Equal(new[] { "price0", "price1", "note" }, price.SubItems.Select(s => s.Name).ToArray());
            Assert.DoesNotContain(price.SubItems, s => s.Enabled);
        }

        // A saved definition given to PrepareExist is found again on the replayed page.
        [Fact]
        public void ReopenedDefinitionIsFoundOnTheReplayedPage()
        {
            // NextPageInner is left unset, so the "Next page" expected below must come from the
            // replayed page. RowPercent 60 has to survive Apply unchanged.
            ExtractingItem saved = new ExtractingItem { NavItem = (Navigate)steps[1], ExtractionExist = true, RowPercent = 60, NextPagePath = "::html::body.0::p.0::a.0" };
            saved.Rows = new[] { new RowItem { RowPath = "::html::body.0::table.0::tr.0", Fields = new[] { new FieldItem { Name = "title", RelativePath = "::td.0" } } } };

            TelneBexControl tbc = Open(saved);
            ExtractingItem exi = tbc.Apply();

            Assert.Equal(new object[] { "::html::body.0::table.0::tr.0", 60, "::html::body.0::p.0::a.0", "Next page" },
                new object[] { exi.Rows.Single().RowPath, exi.RowPercent, exi.NextPagePath, exi.NextPageInner });
            // The one-argument GetText reads the field from the element found on the replayed
            // page, here the first row's first cell.
            Assert.Equal("Alpha", logic.GetText(exi.Rows[0].Fields.Single())["title"]);
        }

        [Fact]
        public void GetTextReadsEachTypeOfTheElementGiven()
        {
            // A bare browser object with no editor, since only the reading functions are tested.
            WebBrowserClass browser = new WebBrowserClass();
            object none = null;
            browser.Navigate(Page(dir, "form.html", "<html><body><form action='find.html'><input type='submit' value='Go'></form><p>One, <i>two</i></p></body></html>"), ref none, ref none, ref none, ref none);
            MainDocument doc = new MainDocument((HTMLDocument)browser.Document);
            ElementItem form = doc.GetItemFromPath("::html::body.0::form.0"), p = doc.GetItemFromPath("::html::body.0::p.0");
            FieldItem fi = new FieldItem { Name = "f", ElItem = form };

            // A URL field on a form reads its action resolved against the page. form.html shares
            // the folder with list.html, so both have the same base.
            Assert.Equal(new Uri(new Uri(list), "find.html").AbsoluteUri, logic.GetTextPreview(new FieldItem { Type = FieldItem.FieldType.URL }, form));
            // The default text type gives the inner text with the tags removed.
            Assert.Equal("One, two", logic.GetText(fi, p)["f"]);
            fi.Type = FieldItem.FieldType.Other;
            fi.OthType = FieldItem.OtherType.InnerHTML;
            Assert.Equal("One, <i>two</i>", logic.GetText(fi, p)["f"]);
            fi.OthType = FieldItem.OtherType.OuterHTML;
            Assert.Equal("<p>One, <i>two</i></p>", logic.GetText(fi, p)["f"]);
            // A missing element previews as an empty string.
            Assert.Equal("", logic.GetTextPreview(fi, null));
            fi.Type = FieldItem.FieldType.Text;
            fi.UseJS = true;
            fi.JSMethod = "return arg.split(', ').reverse().join(' ') + ' ' + obj.tagName;";
            // arg is the text "One, two", split on ", ", reversed and joined to "two One", then
            // followed by the tag name "P".
            Assert.Equal("two One P", logic.GetText(fi, p)["f"]);
            fi.JSMethod = "return no_such_thing;"; // a failing script gives an empty text
            Assert.Equal("", logic.GetText(fi, p)["f"]);
        }

        [Fact]
        public void SavedProjectLoadsBackUnchanged()
        {
            // Every setting gets a value other than its default, so anything left out when saving
            // or loading would show up as a difference.
            ProjectSettings settings = new ProjectSettings { Description = "books", OutputFile = "books.csv", OutputDirectory = "/tmp/out", DelayNavigation = "2",
                ColumnSeparator = ";", TextQualifier = "'", OutputFormat = ProjectSettings.FileFormat.XML, ConnectionString = "DSN=books", TableName = "book" };
            settings.Mapping["title_col"] = "title";
            // The frame-named step writes paths that start with the frame name "main".
            FrameNamedNavigate frame = new FrameNamedNavigate(list) { FrameName = "main" };
            FieldItem field = new FieldItem { Name = "price", Type = FieldItem.FieldType.Other, OthType = FieldItem.OtherType.OuterText, RelativePath = "::td.1",
                BelowDepends = true, DownloadAsFile = true, FileExtension = "pdf", UseJS = true, JSMethod = "return arg;", Validator = "\\d", Separators = new[] { " ", "," },
                SubItems = new[] { new Separations { Enabled = true, Name = "amount" }, new Separations { Name = "currency" } } };
            ExtractingItem exi = new ExtractingItem { NavItem = frame, ExtractionExist = true, RowPercent = 55, NextPagePath = "main::html::body.0::a.0", NextPageInner = "Next",
                Rows = new[] { new RowItem { RowPath = "main::html::body.0::table.0::tr.0", Fields = new[] { field } } } };
            string file = Path.Combine(dir, "books.lnex");

            // The first item is an undefined step, to check that ExtractionExist false comes back
            // as false.
            TelneBex.SavingEngine.Save(new ArrayList { new ExtractingItem { NavItem = (Navigate)steps[0] }, exi }, file, settings);
            ProjectSettings loadedSettings = new ProjectSettings();
            // Load fills the settings object it is given and returns the items.
            ArrayList loaded = TelneBex.SavingEngine.Load(file, loadedSettings);

            // Saving the loaded items again must give the same text as the file on disk, which
            // covers every item and setting at once.
            Assert.Equal(File.ReadAllText(file), ToText(TelneBex.SavingEngine.Save(loaded, loadedSettings)));
            Assert.False(((ExtractingItem)loaded[0]).ExtractionExist);
            ExtractingItem back = (ExtractingItem)loaded[1];
            Assert.Equal("main", ((FrameNamedNavigate)back.NavItem).FrameName);
            FieldItem f = back.Rows[0].Fields[0];
            Assert.Equal(new object[] { "amount", true, "currency", false, "pdf", FieldItem.OtherType.OuterText },
                new object[] { f.SubItems[0].Name, f.SubItems[0].Enabled, f.SubItems[1].Name, f.SubItems[1].Enabled, f.FileExtension, f.OthType });
            Assert.Equal(new object[] { "title", ProjectSettings.FileFormat.XML, "'" }, new object[] { loadedSettings.Mapping["title_col"], loadedSettings.OutputFormat, loadedSettings.TextQualifier });
        }

        /// <summary>
        /// Writes through a temporary file rather than reading OuterXml, so the text includes what
        /// XmlDocument.Save adds, such as the declaration and indentation, just like the file it is
        /// compared with.
        /// </summary>
        static string ToText(XmlDocument doc)
        {
            string file = Path.GetTempFileName();
            doc.Save(file);
            string text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }
    }
}
