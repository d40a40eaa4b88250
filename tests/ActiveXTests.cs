using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class ActiveXTests
    {
        // 008's window places both controls as its designer code does, then checks for updates.
        [Fact]
        public void FormWithUpdateControlsShowsAndUpdateCheckEndsQuietly()
        {
            using (Form form = new Form())
            {
                AxLLUPDATECTRLLib.AxLLUpdateCTRL update = new AxLLUPDATECTRLLib.AxLLUpdateCTRL();
                AxVERSIONVERIFIERLib.AxVersionVerifier verifier = new AxVERSIONVERIFIERLib.AxVersionVerifier();
                ((ISupportInitialize)update).BeginInit();
                ((ISupportInitialize)verifier).BeginInit();
                update.Location = new Point(40, 240);
                update.Size = new Size(48, 48);
                verifier.Visible = false;
                bool newVersion = false;
                verifier.OnNewVersion += (sender, e) => newVersion = true;
                form.Controls.Add(verifier);
                form.Controls.Add(update);
                ((ISupportInitialize)update).EndInit();
                ((ISupportInitialize)verifier).EndInit();

                verifier.CheckUpdates("vwt.xml");
                form.Show();
                Application.DoEvents();

                Assert.True(update.Visible && update.IsHandleCreated);
                Assert.Equal(0, update.TimeOut); // the wrapper reaches its control (it throws before that)
                Assert.False(newVersion);
            }
        }

        // 010's SearchEngine hosts an AxLNFlatBrowser and drives the browser its GetBrowser hands back.
        [Fact]
        public void FlatBrowserHandsBackABrowserThatLoadsAPage()
        {
            string file = Path.Combine(Path.GetTempPath(), "flat-" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(file, "<html><body><p>Hello from a local page</p></body></html>");
            using (Form form = new Form())
            {
                AxLNFLATBROWSERLib.AxLNFlatBrowser flat = new AxLNFLATBROWSERLib.AxLNFlatBrowser();
                ((ISupportInitialize)flat).BeginInit();
                form.Controls.Add(flat);
                ((ISupportInitialize)flat).EndInit();

                SHDocVw.WebBrowserClass browser = (SHDocVw.WebBrowserClass)flat.GetBrowser();
                object none = null;
                browser.Navigate(new Uri(file).AbsoluteUri, ref none, ref none, ref none, ref none);

                Assert.Same(browser, flat.GetBrowser());
                Assert.Equal(SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE, browser.ReadyState);
                Assert.Contains("Hello from a local page", ((mshtml.IHTMLDocument2)browser.Document).body.innerText);
            }
        }
    }
}
