/*
 * Lets the user test an ODBC connection string, pick an output folder, and write one numbered
 * .lndt file for each row a user query returns. For each row, the query is narrowed to that row's
 * key column value and the file gets whatever DatabaseStreamReader.GetXML returns for that
 * narrowed query. Test File reads a chosen .lndt file back through DatabaseStreamReader and shows
 * what it returns. The constructor presets the connection string and form load presets the output
 * folder.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Windows.Forms;

namespace DatabaseFileExtension
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();

            string path = Path.GetDirectoryName(Application.ExecutablePath);
            // Uses Sample.db beside the executable rather than the designer's relative path, so
            // the working directory does not matter.
            textBox1.Text = "Driver=SQLite3;Database=" + path + "/Sample.db;NoCreat=1;";
        }

        private void button1_Click(object sender, EventArgs e)
        {
            OdbcConnection con = new OdbcConnection();
            try
            {
                con.ConnectionString = textBox1.Text;
                // If opening fails, the message is shown and the handler returns, so "Test
                // finished OK" appears only after a successful open.
                con.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            MessageBox.Show("Test finished OK");
            con.Close();


        }

        private void button2_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.ShowNewFolderButton = true;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textBox4.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Each of the four fields needs at least two non-space characters, but the untrimmed
            // text is what gets used below.
            if (textBox1.Text.Trim().Length < 2 || textBox2.Text.Trim().Length < 2 || textBox3.Text.Trim().Length < 2 || textBox4.Text.Trim().Length < 2)
            {
                MessageBox.Show("Please fill the fields");
                return;
            }


            OdbcConnection con = new OdbcConnection();
            try
            {
                con.ConnectionString = textBox1.Text; //connection string
                con.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            OdbcCommand cmd = con.CreateCommand();
            cmd.CommandText = textBox2.Text; //SQL
            OdbcDataReader rs = null;
            try
            {
                rs = cmd.ExecuteReader();
                // File numbers start at 1 and follow read order, so a second run into the same
                // folder writes over files with the same numbers.
                int i = 1;
                if (rs.HasRows)
                {
                    while (rs.Read())
                    {

                        string sql = textBox2.Text;

                        // The key column is looked up by the name in textBox3, and an unknown name
                        // throws, which the catch below reports, ending generation.
                        string id = rs[textBox3.Text].ToString();

                        // Adds the key filter as an extra condition when the query contains
                        // " where " in any case, else as a new clause: "Select * from myTable" with
                        // ID 5 gives "Select * from myTable where ID=5".
                        if (textBox2.Text.IndexOf(" where ", StringComparison.OrdinalIgnoreCase) > -1)
                            sql = textBox2.Text + " and " + textBox3.Text + "=" + id;
                        else

                            sql = textBox2.Text + " where " + textBox3.Text + "=" + id;

                        // The folder and number are joined with a backslash: the third row goes to
                        // "<folder>\3.lndt".
                        using (StreamWriter sw = new StreamWriter(textBox4.Text + "\\" + i.ToString() + ".lndt"))
                            sw.Write(DatabaseFileExtension.DatabaseStreamReader.GetXML(textBox1.Text, sql));
                        i++;
                        label7.Text = "writing " + i.ToString();
                        // Refresh repaints the form so label7 shows progress while this loop keeps
                        // the UI thread busy.
                        this.Refresh();


                    }


                }
            }
            catch (Exception ex)
            {
                // Files written before the failing row stay on disk.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // The reader is null when ExecuteReader threw, so it is checked before closing.
                if (rs != null)
                    rs.Close();
                con.Close();
            }


        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The default folder is the current working directory, or its dfiles subfolder when
            // that exists.
            textBox4.Text = Directory.GetCurrentDirectory();
            if (Directory.Exists(textBox4.Text + "\\dfiles"))
                textBox4.Text += "\\dfiles";
        }

        private void button4_Click(object sender, EventArgs e)
        {

            openFileDialog1.InitialDirectory = textBox4.Text;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                DatabaseStreamReader sr = new DatabaseStreamReader(openFileDialog1.FileName);
                char[] bf = new char[7777];
                // Only one Read call is made, so at most 7777 characters are shown.
                sr.Read(bf, 0, 7777);
                MessageBox.Show(new string(bf));
                sr.Close();
            }
        }


    }
}
