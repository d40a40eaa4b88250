namespace ODBCSaver
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.OleDb;
    using System.Threading;

    /// <summary>
    /// The dialect provider helps the SQL framework to create correct SQL statements.
    /// The property "provider" indentifies the correct provider type (stored in the public enum  "sqlProvider")
    /// The property "WrapName" returns the string to make the correct table or collumn queries.
    /// The property "GetIndexSyntax" returns the string that is needed to define an index for the specific provider type.
    /// The property "GetDateFromDB" converts certain database date into a .Net DateTime structure
    /// 
    /// </summary>
    public class dialect
    {
        public enum sqlProvider
        {
            MSSQL,
            MYSQL,
            MSACCESS,
            OleDb
        }
        private sqlProvider pr;
        private ISQLProvider sqlTypes;
        /// <summary>
        /// Names already starting with the provider's quote character are returned unchanged, so
        /// wrapping twice is harmless. An empty name makes Substring throw.
        /// </summary>
        public string WrapName(string name)
        {
            if (provider == sqlProvider.MSACCESS || (provider == sqlProvider.MSSQL))
            {
                if (name.Substring(0, 1) == "[")
                    return name;
                else
                    return "[" + name + "]";
            }
            else
                if (provider == sqlProvider.MYSQL)
                {
                    if (name.Substring(0, 1) == "`")
                        return name;
                    else
                        return "`" + name + "`";
                }
            return name;
        }
        /// <summary>
        /// Returns the correct statement that makes an index on database table columns
        /// </summary>
        /// <param name="indexName"></param>
        /// <param name="table"></param>
        /// <param name="names"></param>
        /// <param name="fulltext"></param>
        /// <returns></returns>
        public string GetIndexSyntax(string indexName, string table, string names, bool fulltext)
        {
            if (provider == sqlProvider.MSACCESS || (provider == sqlProvider.MSSQL))
                if (fulltext == false)
                    return "Create INDEX " + indexName + " on " + WrapName(table) + "(" + names + ")";
                else
                    return "Create FULLTEXT INDEX ON " + WrapName(table) + "("+names+") KEY INDEX ID";
            else
                if (provider == sqlProvider.MYSQL)
                    if (fulltext == false)
                        return "Create INDEX " + indexName + " ON " + WrapName(table) + " (" + names + ")";
                    else
                        return "Create FULLTEXT INDEX " + indexName + " ON " + WrapName(table) + " (" + names + ")";
                else
                    throw new Exception("Provider is not supported");
        }
        /// <summary>
        /// Converts a database date type into a .Net DateTime type
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public DateTime GetDateFromDB(object row)
        {
            if (provider == sqlProvider.MYSQL)
            {
                // This fixed date is returned when the value is not a MySqlDateTime or has year 0,
                // so callers can tell a missing or zero date apart from a real one.
                DateTime md = new DateTime(1453, 5, 4);
                if (row is MySql.Data.Types.MySqlDateTime)
                {
                    MySql.Data.Types.MySqlDateTime mdt = (MySql.Data.Types.MySqlDateTime)row;
                    if (mdt.Year > 0)
                        md = mdt.GetDateTime();
                }
                return md;
            }
            else
                return (DateTime)row;
        }
        /// <summary>
        /// Returns the provider type as one of the values of the enum sqlProvider
        /// </summary>
        public sqlProvider provider { get { return this.pr; } }
        /// <summary>
        /// Returns the string that defines the provider-specific hundred byte database text type
        /// </summary>
        public string FixedText { get { return this.sqlTypes.FixedText; } }
        public string BOOL { get { return this.sqlTypes.BOOL; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database timestamp type
        /// </summary>
        public string datetime { get { return this.sqlTypes.datetime; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database interger type
        /// </summary>
        public string INT { get { return this.sqlTypes.INT; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database decimal type
        /// </summary>
        public string Decimal { get { return this.sqlTypes.Decimal; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database unicode variable text type
        /// </summary>
        public string UnicodeFixedText { get { return this.sqlTypes.UnicodeFixedText; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database unicode long text type
        /// </summary>
        public string UnicodeLongText { get { return this.sqlTypes.UnicodeLongText; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database long text type
        /// </summary>
        public string LongText { get { return this.sqlTypes.LongText; } }
        /// <summary>
        /// Returns the string that defines the provider-specific database currency type
        /// </summary>
        public string money { get { return this.sqlTypes.money; } }
        public dialect(sqlProvider provider) { this.pr = provider; SetDialect(); }
        public dialect(Connection cn) { this.pr = ParseProvider(cn); SetDialect(); }
        /// <summary>
        /// Returns a list of database table names from the given connection
        /// </summary>
        /// <param name="cnn"></param>
        /// <returns></returns>
        public Hashtable ListTables(Connection cnn)
        {
            Hashtable tables = new Hashtable();
            if (this.provider == sqlProvider.MSACCESS)
            {
                OleDbConnection conn = (OleDbConnection)cnn.GetConnection();
                // The restriction array selects only user tables; the fourth slot is TABLE_TYPE.
                DataTable UserTables = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                foreach (DataRow row in UserTables.Rows)
                    tables.Add(row["TABLE_NAME"].ToString().ToLower(), row["TABLE_NAME"].ToString().ToLower());
                return tables;
            }
            else
            {
                string sql = "";
                if (provider == sqlProvider.MSSQL)
                    sql = "select * from SYSOBJECTS where TYPE = 'U' order by NAME";
                if (this.provider == sqlProvider.MYSQL)
                    sql = "SHOW TABLES";
                Command cmd = (Command)cnn.CreateCommand();
                cmd.CommandText = sql;
                DataReader reader = (DataReader)cmd.ExecuteReader();
                while (reader.Read())
                    tables.Add(reader[0].ToString().ToLower(), reader[0].ToString());
                reader.Close();
                return tables;
            }
        }
        /// <summary>
        /// Anything not matched as Access or SQL Server is taken as MySQL, unlike ParseProvider,
        /// which falls back to SQL Server.
        /// </summary>
        public static sqlProvider Provider(string c)
        {
            c = c.ToLower();
            if ((c.IndexOf("microsoft.jet.oledb") > -1) || (c.IndexOf("microsoft access") > -1))
                return sqlProvider.MSACCESS;
            else
                if ((c.IndexOf("sqloledb") > -1) || (c.IndexOf("sql server") > -1))
                    return sqlProvider.MSSQL;
                else
                    return sqlProvider.MYSQL;
        }
        private sqlProvider ParseProvider(Connection cn)
        {
            string s = cn.ConnectionString.ToLower();
            // The connection's own MySQL flag wins over whatever the connection string says.
            if (cn.isMySql)
                return sqlProvider.MYSQL;
            else
                if ((s.IndexOf("microsoft.jet.oledb") > -1) || (s.IndexOf("microsoft access") > -1))
                    return sqlProvider.MSACCESS;
                else
                    if ((s.IndexOf("sqloledb") > -1) || (s.IndexOf("sql server") > -1))
                        return sqlProvider.MSSQL;
                    else
                        return sqlProvider.MSSQL;
        }
        private void SetDialect()
        {
            if (this.pr == sqlProvider.MSACCESS)
                this.sqlTypes = new MSACCESS();
            if (this.pr == sqlProvider.MSSQL)
                this.sqlTypes = new MSSQL();
            if (this.pr == sqlProvider.MYSQL)
                this.sqlTypes = new MYSQL();

        }
        /// <summary>
        /// Only a "connection is busy" message is worth retrying; every other error is rethrown at
        /// once.
        /// </summary>
        public static bool RetryException(Exception e)
        {
            string ms = e.Message.ToLower();
            if (ms.IndexOf("connection is busy") > -1)
                return true;
            else
                return false;
        }
        public static int ExecuteNonQuery(Command cm)
        {
            int result = 0;
            int retry = 0;
            string sql = cm.CommandText;
            // At most three attempts, sleeping 100 ms then 200 ms between them; a third busy
            // failure falls through to the throw.
            while (retry < 3)
            {
                try
                {
                    result = cm.ExecuteNonQuery();
                }
                catch (Exception retryException)
                {
                    if (Logger.con != null)
                    {
                        Logger.Error(retryException.Message + "\r\n" + retryException.StackTrace + "\r\n" + sql);
                    }
                    if (RetryException(retryException))
                    {
                        Thread.Sleep((retry+1) * 100);
                        retry++;
                        if (retry < 3)
                            continue;
                    }
                    // The rethrow keeps the message and adds the SQL text, but the original stack
                    // trace and exception type are lost.
                    throw new Exception(retryException.Message + "\r\n" + cm.CommandText);
                }
                // Reached only after a successful call; it ends the retry loop.
                break;
            }
            return result;
        }
        /// <summary>
        /// Same retry rules as ExecuteNonQuery; the caller must close the returned reader.
        /// </summary>
        public static DataReader ExecuteReader(Command cm)
        {
            DataReader result = null;
            int retry = 0;
            string sql = cm.CommandText;
            while (retry < 3)
            {
                try
                {
                    result = (DataReader)cm.ExecuteReader();
                }
                catch (Exception retryException)
                {
                    if (Logger.con != null)
                    {
                        Logger.Error(retryException.Message + "\r\n" + retryException.StackTrace + "\r\n" + sql);
                    }
                    if (RetryException(retryException))
                    {
                        Thread.Sleep((retry+1) * 100);
                        retry++;
                        if (retry < 3)
                            continue;
                    }
                    throw new Exception(retryException.Message + "\r\n" + cm.CommandText);
                }
                break;
            }
            return result;
        }
    }
    /// <summary>
    /// Booleans are stored as text of up to 10 characters, which is why queries compare them with
    /// 'True'.
    /// </summary>
    internal class MSSQL : ISQLProvider
    {
        public string FixedText { get { return "VARCHAR(250)"; } }
        public string INT { get { return "int"; } }
        public string datetime { get { return "datetime"; } }
        public string BOOL { get { return "VARCHAR(10)"; } }
        public string money { get { return "money"; } }
        public string LongText { get { return "TEXT"; } }
        public string Decimal { get { return "real"; } }
        public string UnicodeFixedText { get { return "nvarchar(200)"; } }
        public string UnicodeLongText { get { return "ntext"; } }
    }
    internal class MYSQL : ISQLProvider
    {
        public string FixedText { get { return "VARCHAR(250)"; } }
        public string INT { get { return "int"; } }
        public string datetime { get { return "datetime DEFAULT NULL"; } }
        public string BOOL { get { return "VARCHAR(10)"; } }
        public string money { get { return "DOUBLE"; } }
        public string LongText { get { return "MEDIUMTEXT"; } }
        public string Decimal { get { return "DOUBLE"; } }
        public string UnicodeFixedText { get { return "VARCHAR(255)"; } }
        public string UnicodeLongText { get { return "MEDIUMTEXT"; } }
    }
    internal class MSACCESS : ISQLProvider
    {
        public string FixedText { get { return "TEXT(250)"; } }
        public string INT { get { return "int"; } }
        public string datetime { get { return "datetime"; } }
        public string BOOL { get { return "TEXT(10)"; } }
        public string money { get { return "money"; } }
        public string LongText { get { return "MEMO"; } }
        public string Decimal { get { return "real"; } }
        public string UnicodeFixedText { get { return "TEXT(200)"; } }
        public string UnicodeLongText { get { return "MEMO"; } }
    }
}
