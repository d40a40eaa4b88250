/*
 * Tests Form1 by showing it, pressing its buttons and answering the modal windows each press
 * opens, then checking the message texts, the output files and the files the process holds open.
 * Open shows the form and points its connection string at the Sample.db beside the test assembly.
 * Click runs a timer during the button's handler, recording and closing message boxes and filling
 * in and accepting other dialogs. AllControls walks nested controls so a dialog's tree or combo
 * box can be found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DatabaseFileExtension;
using Xunit;

namespace Tests
{
    public class DatabaseFileExtensionTests
    {
        // Clicks a button of the shown form, answering the modal windows it opens from a timer:
        // a dialog is filled in by answer and accepted, a message box is read and closed.
        static List<string> Click(Form form, string button, Action<Form> answer = null)
        {
            List<string> shown = new List<string>();
            // Keeps each window handled once, since the timer ticks again every 100 ms while a
            // closing window may still be listed in OpenForms.
            ArrayList done = new ArrayList();
            // The text comes from a private field of Mono's message box form, read by reflection;
            // the field's declaring type also tells message boxes apart from other dialogs.
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Timer timer = new Timer();
            timer.Interval = 100;
            // A Windows Forms timer ticks on the UI thread's message loop, so it fires only inside
            // the modal loop that the clicked button's handler opens.
            timer.Tick += delegate
            {
                // Iterates over a copy because Close changes Application.OpenForms during the
                // loop.
                foreach (Form box in new ArrayList(Application.OpenForms))
                {
                    if (box == form || done.Contains(box))
                        continue;
                    done.Add(box);
                    if (text.DeclaringType.IsInstanceOfType(box))
                    {
                        shown.Add((string)text.GetValue(box));
                        box.Close();
                        continue;
                    }
                    // Callers must pass answer whenever the button opens a dialog that is not a
                    // message box.
                    answer(box);
                    ((Button)box.AcceptButton).PerformClick();
                }
            };
            timer.Start();
            try
            {
                ((Button)form.Controls[button]).PerformClick();
            }
            finally
            {
                // Disposing stops the timer, so it cannot touch windows opened by a later click.
                timer.Dispose();
            }
            // Message texts appear in the order their boxes were closed, and the list is empty
            // when the handler showed none.
            return shown;
        }

        /// <summary>
        /// Yields depth first, each control before its children, so controls inside panels are
        /// found too.
        /// </summary>
        static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control k in AllControls(c))
                    yield return k;
            }
        }

        // The form as the program opens it; the default connection string names Sample.db beside the
        // running executable, which here is the test host: point it at the copy in the test folder.
        static Form1 Open()
        {
            Form1 form = new Form1();
            form.Show();
            // Trimming the trailing slash from the base directory keeps one separator before
            // Sample.db once it replaces the executable's folder.
            form.Controls["textBox1"].Text = form.Controls["textBox1"].Text.Replace(Path.GetDirectoryName(Application.ExecutablePath), AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            return form;
        }

        /// <summary>
        /// Each entry of /proc/self/fd is a link to a file this process has open; readlink returns
        /// the target's length in bytes, or -1 on failure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int readlink(string path, byte[] target, int size);

        static string TempFolder()
        {
            // A random name gives each test its own empty output folder.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TestOpensTheSampleAndShowsTheDriversErrorForAWrongString()
        {
            using (Form1 form = Open())
            {
                // The default string must pass first, so the next message can only come from the
                // wrong driver.
                Assert.Equal(new[] { "Test finished OK" }, Click(form, "button1"));
                form.Controls["textBox1"].Text = "Driver=NoSuchDriver;";
                string error = Click(form, "button1").Single();
                Assert.NotEqual("Test finished OK", error);
                Assert.Contains("NoSuchDriver", error);
            }
        }

        [Fact]
        public void BrowsePutsTheChosenFolderIntoTheOutputField()
        {
            using (Form1 form = Open())
            {
                // Picks the home folder (Personal, under Desktop) in the folder tree and presses OK.
                Assert.Empty(Click(form, "button2", box =>
                {
                    TreeView tree = AllControls(box).OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                }));
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), form.Controls["textBox4"].Text);
            }
        }

        [Fact]
        public void GenerateWritesOneFilePerRecordNarrowedToItsKey()
        {
            string dir = TempFolder();
            using (Form1 form = Open())
            {
                form.Controls["textBox4"].Text = dir;
                form.Controls["textBox3"].Text = "";
                // With the key field empty, Generate warns and writes nothing.
                Assert.Equal(new[] { "Please fill the fields" }, Click(form, "button3"));
                Assert.Empty(Directory.GetFiles(dir));

                form.Controls["textBox3"].Text = "ID";
                Assert.Empty(Click(form, "button3"));
                // One file is named after each record's key value; the names are sorted because
                // GetFiles returns them in no fixed order.
                Assert.Equal(new[] { "1.lndt", "2.lndt", "3.lndt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(dir, "2.lndt"));
                Assert.Equal("Select * from myTable where ID=2", doc.DocumentElement["SQL"].InnerText);
                Assert.Equal(form.Controls["textBox1"].Text, doc.DocumentElement["ConnectionString"].InnerText);
            }
        }

        [Fact]
        public void GenerateAddsTheKeyToAnUppercaseWhereAndClosesTheDatabase()
        {
            string dir = TempFolder();
            string db = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.db");
            using (Form1 form = Open())
            {
                form.Controls["textBox4"].Text = dir;
                form.Controls["textBox2"].Text = "Select * from myTable WHERE ID > 1";
                Assert.Empty(Click(form, "button3"));
                Assert.Equal(new[] { "1.lndt", "2.lndt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(dir, "1.lndt"));
                // The existing WHERE keeps its case, and the key condition is joined with " and ".
                Assert.Equal("Select * from myTable WHERE ID > 1 and ID=2", doc.DocumentElement["SQL"].InnerText);
                // No file of this process still has the database open.
                Assert.DoesNotContain(db, new DirectoryInfo("/proc/self/fd").GetFiles().Select(f =>
                {
                    byte[] target = new byte[4096];
                    // Math.Max turns a failed readlink of -1 into an empty name instead of a
                    // negative count.
                    return System.Text.Encoding.UTF8.GetString(target, 0, Math.Max(0, readlink(f.FullName, target, target.Length)));
                }));
            }
        }

        [Fact]
        public void TestFileShowsTheRecordTheFileNames()
        {
            string file = Path.Combine(TempFolder(), "1.lndt");
            using (Form1 form = Open())
            {
                // The file is built with DatabaseStreamReader.GetXML for the record with ID 2, not
                // through the Generate button.
                File.WriteAllText(file, DatabaseStreamReader.GetXML(form.Controls["textBox1"].Text, "Select * from myTable where ID=2"));
                string record = Click(form, "button4", box =>
                    AllControls(box).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file).Single();
                Assert.Contains("Title: Moby-Dick", record);
                Assert.Contains("Author: Herman Melville", record);
                // Text from other records must not appear in the message.
                Assert.DoesNotContain("Dickens", record);
            }
        }
    }
}
