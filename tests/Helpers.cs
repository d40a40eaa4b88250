using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using SHDocVw;

namespace Tests
{
    // What several test classes use: pages in a test's folder, a free loopback address, the stand-in
    // browser's navigation and the fields the programs keep to themselves.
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
    }
}
