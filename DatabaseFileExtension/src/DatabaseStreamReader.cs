using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Xml;

namespace DatabaseFileExtension
{
    /// <summary>
    /// Reads a .lndt file: the file holds a connection string and the SQL of one record (see GetXML);
    /// the reader opens the database, runs the SQL and serves the record as text, one "column: value" line a field.
    /// </summary>
    public class DatabaseStreamReader : StreamReader
    {
        public DatabaseStreamReader(string path)
            : base(new MemoryStream(Encoding.UTF8.GetBytes(ReadRecord(path))))
        {
        }

        /// <summary>The text of a .lndt file: &lt;lndt&gt;&lt;ConnectionString/&gt;&lt;SQL/&gt;&lt;/lndt&gt;.</summary>
        public static string GetXML(string connectionString, string sql)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("lndt");
            doc.AppendChild(root);
            root.AppendChild(doc.CreateElement("ConnectionString")).InnerText = connectionString;
            root.AppendChild(doc.CreateElement("SQL")).InnerText = sql;
            return doc.OuterXml;
        }

        private static string ReadRecord(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            StringBuilder text = new StringBuilder();
            using (OdbcConnection con = new OdbcConnection(doc.DocumentElement["ConnectionString"].InnerText))
            {
                con.Open();
                OdbcCommand cmd = con.CreateCommand();
                cmd.CommandText = doc.DocumentElement["SQL"].InnerText;
                using (OdbcDataReader rs = cmd.ExecuteReader())
                {
                    while (rs.Read())
                    {
                        for (int i = 0; i < rs.FieldCount; i++)
                            text.Append(rs.GetName(i) + ": " + rs[i].ToString() + "\r\n");
                    }
                }
            }
            return text.ToString();
        }
    }
}
