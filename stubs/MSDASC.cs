// Stand-in for MSDASC, the Windows data-link dialog (OLE DB service components), which cannot be had
// here: DataLinksClass shows a plain prompt, a text box holding the connection string (an ODBC one,
// see stubs/ADODB.cs) with OK and Cancel.
using System.Drawing;
using System.Windows.Forms;

namespace MSDASC
{
    public class DataLinksClass
    {
        /// <summary>Asks for a new connection string: an ADODB.Connection holding it, or null on Cancel.</summary>
        public object PromptNew()
        {
            string text = Prompt("");
            return text == null ? null : new ADODB.Connection { ConnectionString = text };
        }

        /// <summary>Edits the given ADODB.Connection's string; true on OK.</summary>
        public bool PromptEdit(ref object ppADOConnection)
        {
            var connection = (ADODB.Connection)ppADOConnection;
            string text = Prompt(connection.ConnectionString);
            if (text == null)
                return false;
            connection.ConnectionString = text;
            return true;
        }

        private static string Prompt(string connectionString)
        {
            using (var form = new Form())
            {
                var label = new Label { Text = "ODBC connection string, e.g. Driver={MariaDB Unicode};Server=127.0.0.1;Port=3306;Database=db;User=root;Password=",
                    Location = new Point(8, 8), Size = new Size(560, 32) };
                var text = new TextBox { Text = connectionString, Location = new Point(8, 44), Size = new Size(560, 20),
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(412, 76),
                    Anchor = AnchorStyles.Top | AnchorStyles.Right };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(493, 76),
                    Anchor = AnchorStyles.Top | AnchorStyles.Right };
                form.Text = "Data Link";
                form.ClientSize = new Size(576, 108);
                form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Controls.AddRange(new Control[] { label, text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? text.Text : null;
            }
        }
    }
}
