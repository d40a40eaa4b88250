using System;
using System.Collections;
using System.IO;
using System.Threading;
using mshtml;
using RecorderEngine;
using SHDocVw;

namespace Examples
{
    // Records a few steps over pages written to a temporary folder (an address, a link, a form),
    // saves them to XML, loads them back and plays them in a second browser, printing the steps.
    public static class RecorderEngineExample
    {
        public static void Run(string[] args)
        {
            string dir = Path.Combine(Path.GetTempPath(), "recorder-example");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "start.html"), "<html><body><a href='search.html'>Search</a></body></html>");
            File.WriteAllText(Path.Combine(dir, "search.html"), "<html><body><form action='result.html'><input name='q'><input type='submit' value='Find'></form></body></html>");
            File.WriteAllText(Path.Combine(dir, "result.html"), "<html><body>Results</body></html>");

            // Record: type an address, follow a link, fill and submit a form.
            WebBrowserClass browser = new WebBrowserClass();
            Recorder recorder = new Recorder(browser);
            recorder.TraceUserAction = true; // follows clicks on the pages, as the recorder panel does by default
            recorder.StartRecording();
            object none = null;
            browser.Navigate(new Uri(Path.Combine(dir, "start.html")).AbsoluteUri, ref none, ref none, ref none, ref none);
            ((IHTMLElement)((HTMLDocument)browser.Document).getElementsByTagName("a").item(0, 0)).click();
            IHTMLElementCollection inputs = ((HTMLDocument)browser.Document).getElementsByTagName("input");
            ((IHTMLInputElement)inputs.item(0, 0)).value = "green tea";
            ((IHTMLElement)inputs.item(1, 1)).click();
            recorder.StopRecording();

            string file = Path.Combine(dir, "steps.xml");
            SavingEngine.Save(file, recorder.GetNavigations());
            ArrayList steps = SavingEngine.Load(file);
            Console.WriteLine("recorded and saved to " + file + ":");
            foreach (Navigate step in steps)
                Console.WriteLine("  " + step.GetType().Name + " " + step.Url);

            // Play back in a new browser on the navigator's own thread.
            Navigator navigator = new Navigator(new WebBrowserClass());
            ManualResetEvent stopped = new ManualResetEvent(false);
            navigator.BeforePlItem += (sender, e) => Console.WriteLine("playing " + e.NavItem.Url);
            navigator.DocComplete += (object sender, Navigate item, SHDocVw.WebBrowser page, ref bool parse) => Console.WriteLine("  loaded " + page.LocationURL);
            navigator.StopPlaying += (sender, e) => stopped.Set();
            navigator.SetNavigations(steps);
            navigator.Play();
            stopped.WaitOne();
            Console.WriteLine("playback done");
        }
    }
}
