using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AxSHDocVw;
using IERecorder;
using Microsoft.Win32;

namespace Examples
{
    // Plays Internet Explorer's part for the recorder side panel (IERecorder.MainRec): a window with the
    // stand-in browser and an address box, and the panel docked beside it, handed the browser
    // (Explorer set, ExplorerAttached raised). An optional argument is the first address to open.
    // The panel keeps its logs under its install folder, the registry value Path that its installer
    // writes: where it is missing, the folder of IERecorder.dll is written there first.
    public static class IERecorderHost
    {
        public static void Run(string[] args)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Veldaren software Inc\IE Recorder\1.0");
            if (key.GetValue("Path") == null)
                key.SetValue("Path", Path.GetDirectoryName(typeof(MainRec).Assembly.Location));
            key.Close();

            Form window = new Form { Text = "Internet Explorer (stand-in)", ClientSize = new Size(900, 600) };
            AxWebBrowser browser = new AxWebBrowser { Dock = DockStyle.Fill };
            TextBox address = new TextBox { Dock = DockStyle.Fill };
            Button go = new Button { Text = "Go", Dock = DockStyle.Right, Width = 48 };
            Panel bar = new Panel { Dock = DockStyle.Top, Height = 24 };
            bar.Controls.Add(address);
            bar.Controls.Add(go);
            MainRec panel = new MainRec { Dock = DockStyle.Left };
            panel.Width = panel.MinSize.Width;
            window.Controls.Add(browser);
            window.Controls.Add(new Splitter { Dock = DockStyle.Left });
            window.Controls.Add(panel);
            window.Controls.Add(bar);
            window.AcceptButton = go;

            go.Click += (s, e) =>
            {
                object none = null;
                browser.Navigate(address.Text, ref none, ref none, ref none, ref none);
            };
            // The address box follows the top page, whichever thread navigates.
            browser.NavigateComplete2 += (s, e) =>
            {
                if (e.pDisp != browser.GetOcx()) return;
                MethodInvoker show = () => address.Text = Convert.ToString(e.uRL);
                if (window.InvokeRequired) window.BeginInvoke(show); else show();
            };
            window.Load += (s, e) =>
            {
                window.Text = panel.Title + " - Internet Explorer (stand-in)";
                panel.SetSite((SHDocVw.WebBrowserClass)browser.GetOcx());
                if (args.Length > 1)
                {
                    address.Text = args[1];
                    go.PerformClick();
                }
            };
            Application.Run(window);
        }
    }
}
