using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SHDocVw;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    // What several test classes use: pages in a test's folder, a free loopback address, the stand-in
    // browser's navigation, the fields the programs keep to themselves, and the windows they open.
    static class Helpers
    {
        public static string Page(string dir, string name, string html)
        {
            File.WriteAllText(Path.Combine(dir, name), html);
            return new Uri(Path.Combine(dir, name)).AbsoluteUri;
        }

        // "http://127.0.0.1:port" on a port no one listens on.
        public static string LoopbackSite()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return site;
        }

        public static void Go(WebBrowserClass browser, string url)
        {
            object o = null;
            browser.Navigate(url, ref o, ref o, ref o, ref o);
        }

        // A field of any kind, the object's own or its base classes'.
        public static object F(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static T C<T>(object o, string name) { return (T)F(o, name); }

        // Handles the window's events until done holds (at most 30 seconds).
        public static void Wait(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(done(), "timed out");
        }

        // Runs act while a timer hands each window it opens to answer (message boxes: OK) until wait
        // message boxes have come; their texts come back.
        public static List<string> Answer(Action act, Action<Form> answer = null, int wait = 0)
        {
            List<string> messages = new List<string>();
            ArrayList done = new ArrayList(Application.OpenForms);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!box.Visible || done.Contains(box)) continue;
                    done.Add(box);
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null) messages.Add((string)text.GetValue(box));
                    (answer ?? Click("OK"))(box);
                }
            };
            timer.Start();
            try { act(); Application.DoEvents(); Wait(() => messages.Count >= wait); }
            finally { timer.Stop(); }
            return messages;
        }
        public static List<string> Press(object owner, string button, Action<Form> answer = null, int wait = 0)
        {
            return Answer(() => C<Button>(owner, button).PerformClick(), answer, wait);
        }
        public static Action<Form> Click(string text) { return box => box.Controls.OfType<Button>().First(b => b.Text == text).PerformClick(); }
        public static void Accept(Form box) { ((Button)box.AcceptButton).PerformClick(); }
    }
}
