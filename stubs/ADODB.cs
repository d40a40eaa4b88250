// Stand-in for ADODB, the COM interop of Microsoft ActiveX Data Objects (ADO), which cannot be had here:
// Connection, Recordset and Command hand on to System.Data.Odbc (under Mono: unixODBC and its drivers,
// e.g. odbc-mariadb). Only the members the suite calls are here.
// Connection strings: an ODBC connection string (Driver={MariaDB Unicode};Server=...;Port=...;Database=...;
// User=...;Password=... or DSN=...); a Provider=... key, as ADO strings carry it, is dropped and the rest
// goes to ODBC as it stands.
// OpenSchema calls the ODBC catalog functions (SQLTables, SQLColumns) for the connection's own database:
// Mono's OdbcConnection.GetSchema lacks its metadata file and throws, so they are reached through the
// OdbcCommand method GetSchema itself uses. The recordset's fields carry ODBC's column names; TABLE_NAME,
// TABLE_TYPE ("TABLE" for user tables, "VIEW", ...) and COLUMN_NAME are those ADO gives too.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Reflection;

namespace ADODB
{
    public enum CommandTypeEnum { adCmdText = 1 }

    public enum DataTypeEnum { adVarWChar = 202 }

    public enum ParameterDirectionEnum { adParamInput = 1 }

    public enum ExecuteOptionEnum { adExecuteNoRecords = 128 }

    public enum SchemaEnum { adSchemaColumns = 4, adSchemaTables = 20 }

    public class Connection
    {
        internal OdbcConnection odbc;

        public string ConnectionString { get; set; } = "";

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (!string.IsNullOrEmpty(ConnectionString))
                this.ConnectionString = ConnectionString;
            var odbcString = new DbConnectionStringBuilder(true) { ConnectionString = this.ConnectionString };
            odbcString.Remove("Provider");
            odbc = new OdbcConnection(odbcString.ConnectionString);
            odbc.Open();
        }

        public Recordset OpenSchema(SchemaEnum Schema, object Restrictions, object SchemaID)
        {
            string catalog = string.IsNullOrEmpty(odbc.Database) ? null : odbc.Database;
            object[] arguments = { catalog, null, null, null };
            string function = Schema == SchemaEnum.adSchemaTables ? "SQLTABLES" : "SQLCOLUMNS";
            var api = typeof(OdbcCommand).Assembly.GetType("System.Data.Odbc.ODBC32+SQL_API");
            var call = typeof(OdbcCommand).GetMethod("ExecuteReaderFromSQLMethod", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var command = new OdbcCommand(null, odbc))
            {
                try
                {
                    using (var reader = (IDataReader)call.Invoke(command, new object[] { arguments, Enum.Parse(api, function) }))
                        return new Recordset(reader);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }

        public void Close()
        {
            odbc.Close();
        }
    }

    public class ConnectionClass : Connection
    {
    }

    /// <summary>A forward-only copy of the rows a command or a schema call gave.</summary>
    public class Recordset
    {
        private readonly List<object[]> rows = new List<object[]>();
        private readonly string[] names;
        private int position;

        internal Recordset(IDataReader reader)
        {
            names = new string[reader.FieldCount];
            for (int i = 0; i < names.Length; i++)
                names[i] = reader.GetName(i);
            while (reader.Read())
            {
                var row = new object[names.Length];
                reader.GetValues(row);
                rows.Add(row);
            }
            Fields = new Fields(this);
        }

        public Fields Fields { get; }

        public bool BOF => rows.Count == 0;

        public bool EOF => position >= rows.Count;

        public void MoveNext()
        {
            if (EOF)
                throw new InvalidOperationException("The recordset is past its last record.");
            position++;
        }

        internal object Value(object index)
        {
            if (BOF || EOF)
                throw new InvalidOperationException("The recordset has no current record (BOF or EOF).");
            int column = index is string name ? Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) : Convert.ToInt32(index);
            if (column < 0 || column >= names.Length)
                throw new IndexOutOfRangeException("No field " + index + " in the recordset.");
            return rows[position][column];
        }
    }

    public class Fields
    {
        private readonly Recordset recordset;

        internal Fields(Recordset recordset)
        {
            this.recordset = recordset;
        }

        public Field this[object Index] => new Field(recordset.Value(Index));
    }

    public class Field
    {
        internal Field(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class Command
    {
        public Connection ActiveConnection { get; set; }

        public CommandTypeEnum CommandType { get; set; } = CommandTypeEnum.adCmdText;

        public string CommandText { get; set; } = "";

        public Parameters Parameters { get; } = new Parameters();

        public Parameter CreateParameter(string Name, DataTypeEnum Type, ParameterDirectionEnum Direction, int Size, object Value)
        {
            return new Parameter(new OdbcParameter(Name, OdbcType.NVarChar, Size) { Direction = ParameterDirection.Input, Value = Value ?? DBNull.Value });
        }

        /// <summary>Runs CommandText with the appended parameters (the ODBC ? marks, in order).</summary>
        public Recordset Execute(out object RecordsAffected, ref object Parameters, int Options = -1)
        {
            using (var command = new OdbcCommand(CommandText, ActiveConnection.odbc))
            {
                foreach (Parameter parameter in this.Parameters.list)
                    command.Parameters.Add(parameter.odbc);
                try
                {
                    RecordsAffected = command.ExecuteNonQuery();
                    return null;
                }
                finally
                {
                    command.Parameters.Clear();
                }
            }
        }
    }

    public class Parameters
    {
        internal readonly List<Parameter> list = new List<Parameter>();

        public void Append(object Object)
        {
            list.Add((Parameter)Object);
        }
    }

    public class Parameter
    {
        internal readonly OdbcParameter odbc;

        internal Parameter(OdbcParameter odbc)
        {
            this.odbc = odbc;
        }
    }
}
