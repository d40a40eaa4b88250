using System.ComponentModel;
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
    }
}
