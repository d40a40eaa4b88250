/*
 * Creates, extends and rebuilds database tables from DataSaver-derived classes by reflecting over
 * their fields and properties and sending DDL through a Connection. CreateTable and AlterTable use
 * one set of column rules. A member qualifies if it is primitive, a DataSaver type or accepted by
 * SaveableType, is not the main ID, and has a non-null GetLengthOfString text, which becomes its
 * column type. DataSaver-typed members become int columns with their own index, and CreateIndex
 * then adds indexes chosen by isIndex. BuildTables runs this for each type, either dropping and
 * recreating tables or altering them, depending on the alter flag and the ListTables result.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Reflection;
namespace ODBCSaver
{
	public class Tables
	{
		/// <summary>
		/// Wraps a raw OLE DB connection in the library's Connection and builds the table through
		/// the overload below.
		/// </summary>
		public static bool CreateTable(OleDbConnection con, Type myType)
		{
			return CreateTable(new Connection(con), myType);
		}
		/// <summary>
		/// Returns true once the table and its indexes exist. A failing CREATE TABLE or CREATE
		/// INDEX propagates as an exception, while failing DROP INDEX statements are ignored.
		/// </summary>
		public static bool CreateTable(Connection con, Type myType)
		{

			Command  cmd =(Command)con.CreateCommand();
			DataSaver ds = DataSaver.GetClass(con, myType);
			// build create command
			string criteria = "int IDENTITY";
				
			// MainIDname supplies the primary key column, and both loops skip any member with that
			// name so it is not defined twice.
			string id  = ds.MainIDname;
			string tName = DataSaver.GetTableName(myType);
			ArrayList indexList = new ArrayList();
			id=ds.Dialect.WrapName(id);
			tName=ds.Dialect.WrapName(tName);
			// The main ID column comes first as an identity primary key; MySQL gets AUTO_INCREMENT
			// syntax instead.
			string str = "CREATE TABLE " + tName +"( "+ id +"  "+ criteria +" primary key ,";
			// for mysql use not null auto_increment primary key
			if(con.isMySql)
				str = "CREATE TABLE " + tName +"( "+ id +" INT NOT NULL AUTO_INCREMENT, PRIMARY KEY("+ id +"), ";
			// Create Table from fields and props
			// fields
            foreach(FieldInfo fi in ds.GetFields())
            {
                // Only fields declared on myType itself become columns, so inherited fields are
                // skipped; properties, by contrast, can be admitted by DefineInDatabaseFromParent.
                if( !fi.DeclaringType.Equals(myType) )
                    continue;			
				
                if(fi.FieldType.IsPrimitive==false && !isDataSaver(fi.FieldType) && !ds.SaveableType(fi.FieldType) )
                    continue;

                if(fi.Name == ds.MainIDname)
                    continue;

                // A null result from GetLengthOfString excludes the member; otherwise its text is
                // written verbatim as the column type, so Name with a returned varchar(50) gives
                // [Name] varchar(50) under Access.
                if(ds.GetLengthOfString(fi.Name) == null)
                    continue;
                //save indexList of data saver's
                if(isDataSaver(fi.FieldType)) 
                    indexList.Add(fi.Name);
                string op="";
                string cp="";
                // Access and OleDb use square brackets, and the MySQL check comes after, so
                // backticks win when both apply.
                if(ds.Dialect.provider== dialect.sqlProvider.MSACCESS ||ds.Dialect.provider== dialect.sqlProvider.OleDb)
                {op="[";cp="]";                }
                if(con.isMySql)
                {op="`";cp=op;}

                // Members of a DataSaver type are stored as an int column rather than as their own
                // type.
                if(!isDataSaver(fi.FieldType))
                    str+= op +fi.Name + cp+" "+ ds.GetLengthOfString(fi.Name)+",";
                else
                    str+=op+ fi.Name+cp + " int,";
            }//end for each
            // properties
            foreach(PropertyInfo pi in ds.GetProperties())
            { 
                // A property passes if it is declared on myType or if DefineInDatabaseFromParent
                // allows the inherited one.
                if(!ds.DefineInDatabaseFromParent(pi.Name) && !pi.DeclaringType.Equals(myType))
                    continue;
                // Indexers and array properties never become columns.
                if(pi.GetIndexParameters().Length == 0 &&  (!pi.PropertyType.IsArray) )
                {

                    if(ds.GetLengthOfString(pi.Name) == null)
                        continue;
                    Type piType = pi.PropertyType;

                    if(piType.IsPrimitive==false && !isDataSaver(pi.PropertyType) && !ds.SaveableType(pi.PropertyType) )
                        continue;

                    if(pi.Name == ds.MainIDname)
                        continue;
    
                    if(ds.GetLengthOfString(pi.Name) == null)
                        continue;
                    //save indexList of data saver's
                    if(isDataSaver(pi.PropertyType)) 
                        indexList.Add(pi.Name);

                    string op="";
                    string cp="";
                    if(ds.Dialect.provider== dialect.sqlProvider.MSACCESS ||ds.Dialect.provider== dialect.sqlProvider.OleDb)
                    {op="[";cp="]";                    }
                    if(con.isMySql)
                    {op="`";cp=op;}
					
                    if(!isDataSaver(pi.PropertyType))
                        str+= op +pi.Name + cp+" "+ ds.GetLengthOfString(pi.Name)+",";
                    else
                        str+= op+pi.Name +cp+ " int,";

                }
            }//end of properties

            // trim last letter
            if(str.Substring(str.Length-1, 1) == ",")
                str = str.Substring(0, str.Length-1);
            // close sql string
            str +=")";
            // Only one trailing comma is removed before closing, giving for example CREATE TABLE
            // [T]( [ID]  int IDENTITY primary key ,[Name] varchar(50)).
            cmd.CommandText = str;
            try
            {
                dialect.ExecuteNonQuery(cmd);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            // create indexes

	
			foreach(string id1 in indexList)
			{
				// The index name is the table name with [, ] and backticks stripped, plus the
				// member name, so table [Order] with member Customer gives OrderCustomer. The
				// DROP's failure is ignored so that a not-yet-existing index does not stop
				// creation.
				cmd.CommandText = "DROP INDEX "	+tName.Replace("[","").Replace("]","").Replace("`","")+id1+" ON "+ tName;
				try
				{
                  dialect.ExecuteNonQuery(cmd);
				}
				catch{}
				// Unlike the drop, a failing CREATE INDEX propagates and skips the remaining
				// indexes and CreateIndex.
				cmd.CommandText = "CREATE INDEX "+tName.Replace("[","").Replace("]","").Replace("`","")+id1+" ON "+ tName +" ("+ds.Dialect.WrapName(id1)+")";
                dialect.ExecuteNonQuery(cmd);
			}
            //create indexes
			CreateIndex(myType, con);
			return true;
		}
		/// <summary>
		/// Only properties declared on myType are considered; fields and inherited properties are
		/// not indexed here.
		/// </summary>
		public static void CreateIndex(Type myType, Connection con)
		{
			Command  cmd =(Command)con.CreateCommand();
			DataSaver ds = DataSaver.GetClass(con, myType);
			string tName = DataSaver.GetTableName(myType);

			foreach(PropertyInfo pi in ds.GetProperties())
			{ 
				if(!pi.DeclaringType.Equals(myType))
					continue;
				if(pi.GetIndexParameters().Length == 0 &&  (!pi.PropertyType.IsArray) )
				{

					if(ds.GetLengthOfString(pi.Name) == null)
						continue;
					Type piType = pi.PropertyType;
					// isIndex is keyed by the lowercased CLR type name, so a String property gives
					// string; a null answer means no index.
					string pType= piType.Name;
					pType= pType.ToLower();

					if(piType.IsPrimitive==false && !isDataSaver(pi.PropertyType) && !ds.SaveableType(pi.PropertyType) )
						continue;

					if(pi.Name == ds.MainIDname)
						continue;

					if(ds.GetLengthOfString(pi.Name) == null)
						continue;
					if(ds.isIndex(pType,false)==null)
						continue;

					// isIndex with true supplies the index name for the DROP, and with false the
					// full CREATE statement run next; tName here is not passed through WrapName.
					cmd.CommandText = "DROP INDEX "	+ds.isIndex(pType,true)+" ON "+ tName;
					try
					{
                       dialect.ExecuteNonQuery(cmd);
					}
					catch{}
					cmd.CommandText = ds.isIndex(pType,false);
					dialect.ExecuteNonQuery(cmd);
				}
			}
		}
		/// <summary>
		/// list tables for connection
		/// </summary>
		public static Hashtable ListTables(Connection con)
		{
			// Returns a Hashtable keyed by table name, which BuildTables looks up in lower case.
			dialect d = new dialect(con);
			return d.ListTables(con);

		}
		// is DataSaver derived type
		public static bool isDataSaver(Type r)
		{
			bool ret = false;
			if(r.BaseType!=null)
				if(r.BaseType .Equals( typeof(DataSaver) ))
				ret = true;
				else if(r.BaseType.BaseType!=null && r.BaseType.BaseType .Equals (typeof(DataSaver)))
				ret = true;
			if(ret || r.Equals(typeof(DataSaver)))
				return true;
			return false;
		}
		// Alter table 
		public static void AlterTable(Connection con, Type myType)
		{
			// command to add fields
			Command cmd=(Command)con.CreateCommand();
			DataSaver ds = DataSaver.GetClass(con, myType);
			string tName= ds.Dialect.WrapName(DataSaver.GetTableName(myType));
			string str= "SELECT * FROM "+tName;
			DataAdapter da = new DataAdapter(str, con);
			DataSet ds1 = new DataSet();
			// SELECT * with FillSchema reads only the column layout; if no table comes back, the
			// method returns without changes.
			da.FillSchema(ds1,SchemaType.Mapped,DataSaver.GetTableName(myType));
			if(ds1.Tables.Count<1)
				return;
			DataTable dtable = ds1.Tables[0];
			Hashtable columns = new Hashtable();
			// get fields
			foreach(DataColumn dc in dtable.Columns)
				columns.Add(dc.ColumnName, dc.DataType);
			tName= ds.Dialect.WrapName(DataSaver.GetTableName(myType));
			string alterPrefix = "Alter TABLE "+tName+" ADD ";
			// do fields and properties using reflection
			FieldInfo[] ffields = ds.GetFields();
			// ADD statements are collected first and run in order afterwards; an exception from
			// one stops the remaining ones.
			ArrayList cmds= new ArrayList();
            foreach(FieldInfo fi in ffields)
            {
                if( !fi.DeclaringType.Equals(myType) )
                    continue;			
				
                if(fi.FieldType.IsPrimitive==false && !isDataSaver(fi.FieldType) && !ds.SaveableType(fi.FieldType) )
                    continue;

                if(fi.Name == ds.MainIDname)
                    continue;
				// always skip if field exists
				if(columns.ContainsKey(fi.Name))
					continue;
                if(ds.GetLengthOfString(fi.Name) == null)
                    continue;
				
                if(!isDataSaver(fi.FieldType))
                    cmds.Add(alterPrefix + fi.Name+" "+ ds.GetLengthOfString(fi.Name)+";");
                else
                    cmds.Add(alterPrefix + fi.Name + " int;");
            }//end for each
            // properties
            foreach(PropertyInfo pi in ds.GetProperties())
            { 
                if(!ds.DefineInDatabaseFromParent(pi.Name) && !pi.DeclaringType.Equals(myType))
                    continue;
                if(pi.GetIndexParameters().Length == 0 &&  (!pi.PropertyType.IsArray) )
                {

                    if(ds.GetLengthOfString(pi.Name) == null)
                        continue;
                    Type piType = pi.PropertyType;

                    if(piType.IsPrimitive==false && !isDataSaver(pi.PropertyType) && !ds.SaveableType(pi.PropertyType) )
                        continue;

                    if(pi.Name == ds.MainIDname)
                        continue;
					if(columns.ContainsKey(pi.Name))
						continue;
    
                    if(ds.GetLengthOfString(pi.Name) == null)
                        continue;
                    if(!isDataSaver(pi.PropertyType))
						cmds.Add( alterPrefix + pi.Name+" "+ ds.GetLengthOfString(pi.Name)+";");
                    else
                        cmds.Add(alterPrefix + pi.Name +" int;");

                }
            }//end of properties
			foreach(string alter in cmds)
			{
				cmd.CommandText=alter;
				dialect.ExecuteNonQuery(cmd);
			}
		}

		/// <summary>
		/// Create tables from assembly or specified types array
		/// </summary>
		public static void BuildTables(Connection con, Type[] ts, bool alter)
		{
			dialect d=new dialect(con);
			// get list of tables
			Hashtable fnames = ListTables(con);
			
			foreach(System.Type t in ts)
			{
				// Types with no base type, such as interfaces and Object, are skipped.
				if(t.BaseType==null)
					continue;
				// isDataSaver is applied to the base type, so a class deriving directly from
				// DataSaver qualifies.
				if(!isDataSaver(t.BaseType))
					continue;
				// table present?
				string n= DataSaver.GetTableName(t).ToLower();;
				// With alter false, an existing table is dropped and then recreated by falling
				// through to CreateTable. With alter true, it is altered and the loop continues. A
				// table that is not listed is always created.
				if(fnames.ContainsKey(n) && !alter)
				{
					Command cmd= (Command)con.CreateCommand();
					string tableName=DataSaver.GetTableName(t).ToLower();
					tableName=d.WrapName(tableName);
					cmd.CommandText= "DROP TABLE "+ tableName;
					dialect.ExecuteNonQuery(cmd);

				}else if(fnames.ContainsKey(n))
				{AlterTable(con, t); continue;}
				CreateTable(con, t);
			}
			// create non base classes
            ArrayList dbTypes = new ArrayList();
            // The built-in types are handled after the given types, even when ts is empty.
            dbTypes.Add(typeof(SystemReferenceTable));
            dbTypes.Add(typeof(Development));
            dbTypes.Add(typeof(SecurityRecord));
            dbTypes.Add(typeof(SecurityDomain));
            dbTypes.Add(typeof(SystemLogger));
            dbTypes.Add(typeof(SecurityGroup));
            dbTypes.Add(typeof(SecurityUser));

            foreach(System.Type t in dbTypes)
            {
                string n = DataSaver.GetTableName(t).ToLower();;

                // Without alter, each built-in table is dropped and recreated, and a failed drop,
                // such as for a missing table, is ignored. With alter, the table is altered when
                // ListTables reported it and created otherwise.
                if(!alter)
                {
                    Command cmd= (Command)con.CreateCommand();
                    cmd.CommandText= "DROP TABLE "+n;
                    try
                    {
                       dialect.ExecuteNonQuery(cmd);
                    }
                    catch
                    {}
                    CreateTable(con, t);
                }
                else if(fnames.ContainsKey(n))
                {
                    AlterTable(con, t);
                }
                else
                    CreateTable(con, t);

            }
		}
		/// <summary>
		/// Build tables fromm assemblies exported types
		/// </summary>
		public static void BuildTables(Connection con, Assembly asm, bool alter)
		{
			// Only public exported types are examined, and BuildTables filters them further to
			// DataSaver descendants.
			Type[] ts=asm.GetExportedTypes();;
			BuildTables(con, ts, alter);
		}
	}
}
