/*
 * Runs saved extraction projects against a small web site and checks the rows and files they
 * produce. The constructor starts an HttpListener on a free loopback port, with a background
 * thread that answers each request from the pages dictionary. Each engine test saves a project
 * with Save, runs it in a SearchEngine hosted on a form through Run, and compares the rows raised
 * by onNewResult with strings built from the books table. The remaining tests drive ResultsSaver
 * directly and read back the text file, XML file or database table it writes. Every instance gets
 * its own folder and listener, and Dispose closes any forms still open, the listener and the
 * folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EvvaNix;
using ExtractingPlayer;
using RecorderEngine;
using TelneBex;
using Veldaren.ExtractingCreator;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    // Runs a project saved with TelneBex's SavingEngine over a loopback HTTP server: a list page of three
    // books with a next page of two (whose own next link leads to itself), one detail page per book
    // reached through the BelowDepends link, and a sheet per book downloaded as a file.
    public class ExtractingPlayerTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per instance; xUnit builds one instance per test, so no two tests share
        /// output files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "extracting-tests-" + Guid.NewGuid().ToString("N"));
        readonly HttpListener listener = new HttpListener();
        readonly string site;
        /// <summary>
        /// Keyed by path plus query exactly as the request reports it, so "/list.html?cat=books"
        /// and "/list.html?cat=none" are different pages, and any key not present is answered with
        /// a 404.
        /// </summary>
        readonly Dictionary<string, string> pages = new Dictionary<string, string>();
        /// <summary>
        /// Columns are id, title, price and author: the id names the detail page (book1.html) and
        /// the title names the sheet (Alpha.csv).
        /// </summary>
        static readonly string[][] books = { new[] { "1", "Alpha", "12.50", "Ann" }, new[] { "2", "Beta", "7.00", "Bob" },
            new[] { "3", "Gamma", "30.10", "Cid" }, new[] { "4", "Delta", "4.99", "Dee" }, new[] { "5", "Epsilon", "9.90", "Eve" } };

        public ExtractingPlayerTests()
        {
            Directory.CreateDirectory(dir);
            site = LoopbackSite();
            // HttpListener prefixes must end in a slash, hence the "/" after the base address.
            listener.Prefixes.Add(site + "/");
            listener.Start();
            // Background so a thread blocked in GetContext does not keep the process alive;
            // closing the listener in Dispose ends it.
            new Thread(Serve) { IsBackground = true }.Start();
            // The first list page holds books 1 to 3 and links to list2, which holds books 4 and 5
            // and links to itself; the tests expect each book once, so following that link again
            // must not repeat rows.
            pages["/list.html?cat=books"] = List(books.Take(3), "/list2.html");
            pages["/list2.html"] = List(books.Skip(3), "/list2.html");
            foreach (string[] b in books)
            {
                // The h1 comes before the div, so the detail row path ::html::body.0::div.0 lands
                // on the div holding the title and author, and ::p.0 inside it gives the author.
                pages["/book" + b[0] + ".html"] = "<html><body><h1>Shop</h1><div><h2>" + b[1] + "</h2><p>" + b[3] + "</p></div></body></html>";
                pages["/files/" + b[1] + ".csv"] = "sheet of " + b[1];
            }
        }

        public void Dispose()
        {
            // Copied to an array first, because closing a form removes it from OpenForms while it
            // is being enumerated; this also closes the forms Run leaves shown.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close();
            listener.Close();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// One tr per book with the detail link in td 0, the price in td 1 and the sheet link in td
        /// 2, then the next-page link as the only a in the first p, where NextPagePath points.
        /// </summary>
        static string List(IEnumerable<string[]> rows, string next)
        {
            string trs = "";
            foreach (string[] b in rows)
                trs += "<tr><td><a href='/book" + b[0] + ".html'>" + b[1] + "</a></td><td>" + b[2] + "</td><td><a href='/files/" + b[1] + ".csv'>sheet</a></td></tr>";
            return "<html><body><h1>Books</h1><table>" + trs + "</table><p><a href='" + next + "'>Next page</a></p></body></html>";
        }

        /// <summary>
        /// Serves one request at a time with a UTF-8 body, status 200 for a known path and 404
        /// otherwise.
        /// </summary>
        void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                // GetContext throws once Dispose closes the listener; returning ends the thread.
                try { c = listener.GetContext(); } catch { return; }
                string page;
                if (!pages.TryGetValue(c.Request.Url.PathAndQuery, out page)) { c.Response.StatusCode = 404; page = "<html><body>not found</body></html>"; }
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(page);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }

        static FieldItem Field(string name, string path, FieldItem.FieldType type)
        {
            return new FieldItem { Name = name, RelativePath = path, Type = type };
        }

        // The project as the wizard saves it: the list page (title, link to the detail page, price,
        // sheet to download; the next-page link), then the detail page (author).
        string Project(string listUrl, string askFor = null)
        {
            // When askFor is given, the listed query parameter is asked for at run time; listUrl
            // then carries a placeholder value that the answer replaces, as the asked-parameter
            // test shows with cat=none.
            RegularNavigate listNav = new RegularNavigate(site + listUrl);
            if (askFor != null) listNav.Asks[askFor] = new AskParamItem("Which?", false);
            FieldItem link = Field("link", "::td.0", FieldItem.FieldType.URL);
            // BelowDepends marks the link that the detail item follows, so each list row gets its
            // author from its own book page.
            link.BelowDepends = true;
            FieldItem sheet = Field("sheet", "::td.2", FieldItem.FieldType.URL);
            // The sheet link is fetched and stored in OutputDirectory; the first test checks the
            // downloaded text.
            sheet.DownloadAsFile = true;
            // The next page is the first a in the first p, and its inner text must read "Next
            // page".
            ExtractingItem list = new ExtractingItem { NavItem = listNav, ExtractionExist = true, NextPagePath = "::html::body.0::p.0::a.0", NextPageInner = "Next page",
                Rows = new[] { new RowItem { RowPath = "::html::body.0::table.0::tr.0", Fields = new[] { Field("title", "::td.0", FieldItem.FieldType.Text), link, Field("price", "::td.1", FieldItem.FieldType.Text), sheet } } } };
            // The detail item is saved with book1's address, yet the expected rows carry each
            // book's own author, so during a run each row's link stands in for it.
            ExtractingItem detail = new ExtractingItem { NavItem = new RegularNavigate(site + "/book1.html"), ExtractionExist = true,
                Rows = new[] { new RowItem { RowPath = "::html::body.0::div.0", Fields = new[] { Field("author", "::p.0", FieldItem.FieldType.Text) } } } };
            return Save(list, detail);
        }

        string Save(params ExtractingItem[] items)
        {
            // No delay between navigations; the rows file and the downloads both go to the test
            // folder.
            ProjectSettings settings = new ProjectSettings { OutputFile = Path.Combine(dir, "rows.txt"), OutputDirectory = Path.Combine(dir, "files"), DelayNavigation = "0" };
            // The download folder is created before the run starts.
            Directory.CreateDirectory(settings.OutputDirectory);
            string file = Path.Combine(dir, "books.lnex");
            TelneBex.SavingEngine.Save(new ArrayList(items), file, settings);
            return file;
        }

        // Runs the project in a SearchEngine on a shown form, as a host program would, until it
        // finishes on its own or stop says so; returns each row as "key=value" pairs in key order.
        static List<string> Run(string file, Hashtable parameters, Func<SearchEngine, bool> stop = null)
        {
            Form form = new Form();
            SearchEngine engine = new SearchEngine { fileName = file };
            form.Controls.Add(engine);
            // Shown before Start, as a host program would show it.
            form.Show();
            List<string> rows = new List<string>();
            bool finished = false;
            // Each result is sorted by key before joining, so field order does not matter, e.g.
            // "author=Ann link=…/book1.html price=12.50 sheet=…/files/Alpha.csv title=Alpha",
            // which is the form Row builds.
            engine.onNewResult += (s, r) => rows.Add(string.Join(" ", r.OrderBy(i => i.Key).Select(i => i.Key + "=" + i.Value)));
            engine.onNaturalyFinished += (s, all) => finished = true;
            engine.Start(parameters);
            DateTime end = DateTime.Now.AddSeconds(120);
            // Waits until onNaturalyFinished fires, stop returns true or 120 seconds pass, pumping
            // the form's messages every 20 ms in the meantime.
            while (!finished && DateTime.Now < end && (stop == null || !stop(engine)))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // A run ended by stop counts as done; otherwise hitting the 120-second limit fails the
            // test.
            Assert.True(finished || stop != null, "the run did not finish");
            return rows;
        }

        /// <summary>
        /// Expected text of one book's row in the same key order Run produces.
        /// </summary>
        string Row(string[] b)
        {
            return "author=" + b[3] + " link=" + site + "/book" + b[0] + ".html price=" + b[2] + " sheet=" + site + "/files/" + b[1] + ".csv title=" + b[1];
        }

        [Fact]
        public void ARunGivesEveryRowOfBothListPagesWithItsDetailAndDownloadsTheSheets()
        {
            // No parameters, since this project asks for nothing.
            List<string> rows = Run(Project("/list.html?cat=books"), null);

            // All five books in page order, three from list.html and two from list2.html, with no
            // row repeated by list2's link to itself.
            Assert.Equal(books.Select(b => Row(b)).ToArray(), rows.ToArray());
            string port = new Uri(site).Port.ToString();
            foreach (string[] b in books)
                Assert.Equal("sheet of " + b[1], File.ReadAllText(Path.Combine(dir, "files", "127.0.0.1" + port + "-files-" + b[1] + ".txt")));
        }

        // Each book takes two table rows (two row definitions: title and link, then price), and its
        // detail page opens by a recorded click on its link.
        [Fact]
        public void ADetailClickOnRowsOfTwoDefinitionsOpensEachRowsOwnPage()
        {
            string trs = "";
            foreach (string[] b in books.Take(3))
                trs += "<tr><td><a href='/book" + b[0] + ".html'>" + b[1] + "</a></td></tr><tr><td>" + b[2] + "</td></tr>";
            // Two tr per book: the first holds the title link and the second the price.
            pages["/pairs.html"] = "<html><body><table>" + trs + "</table></body></html>";
            // Relative to the first row definition, so td.0 then its a gives the link.
            FieldItem link = Field("link", "::td.0::a.0", FieldItem.FieldType.URL);
            link.BelowDepends = true;
            // Definitions tr.0 and tr.1 together cover one book, and the expected output merges
            // title, link and price into one row per book.
            ExtractingItem list = new ExtractingItem { NavItem = new RegularNavigate(site + "/pairs.html"), ExtractionExist = true, Rows = new[] {
                new RowItem { RowPath = "::html::body.0::table.0::tr.0", Fields = new[] { Field("title", "::td.0", FieldItem.FieldType.Text), link } },
                new RowItem { RowPath = "::html::body.0::table.0::tr.1", Fields = new[] { Field("price", "::td.0", FieldItem.FieldType.Text) } } } };
            // The click is recorded on book 1's link, with book1 as its Url.
            FormNavigate click = new FormNavigate { ElementPath = "::html::body.0::table.0::tr.0::td.0::a.0", EventType = "onclick", Url = site + "/book1.html" };
            ExtractingItem detail = new ExtractingItem { NavItem = click, ExtractionExist = true,
                Rows = new[] { new RowItem { RowPath = "::html::body.0::div.0", Fields = new[] { Field("author", "::p.0", FieldItem.FieldType.Text) } } } };

            List<string> rows = Run(Save(list, detail), null);

            // No sheet field in this project, so the expected rows are Row's text without it.
            Assert.Equal(books.Take(3).Select(b => "author=" + b[3] + " link=" + site + "/book" + b[0] + ".html price=" + b[2] + " title=" + b[1]).ToArray(), rows.ToArray());
        }

        [Fact]
        public void StopEndsARun()
        {
            SearchEngine stopped = null;
            // Polled by Run's loop: once any result exists it calls Stop and returns true, so Run
            // returns without waiting for the natural finish.
            List<string> rows = Run(Project("/list.html?cat=books"), null, e =>
            {
                if (e.Results.Count == 0) return false;
                e.Stop();
                stopped = e;
                return true;
            });
            DateTime end = DateTime.Now.AddSeconds(10);
            while (stopped.GetMyThreads().Any(t => t != null && t.IsAlive) && DateTime.Now < end) Thread.Sleep(50);
            // The count is taken, then a second passes and messages are pumped, so any late result
            // would show as growth.
            int count = rows.Count;
            Thread.Sleep(1000);
            Application.DoEvents();

            Assert.DoesNotContain(stopped.GetMyThreads(), t => t != null && t.IsAlive);
            Assert.Equal(count, rows.Count);
            // Stopped before all five books were given.
            Assert.True(count < books.Length);
        }

        [Fact]
        public void AnAskedParameterIsAnsweredFromTheHashtable()
        {
            // The saved URL says cat=none, which the server answers with 404; Alpha's row can only
            // appear if the answer "books" replaced it.
            List<string> rows = Run(Project("/list.html?cat=none", "cat"), new Hashtable { { "cat", "books" } });

            Assert.Equal(Row(books[0]), rows.FirstOrDefault());
        }

        /// <summary>
        /// Reads the arguments as key, value, key, value; integer division drops an odd trailing
        /// key, so five strings give two items.
        /// </summary>
        static ResultItem[] Result(params string[] pairs)
        {
            ResultItem[] r = new ResultItem[pairs.Length / 2];
            for (int i = 0; i < r.Length; i++) r[i] = new ResultItem { Key = pairs[2 * i], Value = pairs[2 * i + 1] };
            return r;
        }

        [Fact]
        public void RowsAreSavedAsTextInTheColumnsOrderAlsoToABareFileName()
        {
            // The "out" folder is never created by the test, so the assertion below also shows the
            // saver making it.
            ProjectSettings settings = new ProjectSettings { OutputFile = Path.Combine(dir, "out", "rows.txt"), ColumnSeparator = ";", TextQualifier = "'" };
            ResultsSaver saver = new ResultsSaver(settings);
            saver.SetColumns(new ArrayList { "title", "price", "author" });
            // The expected first line shows keys match columns regardless of case: "Title" fills
            // the title column, in column order, not argument order.
            saver.AddResultItem(Result("price", "12.50", "Title", "Alpha", "author", "Ann"));
            // No price, so the expected line has an empty, unquoted field between the two
            // separators.
            saver.AddResultItem(Result("title", "Beta", "author", "Bob"));
            saver.Close();

            Assert.Equal(new[] { "'Alpha';'12.50';'Ann'", "'Beta';;'Bob'" }, File.ReadAllLines(settings.OutputFile));

            // a bare file name is a file in the current folder
            string cwd = Environment.CurrentDirectory;
            // The current folder is switched to the test folder and restored in finally, so a
            // failure cannot leave later tests running there.
            Environment.CurrentDirectory = dir;
            try
            {
                saver = new ResultsSaver(new ProjectSettings { OutputFile = "bare.txt" });
                saver.Close();
            }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.True(File.Exists(Path.Combine(dir, "bare.txt")));
        }

        [Fact]
        public void RowsAreSavedAsXml()
        {
            ProjectSettings settings = new ProjectSettings { OutputFile = Path.Combine(dir, "rows.xml"), OutputFormat = ProjectSettings.FileFormat.XML };
            ResultsSaver saver = new ResultsSaver(settings);
            saver.AddResultItem(Result("title", "Alpha", "price", "12.50"));
            // The ampersand must be escaped for the file to load; InnerText turns it back into
            // "Beta & Co".
            saver.AddResultItem(Result("title", "Beta & Co"));
            saver.Close();

            XmlDocument xml = new XmlDocument();
            xml.Load(settings.OutputFile);
            // The expected shape is a root element holding one ResultItem per row, each with Field
            // children named by a name attribute, in the order the pairs were given.
            Assert.Equal(new[] { "title=Alpha price=12.50", "title=Beta & Co" }, xml.SelectNodes("/root/ResultItem").Cast<XmlNode>()
                .Select(r => string.Join(" ", r.SelectNodes("Field").Cast<XmlNode>().Select(f => f.Attributes["name"].Value + "=" + f.InnerText))).ToArray());
        }

        [Fact]
        public void RowsAreSavedIntoADatabaseTableByTheMappingAndARefusedRowIsAnError()
        {
            // SUITE_TEST_DB holds a connection string; its Server, Port, Database and Uid keys are
            // copied into an ODBC one.
            DbConnectionStringBuilder db = new DbConnectionStringBuilder { ConnectionString = Environment.GetEnvironmentVariable("SUITE_TEST_DB") };
            string odbc = "Driver={MariaDB Unicode};Server=" + db["Server"] + ";Port=" + db["Port"] + ";Database=" + db["Database"] + ";User=" + db["Uid"] + ";";
            using (OdbcConnection c = new OdbcConnection(odbc))
            {
                c.Open();
                // The table is rebuilt on every run, with a 50-character title and a 20-character
                // price.
                new OdbcCommand("DROP TABLE IF EXISTS extracted_books", c).ExecuteNonQuery();
                new OdbcCommand("CREATE TABLE extracted_books (book_title VARCHAR(50), book_price VARCHAR(20))", c).ExecuteNonQuery();
                ProjectSettings settings = new ProjectSettings { ConnectionString = odbc, TableName = "extracted_books" };
                // Result keys map to table columns; author has no mapping, so it is not stored.
                settings.Mapping["title"] = "book_title";
                settings.Mapping["price"] = "book_price";
                ResultsSaver saver = new ResultsSaver(settings);
                saver.AddResultItem(Result("title", "Alpha", "price", "12.50", "author", "Ann"));
                // The apostrophe must survive into the table, and with no price the expected
                // read-back has an empty one.
                saver.AddResultItem(Result("title", "O'Brien"));
                // a row the table refuses (a price longer than its column) is an error, not a row silently lost
                Assert.ThrowsAny<Exception>(() => saver.AddResultItem(Result("title", "Gamma", "price", "30.10 for the hardback edition")));
                saver.Close();

                List<string> saved = new List<string>();
                // Sorted by title, so "Alpha" comes before "O'Brien" whatever the insert order.
                using (OdbcDataReader r = new OdbcCommand("SELECT book_title, book_price FROM extracted_books ORDER BY book_title", c).ExecuteReader())
                    while (r.Read()) saved.Add(r.GetString(0) + "|" + r.GetString(1));
                Assert.Equal(new[] { "Alpha|12.50", "O'Brien|" }, saved);
            }
        }
    }
}
