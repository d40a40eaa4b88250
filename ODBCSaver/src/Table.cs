/*
 * Wraps a SQL SELECT over one persisted type's table and exposes its rows as DataSaver objects,
 * along with helpers for existence checks, ID lookup, reference queries, counting, creating new
 * objects and deleting rows. The SQL field starts as "Select * from <table> ", and callers append
 * where or join text before the first read. The first enumeration, Count fallback or dataSet
 * access runs Define, which builds the DataAdapter from the SQL at that moment and fills the
 * DataSet; later reads reuse that adapter. Database calls retry up to three times on errors the
 * dialect marks as retryable.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;
namespace ODBCSaver
{
    /// <summary>
    /// Event argument carrying the DataSaver an event is about.
    /// </summary>
    public class DataSaverEventArgs : EventArgs
    {
        public DataSaver ds;
        public DataSaverEventArgs(DataSaver d)
        {
            ds = d;
        }
    }

	/// <summary>
	/// Summary description for Table.
	/// </summary>
	public class Table : IEnumerable
	{
		public Connection con;
		public Hashtable tables;
        IType type;
		/// <summary>
		/// Query text read when Define first builds the adapter; edits made after that are not seen
		/// by enumeration or ReFill, though Count still reads it each time.
		/// </summary>
		public string SQL;
		/// <summary>
		/// Paging: -1 means no limit; rows are fetched from RowsToReturnStartingFrom only when both
		/// fields are zero or more.
		/// </summary>
		public int RowsToReturnhowMany;
		public int RowsToReturnStartingFrom;
		/// <summary>
		/// Null until Define runs, so it doubles as the not-yet-filled marker for every lazy
		/// accessor.
		/// </summary>
		private DataAdapter ad;
		private DataSet ds;
		/// <summary>
		/// Column used to read object IDs from rows; Define changes it to "&lt;table&gt;.ID" when
		/// the result columns are table-qualified, as in the reference join.
		/// </summary>
		public string MainIDname;
        /// <summary>
        /// Event is raised when an object made by CreateNew() is saved for the first time.
        /// </summary>
        public event DataSaverDefineEventHandler OnSaveNew;

        /// <summary>
        /// Event is raised when you CreateNew() and is about the new object you just created.
        /// </summary>
        public event TableOnNewDSEventHandler OnNewDataSaver;

        private dialect dia;

        public Table(Connection conn, Type ty)
            : this(conn, new DType(ty))
        {
        }

        public bool useObjectFrom=false;
        public bool DontConvertReference = false;

        public Table(Connection conn, IType ty)
		{
			MainIDname="ID";
			ad=null;
			con=conn;
			type=ty;
			dia=new dialect(conn);
			string dbtableName=dia.WrapName(ty.GetTableName());
			// The trailing space lets callers append " where ..." or ",OtherTable where ..."
			// directly.
			SQL="Select * from "+dbtableName+" ";
			RowsToReturnhowMany=-1;//return all
			RowsToReturnStartingFrom=-1;
		}//table
        
		public Table(System.Data.OleDb.OleDbConnection conn,Type ty):this(new Connection(conn),ty)
		{
		}//table
		public Table(System.Data.OleDb.OleDbConnection conn,IType ty):this(new Connection(conn),ty)
		{
		}//table


		/// <summary>
		/// The clause is appended after the unwrapped table name, so it must carry its own keyword,
		/// e.g. "where Name='x'"; returns true if any row comes back.
		/// </summary>
		public bool Exists(string SQLWhereClause)
		{
			string mySql="SELECT * from "+type.GetTableName()+" "+SQLWhereClause;
			Command cmd=(Command)con.CreateCommand();
			cmd.CommandText=mySql;
			DataReader rs=dialect.ExecuteReader(cmd);
			bool returnValue=rs.HasRows;
			rs.Close();
			return returnValue;
		}//Exists

		public DataSaver GetObj(string ID)
		{
			return type.GetClass(con,ID);
		}

        /// <summary>
        /// Turns the query into a join with SystemReferenceTable, keeping rows of this type whose
        /// reference entry points at ds; because it appends ",SystemReferenceTable where ...", SQL
        /// must not yet hold a where clause.
        /// </summary>
        public void SetSQLReturnReferencesToObject(DataSaver ds)
        {
            SQL = SQL + ",SystemReferenceTable where SystemReferenceTable.fromTable='" +
            TextLiteral(dia, type.GetTableName()) + "' AND SystemReferenceTable.ToTable='" +
            TextLiteral(dia, ds.table) + "' AND SystemReferenceTable.ToID=" +
             IdLiteral(ds.ID) + " and SystemReferenceTable.fromID=" + type.GetTableName() + ".ID";
        }
        /// <summary>
        /// Narrows the join to references made through one attribute name.
        /// </summary>
        public void SetSQLReturnReferencesToObject(DataSaver ds,string attribute)
        {
            SetSQLReturnReferencesToObject(ds);
            SQL += " AND SystemReferenceTable.attribute='" + TextLiteral(dia, attribute)  +"'";

        }

        /// <summary>
        /// Parses the ID as a long and prints it back, so only an integer reaches the SQL; "0042"
        /// becomes "42" and non-numeric text throws.
        /// </summary>
        private static string IdLiteral(string id)
        {
            return long.Parse(id, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Escapes text for use inside single quotes that the caller adds: O'Neil becomes O''Neil,
        /// MySQL also gets backslashes doubled, and null becomes empty.
        /// </summary>
        private static string TextLiteral(dialect d, string s)
        {
            if (s == null) return "";
            string r = s.Replace("'", "''");
            if (d.provider == dialect.sqlProvider.MYSQL) r = r.Replace("\\", "\\\\");
            return r;
        }

        /// <summary>
        /// Gets the id of the first matching object. if none matcthc -1 is returned
        /// </summary>
        /// <param name="SQLWhereClause"></param>
        /// <returns></returns>
        public int GetID(string SQLWhereClause)
        {
            string mySql = "SELECT * from " + type.GetTableName() + " " + SQLWhereClause;
            DataAdapter ad = new DataAdapter(mySql, con);
            DataSet ds = new DataSet();
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // Asks for at most one row starting at row 0, so only the first match is
                    // fetched.
                    ad.Fill(ds, 0, 1, type.GetTableName());
                }
                catch (Exception ex)
                {
                    if (Logger.con != null)
                        Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n" + mySql);
                    if (dialect.RetryException(ex))
                    {
                        System.Threading.Thread.Sleep((i + 1) * 100);
                        if (i < 2) continue;//try it again
                    }
                    throw new Exception(ex.Message + "\r\n" + mySql);
                }
                break;
            }
            // The ID column must hold an Int32 for this cast; no matching row gives -1.
            if (ds.Tables[0].Rows.Count == 0)
                return -1;
            else
                return (int)ds.Tables[0].Rows[0][this.MainIDname];
        }

        /// <summary>
        /// There has to be refernce table
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="fromID"></param>
        /// <returns></returns>
        public bool ExistsInRefTable(string ID,bool fromID)
        {
            string mySql = SQL;
            // Only a query already joined by SetSQLReturnReferencesToObject is accepted.
            if (mySql.IndexOf("SystemReferenceTable") < 0)
                throw new Exception("Table " + mySql + " is not a reference");
            string sql="";
            // The ID filter is spliced in at each " where ", matching on fromID or ToID as the
            // fromID flag chooses.
            if(fromID)
                sql = SQL.Replace(" where "," where fromID="+IdLiteral(ID)+" and ");
            else
                sql = SQL.Replace(" where ", " where ToID=" + IdLiteral(ID) + " and ");
            Command cmd = (Command)con.CreateCommand();
            cmd.CommandText = sql;

            DataReader rs = dialect.ExecuteReader(cmd);
            bool returnValue = rs.HasRows;
            rs.Close();
            return returnValue;

        }

		public bool Exists(int ID)//find if object with exists with such ID
		{
            string mySql = "SELECT * from " + type.GetTableName() + " where " + MainIDname + "=" + ID.ToString() + "";
			Command cmd=(Command)con.CreateCommand();
			cmd.CommandText=mySql;
			DataReader rs=dialect.ExecuteReader(cmd);
			bool returnValue=rs.HasRows;
			rs.Close();
			return returnValue;
		}//Exists

		/// <summary>
		/// Triggers the lazy fill; returns null when the result is empty.
		/// </summary>
		public DataSaver GetFirst()
		{
			IEnumerator itr=GetEnumerator();
			if(!itr.MoveNext())
				return null;
			else
				return (DataSaver)itr.Current;
		}

        /// <summary>
        /// The new object takes this table's ID column name and has its first save forwarded to
        /// OnSaveNew with this table as sender; OnNewDataSaver fires before the object is returned.
        /// </summary>
        public DataSaver CreateNew()
        {
            DataSaver ds = type.GetClass(con);
            ds.MainIDname = this.MainIDname;
            ds.OnSaveNew += new DataSaverDefineEventHandler(d_OnSaveNew);

            if (OnNewDataSaver != null)
            {
                DataSaverEventArgs v = new DataSaverEventArgs(ds);
                OnNewDataSaver(this, v);
            }
            return ds;
        }

        void d_OnSaveNew(object sender, DataSaverEventArgs e)
        {
            if (OnSaveNew != null)
                OnSaveNew(this, e);
        }

        /// <summary>
        /// deletes the object. It must be within connection
        /// 
        /// </summary>
        /// <param name="d"></param>
        public void DeleteObject(DataSaver d) //it does not delete references to this object
        {
            DeleteObject(d.ID,d.table);
        }

        /// <summary>
        /// Refuses when any reference row points at the target: the first such row throws, naming
        /// the total found. Otherwise the target's own outgoing reference rows are removed first,
        /// then its row by ID.
        /// </summary>
        public void DeleteObject(string id, string tab) //it does not delete references to this object
        {
            string idValue = IdLiteral(id);
            Table references = new Table(con, typeof(SystemReferenceTable));
            references.SQL += " where ToID=" + idValue + " AND ToTable='" + TextLiteral(dia, tab) + "'";
            foreach (DataSaver cur in references)
            {
                throw new Exception("Object "+cur.GetType().ToString()+"<<id=" + cur.ID + ">>> has the reference to the object You try to delete. Total " + references.Count + " referes toID="+id+"  totable="+tab);
            }
            Command cmd = (Command) con.CreateCommand();
            cmd.CommandText = "delete from SystemReferenceTable where fromID=" + idValue + " and fromTable='" + TextLiteral(dia, tab) + "'";
            dialect.ExecuteNonQuery(cmd);
            cmd.CommandText = "delete from " + tab + " where ID=" + idValue;
            dialect.ExecuteNonQuery(cmd);
        }
        /// <summary>
        /// Same checks and deletes as the instance method, using a dialect built from the given
        /// connection.
        /// </summary>
        public static void DeleteObject(Connection con, DataSaver d) //it does not delete references to this object
        {
            string id = d.ID;
            string tab = d.table;
            dialect di = new dialect(con);
            string idValue = IdLiteral(id);
            Table references = new Table(con, typeof(SystemReferenceTable));
            references.SQL += " where ToID=" + idValue + " AND ToTable='" + TextLiteral(di, tab) + "'";
            foreach (DataSaver cur in references)
            {
  
                throw new Exception("Object " + cur.GetType().ToString() + "<<id=" + cur.ID + ">>> has the reference to the object You try to delete. Total " + references.Count + " referes toID=" + id + "  totable=" + tab);
            }
            Command cmd = (Command)con.CreateCommand();
            cmd.CommandText = "delete from SystemReferenceTable where fromID=" + idValue + " and fromTable='" + TextLiteral(di, tab) + "'";
            dialect.ExecuteNonQuery(cmd);
            cmd.CommandText = "delete from " + tab + " where ID=" + idValue;
            dialect.ExecuteNonQuery(cmd);
        }
        
        /// <summary>
        /// Decides from the first column only, since the foreach returns on its first pass: "T.ID"
        /// gives true and "ID" false, and no tables gives false. Needs ds already filled by Define.
        /// </summary>
        public bool useTableName()
        {
                if (ds.Tables.Count < 1)
                    return false;
                else
                {
                    foreach (DataColumn dc in ds.Tables[0].Columns)
                       return (dc.ColumnName.IndexOf(".") > -1);
                    return false;
                }
        }

		/// <summary>
		/// Before the first fill this just runs Define; after it, a fresh DataSet is filled through
		/// the same adapter, so rows reflect current data but the SQL stays as first used.
		/// </summary>
		public void ReFill()
		{
			if(ad==null)
				Define();
			else
			{
				ds=new DataSet();
				for(int i=0;i<3;i++)
				{
					try
					{
						if(RowsToReturnhowMany>-1 && RowsToReturnStartingFrom>-1)
						{
							ad.Fill(ds,RowsToReturnStartingFrom,RowsToReturnhowMany,type.GetTableName());
							break;
						}
						ad.Fill(ds,type.GetTableName());
					}
					catch(Exception ex)
					{
						if(Logger.con!=null)Logger.Error(ex.Message+"\r\n"+ex.StackTrace+"\r\n Refill() function");
						// Retryable errors sleep 100, 200, then 300 ms; the third such failure, or
						// any other error, is rethrown.
						if(dialect.RetryException(ex))
						{
							System.Threading.Thread.Sleep((i+1)*100);
							if(i<2)continue;//try it again
						}
						throw new Exception(ex.Message);						
					}
					break;
				}
			}
		}

		private void Define()
		{
			ad=new DataAdapter(SQL,con);
			ds=new DataSet();
			for(int i=0;i<3;i++)
			{
				try
				{
					if(RowsToReturnhowMany>-1 && RowsToReturnStartingFrom>-1)
					{
						ad.Fill(ds,RowsToReturnStartingFrom,RowsToReturnhowMany,type.GetTableName());
						break;
					}
					ad.Fill(ds,type.GetTableName());
				}
				catch(Exception ex)
				{
					if(Logger.con!=null)Logger.Error(ex.Message+"\r\n"+ex.StackTrace+"\r\n"+SQL);
					if(dialect.RetryException(ex))
					{
						System.Threading.Thread.Sleep((i+1)*100);
						if(i<2)continue;//try it again
					}
					throw new Exception(ex.Message+"\r\n"+SQL);						
				}
				break;
			}
            // When result columns are table-qualified, IDs are read from "<table>.ID".
            if (useTableName())
                MainIDname = type.GetTableName() + ".ID";
		}

		public int Count
		{
			get
			{
				if (SQL.ToLower().IndexOf("select *") > -1)
				{//optimalize it...use count insted of *
					// Rewrites "select *" to "select count(*)" ignoring case and cuts everything
					// from "order by" on, e.g. "Select * from T where a=1 order by b" becomes
					// "select count(*) from T where a=1 ".
					string mySql = System.Text.RegularExpressions.Regex.Replace(SQL, "select \\*", "select count(*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					if (mySql.ToLower().IndexOf("order by") > -1)
						mySql = mySql.Substring(0, mySql.ToLower().IndexOf("order by"));
					Command cmdCount = (Command)con.CreateCommand();
					cmdCount.CommandText = mySql;
					try
					{
						DataReader rsCount = (dialect.ExecuteReader(cmdCount));
						rsCount.Read();

						int n = 0;
						// A NULL count reads as 0.
						if (!Convert.IsDBNull(rsCount[0]))
							n = Convert.ToInt32(rsCount[0]);
						rsCount.Close();
						return n;
					}
					catch
					{ //if some exception is generated then use this method of counting....
						// Any failure of the count query falls back to filling the full result and
						// counting its rows.
						if (ad == null)
							Define();
						return ds.Tables[0].Rows.Count;
					}
				}
				else
				{
					// Without "select *" the query cannot be rewritten, so rows are fetched and
					// counted.
					if (ad == null)
						Define();
					return ds.Tables[0].Rows.Count;
				}
			}
		}

		public IEnumerator GetEnumerator()//enumerate over the datasaver obj
		{
            if (ad == null)
                Define();
            // The enumerator walks the filled rows and reads IDs through MainIDname, which Define
            // may have changed.
            DBEnumerator enumerator = new DBEnumerator(ds.Tables[0].Rows, this, MainIDname);
            enumerator.useObjectFrom = useObjectFrom;
			return enumerator;
		}//GetEnumerator

        /// <summary>
        /// Raw DataSet, filled on first access.
        /// </summary>
        public DataSet dataSet
        {
            get
            {
                if (ad == null)
                    Define();
                return ds;
            }
        }

	}//Class;
}//namespace
