/*
 * Serves a small book shop on a loopback port and saves an extraction project for it, or takes a
 * project path from the arguments. It then loads the project's items, gathers their fields as
 * columns for a ResultsSaver and runs a SearchEngine docked in a form. Each result row goes to the
 * saver and the console. When the engine reports a natural finish, the saver is closed and the
 * form with it. The settings object passed to Load is shared by the saver and the finish handler,
 * and the shop keeps serving on a background thread until Run closes it.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using EvvaNix;
using ExtractingPlayer;
using RecorderEngine;
using TelneBex;
using Veldaren.ExtractingCreator;

namespace Examples
{
    // ExtractingPlayer: serves a small book shop on 127.0.0.1 (a list of three books with a next
    // page of two, a detail page per book, a sheet per book), saves an extraction project for it with
    // TelneBex's SavingEngine (title, price, the detail page's author, the sheet downloaded as a file), runs
    // it in a SearchEngine and saves its rows with ResultsSaver, printing where they went.
    // Usage: ExtractingPlayerExample [project.lnex] runs that saved project instead, over its own pages.
    public static class ExtractingPlayerExample
    {
        public static void Run(string[] args)
        {
            string dir = Path.Combine(Path.GetTempPath(), "extracting-example");
            HttpListener shop = Shop(out string site);
            // args[0] is the example's own name, because Program passes the whole array through,
            // so "ExtractingPlayerExample books.lnex" gives the project path in args[1].
            string project = args.Length > 1 ? Path.GetFullPath(args[1]) : SaveProject(dir, site);
            Console.WriteLine("project: " + project);

            // The project's columns and output settings, as the runtime reads them.
            ProjectSettings settings = new ProjectSettings();
            ArrayList columns = new ArrayList();
            // Columns are appended item by item, so the saver's column order follows the order of
            // the project's items.
            foreach (ExtractingItem item in TelneBex.SavingEngine.Load(project, settings))
                columns.AddRange(logic.GetFields(item));
            ResultsSaver saver = new ResultsSaver(settings);
            saver.SetColumns(columns);

            Form form = new Form { Text = "ExtractingPlayer example", Width = 520, Height = 340 };
            SearchEngine engine = new SearchEngine { fileName = project, Dock = DockStyle.Fill };
            form.Controls.Add(engine);
            engine.onStatus += (s, status) => Console.WriteLine("  " + status);
            // Counts the rows handed to the saver, for the summary printed at the finish.
            int saved = 0;
            engine.onNewResult += (s, row) =>
            {
                saver.AddResultItem(row);
                saved++;
                foreach (ResultItem r in row) Console.Write(r.Key + "=" + r.Value + "  ");
                Console.WriteLine();
            };
            engine.onNaturalyFinished += (s, values) =>
            {
                saver.Close();
                // Rows count as going to a table only when both ConnectionString and TableName are
                // non-empty; otherwise the output file and format are reported.
                if (settings.ConnectionString.Length > 0 && settings.TableName.Length > 0)
                    Console.WriteLine(saved + " rows saved into the table " + settings.TableName + " (" + settings.ConnectionString + ")");
                else
                    Console.WriteLine(saved + " rows saved to " + settings.OutputFile + " (" + settings.OutputFormat + ")");
                Console.WriteLine("files downloaded into " + settings.OutputDirectory);
                form.Close();
            };
            // Starting on Shown runs the engine only once the form is on screen and the message
            // loop is running.
            form.Shown += (s, e) => engine.Start(null);
            Application.Run(form);
            // Closing the listener makes the blocked GetContext throw, which ends the serving
            // thread.
            shop.Close();
        }

        static string SaveProject(string dir, string site)
        {
            // title and link both read the first cell, where the book's anchor is; link is typed
            // as a URL, and sheet takes the third cell as a downloaded file.
            FieldItem title = new FieldItem { Name = "title", RelativePath = "::td.0" };
            FieldItem link = new FieldItem { Name = "link", RelativePath = "::td.0", Type = FieldItem.FieldType.URL, BelowDepends = true };
            FieldItem price = new FieldItem { Name = "price", RelativePath = "::td.1" };
            FieldItem sheet = new FieldItem { Name = "sheet", RelativePath = "::td.2", Type = FieldItem.FieldType.URL, DownloadAsFile = true, FileExtension = "txt" };
            // The row and next-page paths match the markup Shop writes: a table of tr rows, then a
            // paragraph holding the "Next page" link.
            ExtractingItem list = new ExtractingItem
            {
                NavItem = new RegularNavigate(site + "/list.html"), ExtractionExist = true,
                NextPagePath = "::html::body.0::p.0::a.0", NextPageInner = "Next page",
                Rows = new[] { new RowItem { RowPath = "::html::body.0::table.0::tr.0", Fields = new[] { title, link, price, sheet } } }
            };
            // The detail page's div holds an h2 and a p, so ::p.0 is the author (the fourth value
            // of each book).
            ExtractingItem detail = new ExtractingItem
            {
                NavItem = new RegularNavigate(site + "/book1.html"), ExtractionExist = true,
                Rows = new[] { new RowItem { RowPath = "::html::body.0::div.0", Fields = new[] { new FieldItem { Name = "author", RelativePath = "::p.0" } } } }
            };
            ProjectSettings settings = new ProjectSettings
            {
                OutputFile = Path.Combine(dir, "books.txt"), OutputDirectory = Path.Combine(dir, "sheets"),
                ColumnSeparator = ";", DelayNavigation = "0"
            };
            // Removing the old folder gives every run empty output; creating the sheets folder
            // also recreates dir.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(settings.OutputDirectory);
            string file = Path.Combine(dir, "books.lnex");
            TelneBex.SavingEngine.Save(new ArrayList { list, detail }, file, settings);
            return file;
        }

        // The shop's pages, served on a free loopback port.
        static HttpListener Shop(out string site)
        {
            // Each book holds its id, title, price and author, in that order.
            string[][] books = { new[] { "1", "Alpha", "12.50", "Ann" }, new[] { "2", "Beta", "7.00", "Bob" }, new[] { "3", "Gamma", "30.10", "Cid" },
                new[] { "4", "Delta", "4.99", "Dee" }, new[] { "5", "Epsilon", "9.90", "Eve" } };
            Hashtable pages = new Hashtable();
            string rows = "";
            for (int i = 0; i < books.Length; i++)
            {
                string[] b = books[i];
                // Cell 0 links to the detail page, cell 1 is the price and cell 2 links to the
                // sheet, as the fields' td.0, td.1 and td.2 expect.
                rows += "<tr><td><a href='/book" + b[0] + ".html'>" + b[1] + "</a></td><td>" + b[2] + "</td><td><a href='/sheets/" + b[1] + ".csv'>sheet</a></td></tr>";
                pages["/book" + b[0] + ".html"] = "<html><body><h1>Shop</h1><div><h2>" + b[1] + "</h2><p>" + b[3] + "</p></div></body></html>";
                pages["/sheets/" + b[1] + ".csv"] = "title;price\n" + b[1] + ";" + b[2] + "\n";
                // Rows are flushed at i = 2 and at i = 4. Alpha, Beta and Gamma go to list.html,
                // and Delta and Epsilon go to list2.html.
                if (i == 2 || i == books.Length - 1)
                {
                    // the last page's next link leads to itself
                    pages[i == 2 ? "/list.html" : "/list2.html"] = "<html><body><h1>Books</h1><table>" + rows + "</table><p><a href='/list2.html'>Next page</a></p></body></html>";
                    rows = "";
                }
            }
            // Binding port 0 lets the system choose a free port; its number is read and the port
            // is released for the HttpListener.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            site = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener listener = new HttpListener();
            // HttpListener prefixes must end with a slash.
            listener.Prefixes.Add(site + "/");
            listener.Start();
            // As a background thread it does not keep the process alive after the form closes.
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    string page = (string)pages[c.Request.Url.AbsolutePath];
                    // Unknown paths get a 404 with a short text body.
                    if (page == null) { c.Response.StatusCode = 404; page = "not found"; }
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(page);
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
