/*
 * Collects column values as ready-made SQL literals, joins them into an INSERT statement and runs
 * it, then reads back the new row's identity. Each AddMember overload formats its value and stores
 * it under the column name, replacing any earlier value for that name, so GetSQL only has to
 * concatenate names and stored strings.
 */
using System;
using System.Collections;
using System.Text;

namespace ODBCSaver
{
	/// <summary>
	/// Sumary for SQLinsert.
	/// </summary>
	public class SQLinsert
	{
		protected Connection con;
		protected Hashtable ht;
		protected dialect di;
		protected string table;
		public SQLinsert(Connection cn,string Table)
		{
			di=new dialect(cn);
			con=cn;
			ht=new Hashtable();
			table=Table;
		}

		public virtual string GetSQL()
		{
			string sql="insert into "+di.WrapName(table)+" (";
			string values="(";
            StringBuilder sbsql = new StringBuilder(sql);
            StringBuilder sbvalues = new StringBuilder(values);
			// Both lists are filled in one pass over the keys, so each column lines up with its
			// value even though the hashtable's key order is not defined.
			foreach(string name in ht.Keys)
			{
				sbsql.Append(di.WrapName(name)+",");
				sbvalues.Append(ht[name]+",");
			}//foreach
            sql = sbsql.ToString();
            // Drops the trailing comma and closes the list, e.g. "(a,b," becomes "(a,b)".
            sql=sql.Substring(0,sql.Length-1)+")";
            values = sbvalues.ToString();
			values=values.Substring(0,values.Length-1)+")";
			sql+=" values "+values;
			return sql;
		}

		/// <summary>
		/// It makes a new record and returns its identity
		/// </summary>
		/// <returns></returns>
		public virtual int Execute()
		{
			Command com=(Command)con.CreateCommand();
			com.CommandText=GetSQL();
			int id=0;
			// Up to three attempts: a retryable error sleeps 100, 200, then 300 ms; the third
			// retryable failure, or any other error, is rethrown with the SQL text appended.
			for(int i=0;i<3;i++)
			{
				try
				{
					id=com.ExecuteNonQuery();
				}
				catch(Exception ex)
				{
					if(Logger.con!=null)
						Logger.Error(ex.Message+"\r\n"+ex.StackTrace+"\r\n"+com.CommandText);
					if(dialect.RetryException(ex))
					{
						System.Threading.Thread.Sleep((i+1)*100);
						if(i<2)continue;//try it again
					}
					throw new Exception(ex.Message+"\r\n"+com.CommandText);						
				}
				break;
			}
			Command com2=(Command)con.CreateCommand();
			// The row count from ExecuteNonQuery is discarded; the returned id is the identity
			// value the server reports on this connection.
			com2.CommandText="SELECT @@IDENTITY";
			object val=com2.ExecuteScalar();
			id=Convert.ToInt32(val);
			return id;
		}

		public Hashtable items
		{
			get{return ht;}
		}

		public void AddMember(string name,string Val)
		{
			// Quotes are doubled (O'Brien becomes 'O''Brien'), and for MySQL backslashes are
			// doubled too, since MySQL treats them as escapes.
			string s=Val.Replace("'","''");
			if(di.provider==dialect.sqlProvider.MYSQL)s=s.Replace("\\","\\\\");
			ht[name]="'"+s+"'";
		}

		public void AddMember(string name,int Val)
		{
			ht[name]=Val.ToString();
		}
		public void AddMember(string name,decimal Val)
		{
			System.Globalization.NumberFormatInfo nf=new System.Globalization.NumberFormatInfo();
			// A fixed "." separator keeps 3.5 as "3.5" whatever the thread culture.
			nf.NumberDecimalSeparator=".";
			ht[name]=Val.ToString(nf);
		}
		public void AddMember(string name,double Val)
		{
			System.Globalization.NumberFormatInfo nf=new System.Globalization.NumberFormatInfo();
			nf.NumberDecimalSeparator=".";
			ht[name]=Val.ToString(nf);
		}
		public void AddMember(string name,bool Val)
		{
			this.AddMember(name,Val.ToString());
		}
		public void AddMember(string name,DateTime Val)
		{
			// MySQL gets year-first text and other providers month-first, both with invariant
			// digits.
			if(di.provider==dialect.sqlProvider.MYSQL)
				ht[name]="'"+Val.ToString("yyyy/MM/dd HH:mm:ss",System.Globalization.CultureInfo.InvariantCulture)+"'";
			else
				ht[name]="'"+Val.ToString("MM/dd/yyyy HH:mm:ss",System.Globalization.CultureInfo.InvariantCulture)+"'";
		}
		/// <summary>
		/// A related object is stored by its ID unquoted, or as SQL NULL when absent.
		/// </summary>
		public void AddMember(string name,DataSaver Val)
		{
			if(Val!=null)
				ht[name]=Val.ID;
			else
				ht[name]="NULL";
		}
		public void AddMember(string name,Type Val)
		{
			this.AddMember(name,Val.ToString());
		}
	}//class SQLinsert

}//namespace
