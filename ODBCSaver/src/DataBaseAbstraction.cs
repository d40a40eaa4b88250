/*
 * Wraps OleDb and MySQL ADO.NET objects behind one set of classes, so callers can work with either
 * database without handling provider types. Each wrapper has one field per provider, and its
 * constructor sets one of them. Every call goes to the OleDb object if it is set and to the MySQL
 * one otherwise. A Connection yields a Command through CreateCommand, and the Command yields a
 * DataReader through ExecuteReader. A DataAdapter built from a query and a Connection picks its
 * provider from isMySql, so the provider chosen at construction carries through the whole chain.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;

namespace ODBCSaver
{
    /// <summary>
    /// Each constructor sets only one of o and m. Every method tests o first, so a wrapper built
    /// from a null argument falls through to the unset MySQL field and throws
    /// NullReferenceException.
    /// </summary>
    public class DataAdapter : IDataAdapter {
        private OleDbDataAdapter o;
        private MySql.Data.MySqlClient.MySqlDataAdapter m;

        public DataAdapter(MySql.Data.MySqlClient.MySqlDataAdapter cm)
        {
            this.m = cm;
        }

        /// <summary>
        /// The cast of GetConnection's result depends on isMySql agreeing with it. Both read the
        /// same oc field, so they match.
        /// </summary>
        public DataAdapter(String query, Connection con)
        {
            if (con.isMySql)
                this.m = new MySql.Data.MySqlClient.MySqlDataAdapter(query, (MySql.Data.MySqlClient.MySqlConnection)con.GetConnection());
            else this.o = new OleDbDataAdapter(query, (OleDbConnection)con.GetConnection());
        }
        public DataAdapter(OleDbDataAdapter cm)
        {
            this.o = cm;
        }

        /// <summary>
        /// Adds table structure under tableName without loading any rows, and returns the tables it
        /// created or configured. tp decides whether existing table mappings are applied.
        /// </summary>
        public DataTable[] FillSchema(DataSet ds, SchemaType tp, String tableName)
        {
            if (o != null)
                return o.FillSchema(ds, tp, tableName);
            else return m.FillSchema(ds, tp, tableName);
        }

        public DataTable[] FillSchema(DataSet ds, SchemaType tp)
        {
            if (o != null)
                return o.FillSchema(ds, tp);
            return m.FillSchema(ds, tp);
        }

        public int Fill(DataSet ds, String tableName)
        {
            if (o != null)
                return o.Fill(ds, tableName);
            return m.Fill(ds, tableName);
        }
        /// <summary>
        /// Loads at most howmany rows, starting at zero-based record from. For example, from 20 and
        /// howmany 10 loads records 20 through 29, and the return value counts the rows actually
        /// added.
        /// </summary>
        public int Fill(DataSet ds, int from, int howmany, String tableName)
        {
            if (o != null)
                return o.Fill(ds, from, howmany, tableName);
            return m.Fill(ds, from, howmany, tableName);
        }

        /// <summary>
        /// Calls made through the interface forward the same way as the public Fill.
        /// </summary>
        int IDataAdapter.Fill(DataSet ds, String tableName)
        {
            if (o != null)
                return o.Fill(ds, tableName);
            return m.Fill(ds, tableName);
        }

        /// <summary>
        /// Disposes only the provider adapter that was set.
        /// </summary>
        public void Dispose()
        {
            if (o != null)
                o.Dispose();
            else
                m.Dispose();
        }
    }

    public class DataReader : IDataReader {
        private OleDbDataReader o;
        private MySql.Data.MySqlClient.MySqlDataReader m;
        public DataReader(MySql.Data.MySqlClient.MySqlDataReader cm)
        {
            this.m = cm;
        }
        public DataReader(OleDbDataReader cm)
        {
            this.o = cm;
        }


        public bool HasRows
        {
            get
            {
                if (o != null)
                    return o.HasRows;
                return m.HasRows;
            }
        }
        public int FieldCount
        {
            get
            {
                if (o != null)
                    return o.FieldCount;
                return m.FieldCount;
            }
        }

        public String GetName(int i)
        {
            if (o != null)
                return o.GetName(i);
            return m.GetName(i);
        }

        public DataTable GetSchemaTable() {
            if (o != null)
                return o.GetSchemaTable();
            return m.GetSchemaTable();
        }

        /// <summary>
        /// Must be called once before the first row can be read, and returns false when no rows
        /// remain.
        /// </summary>
        public bool Read()
        {
            if (o != null)
                return o.Read();
            return m.Read();
        }

        /// <summary>
        /// Values come back as the provider returns them, with database nulls as DBNull. The
        /// indexer below does the same lookup by zero-based ordinal.
        /// </summary>
        public Object this[String name]
        {
            get
            {
                if (o != null)
                    return o[name];
                else return m[name];
            }
        }
        public Object this[int ind]
        {
            get
            {
                if (o != null)
                    return o[ind];
                else return m[ind];
            }
        }

        public void Close()
        {
            if (o != null)
                o.Close();
            else
                m.Close();
        }
    }

    public class Command : ICommand {
        private OleDbCommand  o;
        private MySql.Data.MySqlClient.MySqlCommand m;

        public Command(MySql.Data.MySqlClient.MySqlCommand cm)
        {
            this.m = cm;
        }
        public Command(OleDbCommand cm) {
            this.o = cm;
        }

        public String CommandText
        {
            get
            {
                if (o != null)
                    return o.CommandText;
                else return m.CommandText;
            }
            set
            {
                if (o != null)
                    o.CommandText = value;
                else m.CommandText = value;
            }
        }

        public int ExecuteNonQuery()
        {
            if (o != null)
                return o.ExecuteNonQuery();
            else
                return m.ExecuteNonQuery();
        }

        public Object ExecuteScalar()
        {
            if (o != null)
                return o.ExecuteScalar();
            else return m.ExecuteScalar();
        }
        /// <summary>
        /// The provider reader is wrapped so callers receive only the provider-neutral type.
        /// </summary>
        public IDataReader ExecuteReader()
        {
            if (o != null)
                return new DataReader(o.ExecuteReader());
            else
                return new DataReader(m.ExecuteReader());
        }

    }

    public class Connection : IConnection {
        private OleDbConnection oc;
        private MySql.Data.MySqlClient.MySqlConnection mc;
        
        public Connection(OleDbConnection con)
        {
            this.oc = con;
        }

        public Connection(MySql.Data.MySqlClient.MySqlConnection con)
        {
            this.mc = con;
        }

        /// <summary>
        /// Reports MySQL whenever no OleDb connection is set, including when the OleDb constructor
        /// was given null.
        /// </summary>
        public bool isMySql
        {
            get
            {
                return oc == null;
            }
        }

        /// <summary>
        /// Returns the raw provider connection typed as object. Callers must cast it to the type
        /// that isMySql indicates.
        /// </summary>
        public Object GetConnection()
        {
            if (oc != null)
                return oc;
            return mc;
        }
        
        /// <summary>
        /// The provider connection creates the command, so the command is already bound to that
        /// connection.
        /// </summary>
        public ICommand CreateCommand()
        {
            if (oc != null)
                return new Command(oc.CreateCommand());
            return new Command(mc.CreateCommand());
        }

        public void Close()
        {
            if (oc != null)
                oc.Close();
            else
                mc.Close();
        }
        public void Open()
        {
            if (oc != null)
                oc.Open();
            else
                mc.Open();
        }

        public string ConnectionString
        {
            get
            {
                if (oc != null)
                    return oc.ConnectionString;
                return mc.ConnectionString;
            }
            set
            {
                if (oc != null)
                    oc.ConnectionString = value;
                else mc.ConnectionString = value;
            }
        }
    }
}
