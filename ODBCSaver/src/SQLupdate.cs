using System;
using System.Collections;
using System.Text;

namespace ODBCSaver
{
	public class SQLupdate : SQLinsert
	{
		private string ID;
        /// <summary>
        /// SQL Updater
        /// </summary>
        /// <param name="cn">connection</param>
        /// <param name="Table">Database table name</param>
        /// <param name="objectID">ID of a object</param>
		public SQLupdate(Connection cn,string Table,string objectID):base(cn,Table)
		{
			di=new dialect(cn);
			con=cn;
			ht=new Hashtable();
			ID=objectID;
			table=Table;
		}

        /// <summary>
        /// generated SQl
        /// </summary>
        /// <returns>SQL sript</returns>
		public override string GetSQL()
		{
			string sql="UPDATE "+di.WrapName(table)+" SET ";
            StringBuilder sb = new StringBuilder();
            sb.Append(sql);
			foreach(string name in ht.Keys)
			{
                sb.Append(di.WrapName(name) + "=" + ht[name] + ",");
			}//foreach
            sql = sb.ToString();
			sql=sql.Substring(0,sql.Length-1);//remove last ","
			// The ID is parsed as a long under the invariant culture, so only an integer reaches
			// the WHERE clause; a non-numeric ID throws here.
			return sql+ " where id="+long.Parse(ID, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}//GetSQL
        /// <summary>
        /// perform the update
        /// </summary>
        /// <returns>rows affected</returns>
		public override int Execute()
		{
			// With no assigned columns, no command is built or sent and 0 rows are reported.
			if(ht.Keys.Count==0)return 0;
			Command com=(Command)con.CreateCommand();
			com.CommandText=GetSQL();
			int id=0;
			// Up to three attempts. Retryable failures wait 100 ms, then 200 ms; a third one waits
			// 300 ms and then throws.
			for(int i=0;i<3;i++)
			{
				try
				{
					id=com.ExecuteNonQuery();
				}
				catch(Exception ex)
				{
					if (Logger.con != null)
						Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n" + com.CommandText);
					if(dialect.RetryException(ex))
					{
						System.Threading.Thread.Sleep((i+1)*100);
						if(i<2)continue;//try it again
					}
					// Non-retryable errors throw on the first attempt, with the SQL text appended
					// to the message.
					throw new Exception(ex.Message+"\r\n"+com.CommandText);						
				}
				break;
			}
			return id;
		}
	}//Class
}//namespace
