namespace ODBCSaver
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.OleDb;
	using System.Data.SqlClient;
	using System.Reflection;
	using System.Xml;
	using System.Web;
	using MySql.Data.MySqlClient;
	using MySql.Data.Types;
	
	/// <summary>
	/// A <see cref="DataSaver">DataSaver</see> helps you to read/write an object to a table/row of a database.
	/// <p>
	/// </p>
	/// <p> Define a table in your mySql database. </p>
	/// <p> Compile the following assembly and your table must appear
	///  as a <see cref="DataSaver">DataSaver</see> class in your assembly:</p>
	/// <p> Sample : </p>
	/// <p style="font-weight: bold"> 
	///         using System.Data.OleDb;
	///         class mySaver:DataSaver 
	///         { 
	///          public int NumEmployee; 
	///          public string Name; 
	///          public mySaver(OleDbConnection conn, string ID)
	///         :base(conn, typeof(mySaver), ID) { } 
	///         } 
	/// </p>
	/// <p><b>Programatically:</b> DataSaver st = new DataSaver(conn,
	/// "companies")  </p>
	/// <p> The table will appear as a class that you can create and initialize like an object:</p>
	/// <p style="font-weight: bold">
	///         mySaver saver = new mySaver(connection);
	///         saver.NumEmployee = 40;
	///         saver.Name = "Janet";
	///         saver.SaveProperties();
	///         int id = saver.ID;
	/// 
	///        </p>
	///        <p>After this, the table <i>Company</i> will have a new record
	/// with the new id. The properties was saved.</p>
	///        <p>Note: </p>
	/// 
	///        <p>If you remove a field from a table, the program run the same.
	/// The properties missing will always return the <b>null</b> value and
	/// they will not be saved in the table.</p>
	///        <p>If you add a field to a table and the program will try to save
	/// this field it will be created first and then saved.</p>
	/// 
	///        <p>If the table, don't have a field called <b>ID</b>, the field
	/// starts to be called MainIdName. Default name of the field is <b>ID</b>.
	/// The primary key of the table is saved in <b>MainIdName</b> in this case.</p>
	/// 
	/// </summary>
	public class DataSaver
	{
		protected Connection				con;
		protected Hashtable					PropertyChanged;
		protected Hashtable					PropertyObject;
		protected Hashtable					PropertySR;
		public String						table;
		internal String						MainIDname		= "ID";
		protected Hashtable					rows	= null;
		public IType						m_type;
		private DataSaverDefineEventHandler	saveNewHandler;
		/// <summary>
		/// ID of the object
		/// </summary>
		public string						ID				= "";

		public event DataSaverDefineEventHandler OnSaveNew
		{
			add 
			{
				lock( this ){ saveNewHandler += value; }
			}
			remove 
			{
				lock( this ){ saveNewHandler -= value; }
			}
		}

		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		/// <param name="myID">the id of the object</param>
		public DataSaver(Connection conn, Type myType, string myID): this(conn, new DType(myType), myID)
		{
		}

		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		/// <param name="myID">the id of the object</param>
		public DataSaver(Connection conn, IType myType, string myID): this(conn, myType)
		{
			this.m_type	= myType;
			ID			= myID;
			LoadRecord(conn, this.m_type, ID);
		}

		protected DataSaver(Connection conn, string tableName)
		{
			this.ID				= "";
			MainIDname			= "ID";
			this.con			= conn;
			this.PropertyChanged= new Hashtable();
			this.PropertyObject	= new Hashtable();
			this.PropertySR		= new Hashtable();

			m_dialect			= new dialect( conn );
			this.table			= m_dialect.WrapName( tableName );

			if( DefineInDatabaseFromParent("__extended") ) m_xd = new XmlDocument();
		}

		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		public DataSaver(Connection conn, Type myType): this(conn, GetTableName( myType ))
		{
			if( myType != this.GetType() ) throw new Exception( myType.ToString() + "  != " + this.GetType().ToString());
			
			this.m_type	= new DType(myType);
		}

		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		public DataSaver(Connection conn, IType myType): this(conn, myType.GetTableName() )
		{
			this.m_type	= myType;
		}

		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		/// <param name="myID">the id of the object</param>
		public DataSaver(OleDbConnection conn, Type myType, string myID): this(new Connection(conn), myType, myID)
		{
		}
        
		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		/// <param name="myID">the id of the object</param>
		public DataSaver(OleDbConnection conn, IType myType, string myID): this(new Connection(conn), myType, myID)
		{
		}
        
		protected DataSaver(OleDbConnection conn, string tableName): this(new Connection(conn), tableName)
		{
		}

		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		public DataSaver(OleDbConnection conn, Type myType):this(new Connection( conn ), myType )
		{
		}
		
		/// <summary>
		/// Creates a <see cref="DataSaver">DataSaver</see> object to save in the table associate with type.
		/// </summary>
		/// <param name="conn">connection to the database</param>
		/// <param name="myType">the type which is to be saved. Its name will be the table in the database</param>
		public DataSaver(OleDbConnection conn, IType myType):this(new Connection( conn ), myType )
		{
		}
			
		
		/// <summary>
		/// Creates an empty Hashtable rows for the values of the properties.<br>
		/// This method is called by <see cref="GetProperty(String)">GetProperty</see>
		/// when no record was loaded.
		/// 
		/// </summary>
		protected void DefineSA()
		{
			rows	= new Hashtable();
		}

		public bool	useTableName()
		{
			if( rows.Count < 1 ) return false;
			
			foreach( string c in rows.Keys ) return (c.IndexOf(".")>-1);
			
			return false;
			
		}

		public string __extended
		{
			get{ return (string) GetProperty("__extended"); }
			set{ SetProperty( "__extended", value ); }
		}
		
		protected void	LoadRecord(Connection conn, IType myType, string myID)
		{
			string	sql		= "SELECT * FROM " + table + " where " + MainIDname + "=" +  ID;
			Command cmd		= (Command)con.CreateCommand();
			cmd.CommandText	= sql;
			DataReader reader = null;
			for(int attempt = 0; attempt < 3; attempt++)
				try
				{
					reader = (DataReader)cmd.ExecuteReader();
					break;
				}
				catch(Exception ex)
				{
					if( Logger.con != null )
						Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n" + sql);
					if( dialect.RetryException(ex) )
					{
						System.Threading.Thread.Sleep((attempt+1)*100);
						if(attempt<2)
							continue;
					}
					throw new Exception(ex.Message + "\r\n" + cmd.CommandText);
				}

			if( !reader.Read() )
			{
				reader.Close();
				throw new Exception( ID + " not found in table " + table );
			}
			DataTable sch=reader.GetSchemaTable();
			if(sch!=null && sch.PrimaryKey.Length>0)
				MainIDname=sch.PrimaryKey[0].ColumnName;

			Hashtable values=new Hashtable();
			for(int i = 0; i < reader.FieldCount; i ++)
			{ 
				string name = reader.GetName(i) ;
				values.Add( name, reader[i] );
			} 
			if( DefineInDatabaseFromParent( "__extended" ) && !Convert.IsDBNull( values["__extended"] ) && values["__extended"] != null )
			{
				m_xd.LoadXml((string) values["__extended" ]);
				if( m_xd.DocumentElement != null )
				{
					XmlNodeList properties = m_xd.DocumentElement.SelectNodes( "kv" );
					erows = new Hashtable();
					foreach( XmlNode xn in properties )
					{
						XmlElement xel = (XmlElement) xn;	
						try
						{
							string key = HttpUtility.HtmlDecode( xel.GetAttribute( "key" ));
							string value = HttpUtility.HtmlDecode( xel.GetAttribute( "value" ));
							erows[ key ] = value;
						}
						catch
						{
						}
					}
				}
			}
			reader.Close();
 
			rows = values;
		}

		XmlDocument m_xd;
		Hashtable erows;

		public void	SetEProperty( string nameofProperty, object val )
		{
			if( m_xd == null || m_xd.DocumentElement == null )
			{
				m_xd = new XmlDocument();
				m_xd.LoadXml("<veldaren></veldaren>");
			}

			XmlElement xel = (XmlElement) m_xd.DocumentElement.SelectSingleNode( "kv[@key=\"" + nameofProperty + "\"]");
			if( xel == null )
				xel = (XmlElement) m_xd.DocumentElement.AppendChild( m_xd.CreateElement( "kv" ) );
			xel.SetAttribute( "value", HttpUtility.HtmlEncode( val.ToString() ) );
			xel.SetAttribute( "key", HttpUtility.HtmlEncode( nameofProperty.ToString() ) );
			
			SetProperty( "__extended", m_xd.OuterXml );
		}

		public string GetEProperty( string nameofProperty )
		{
			if( m_xd == null || m_xd.DocumentElement == null )
				return null;

			XmlElement xel = (XmlElement) m_xd.DocumentElement.SelectSingleNode( "kv[@key=\"" + nameofProperty + "\"]");
			if( xel == null )
				return null;
			return HttpUtility.HtmlDecode( xel.GetAttribute( "value" ) );
		}

		public void	SetProperty( string nameofProperty, object val )
		{
			try
			{
				if( PropertyChanged.ContainsKey( nameofProperty ) )
					PropertyChanged.Remove( nameofProperty );
				PropertyChanged.Add( nameofProperty, val );
			}
			catch
			{}
		}

		public virtual Type GetPropertyType( string nameofProperty )
		{
			Type theType= this.GetType();						//Define the type of the class
			PropertyInfo pi= theType.GetProperty(nameofProperty);	//Define the property.
			return pi.PropertyType;
		}

		public virtual Type GetFieldType( string nameoffield )
		{
			Type theType= this.GetType();						//Define the type of the class
			return theType.GetField(nameoffield).FieldType;
		}

		public virtual Type GetFieldOrPropertyType( string nameoffield )
		{
			Type theType= this.GetType();
			if( theType.GetField(nameoffield) != null )
			return theType.GetField(nameoffield).FieldType;
			else
				return GetPropertyType( nameoffield );
		}
		
		public virtual object ReturnType( object ValueFromDatabase )
		{
			Type r = Type.GetType( ValueFromDatabase.ToString() );

			if( r == null )
			{
				Assembly a = Assembly.Load( Development.AssemblyName(ValueFromDatabase.ToString() ) );
				r = a.GetType( ValueFromDatabase.ToString(), true );
			} 
			return r;
		}

		/// <summary>
		/// Returns the value of a property.<br>
		/// Note that the only the properties defined
		/// in the constructor will help you to read the objects in de database with the
		/// <see cref="Load()">Load</see> 
		/// </summary>
		public object	GetProperty(string nameofProperty)
		{
			if( rows == null )
				DefineSA();

			if( !rows.ContainsKey(nameofProperty)  )
				if( PropertyChanged.ContainsKey( nameofProperty ) )
					return PropertyChanged[nameofProperty];
				else
				{
					Type p = this.GetPropertyType( nameofProperty );
					//Type Reference:
					bool isDataSaverSubClass = false;
					if(p.BaseType != null)
						if(p.BaseType.Equals(typeof(DataSaver)))
							isDataSaverSubClass = true;
						else if(p.BaseType.BaseType != null && p.BaseType.BaseType.Equals(typeof(DataSaver)))
							isDataSaverSubClass = true;
					if(p.Equals(typeof(DataSaver)) || isDataSaverSubClass) 
					{
						if(ID=="")  
							return null;
						else						
							return GetSingleReference( nameofProperty );	
					}
					else
						return null;
				}
			else
			{
				try
				{
					if(!PropertyChanged.ContainsKey(nameofProperty))
					{
						System.Object valueToReturn=rows[nameofProperty];
						//Stablish the type.
				
						Type p = GetFieldOrPropertyType( nameofProperty );

						if(Tables.isDataSaver( p ))
						{
							if(ID=="")  
								return null;
							return GetSingleReference( nameofProperty );	
						}
						else if( p.FullName == "System.Type" )
							return ReturnType( valueToReturn );
				
						bool isDBNull = Convert.IsDBNull( valueToReturn );

						if(p.Equals(typeof(bool)))
							if( valueToReturn == null || isDBNull)
								return false;
						if( p == typeof( double ) || p == typeof( decimal ) || p == typeof( int ) )
							if( valueToReturn == null || isDBNull)
								return System.Convert.ChangeType( 0, p );

						if( Dialect.provider == dialect.sqlProvider.MYSQL && p == typeof( System.DateTime ) )
						{
							System.DateTime dt = System.DateTime.MinValue;
							//does not allow dates like 0000-00-00... 
							if( valueToReturn is MySqlDateTime )
							{
								MySqlDateTime mst = ( MySqlDateTime ) valueToReturn;
								if( mst.Year > 0 )
									dt = mst.GetDateTime();
							}
							else if( !isDBNull )
								dt = System.Convert.ToDateTime( valueToReturn, System.Globalization.CultureInfo.InvariantCulture );
							PropertyChanged.Add( nameofProperty, dt );
							return dt;
						}

						if(p.FullName!="System.String")
						{
							if( isDBNull )
								return null;
							object temp= System.Convert.ChangeType(valueToReturn, p, System.Globalization.CultureInfo.InvariantCulture);
							PropertyChanged.Add(nameofProperty, temp);
							return temp;
						}
				
						//Caso default.
						string returnValue = valueToReturn.ToString();

						if( returnValue.Length >0 && isEncrypt( nameofProperty) )
							returnValue = secure.Decrypt( returnValue ); 
				
						if( returnValue != "" )
							PropertyChanged.Add(nameofProperty, returnValue);
						return returnValue;
					}
					else
						return PropertyChanged[nameofProperty]; //We should return the changed value.
				}
				catch(System.Exception ex)
				{
					throw new Exception( ex.Message , ex);
				}
			}
		}

		/// <summary>
		/// Returns the array of properties saved in your object which is implemented from <see cref="DataSaver">DataSavers<see> object.
		/// </summary>
		public virtual PropertyInfo[] GetProperties()
		{
			Type theType= this.GetType();					//Define the type of the class
			return theType.GetProperties();	//Fill the property array
		}

		public virtual bool	DefineInDatabaseFromParent( string PropertyName )
		{
			return( false );
		}

		/// <summary>
		/// Returns the array of properties saved in your object which is implemented from <see cref="DataSaver">DataSavers<see> object.
		/// </summary>
		public virtual System.Reflection.FieldInfo[] GetFields()
		{
			Type theType= this.GetType();					//Define the type of the class
			return theType.GetFields();
 		}

		public virtual object Owner
		{
			get
			{
				return this;
			}
		}

		public virtual bool SaveableType( Type mn )
		{
			string s = mn.ToString().ToLower();
			if( s.IndexOf("datetime") == -1 &&
				s.IndexOf("string") == -1 &&
				s.IndexOf("decimal") == -1 &&
				s.IndexOf("double") == -1 ) return false;

			return true;
		}

		public virtual string isIndex( string name, bool returnNameIndexOnly )
		{
			if( name == "__extended" )
			{
				string t = GetTableName( GetType() );

				if( returnNameIndexOnly ) return t + "_" + name;

				return Dialect.GetIndexSyntax(
					t + "_" + name, 
					t, 
					Dialect.WrapName( name ), 
					true );
			}
			return null;
		}
		public virtual bool	isEncrypt( string name )
		{
			return false;
		}
		

		/// <summary>
		/// Load the properties that you saved using <see cref="GetProperty(String)">GetProperty</see>
		/// </summary>
		public virtual void LoadProperties()
		{
			System.Reflection.FieldInfo[] myFields = GetFields();
			foreach(System.Reflection.FieldInfo myField in myFields)
			{
				if(myField.Name==MainIDname)
					continue;//we skip this.
				if(!rows.ContainsKey(myField.Name))
					continue;
				if(myField.FieldType.FullName!="System.String")
				{
					Type t= myField.FieldType;
					try
					{
						myField.SetValue(this, System.Convert.ChangeType(rows[myField.Name], t, System.Globalization.CultureInfo.InvariantCulture));
					}
					catch
					{}
				}
				else
					myField.SetValue(this, Convert.IsDBNull(rows[myField.Name]) ? null : rows[myField.Name]);
			}
			System.Reflection.PropertyInfo[] myProperties = GetProperties();
			foreach(System.Reflection.PropertyInfo myProperty in myProperties)
			{
				if(myProperty.Name==MainIDname)
					continue;//we skip this.
				if(!rows.ContainsKey(myProperty.Name))
					continue;
				if(myProperty.GetIndexParameters().Length==0 && myProperty.PropertyType.Name.IndexOf("[]")==-1)
				{
					Object o=this.Owner;
				
					if(myProperty.PropertyType.FullName!="System.String")
					{
						Type t= myProperty.PropertyType;
						try
						{
							myProperty.SetValue(o, System.Convert.ChangeType(rows[myProperty.Name], t, System.Globalization.CultureInfo.InvariantCulture), null);
						}
						catch
						{}
					}
					else
						myProperty.SetValue(o, Convert.IsDBNull(rows[myProperty.Name]) ? null : rows[myProperty.Name], null);
				}
			}
			PropertyChanged.Clear();
		}

		/// <summary>
		/// You save the properties.
		/// </summary>
		public void	SaveProperties()
		{
			bool	isnew=false;
			//Define the kind of insert
			SQLinsert ins = new SQLinsert(con, table);
			if(ID!="") ins = new SQLupdate(con, table, ID);
			else isnew=true;//we need to know the new ID

			//Hash for applying later
			Hashtable RecordsToApply = new Hashtable();

			//Fields, we save the fields first.
			System.Reflection.FieldInfo[] myFields = GetFields();
			foreach(System.Reflection.FieldInfo myField in myFields)
			{
				//body for inherited objects.
				Type myType=Owner.GetType();
				if(!myField.DeclaringType.Equals(myType))
					continue;
				//not saved shit
				if(GetLengthOfString(myField.Name)==null)
					continue;
				
				if(Tables.isDataSaver(myField.FieldType))
				{	
					RecordsToApply.Add(myField.Name,myField.GetValue(this.Owner));
					ins.AddMember(myField.Name, (DataSaver)(myField.GetValue(this.Owner)));
				}
				else
				{
					//test  if is primitive or string or .... 
					if(!myField.FieldType.IsPrimitive && !SaveableType( myField.FieldType ))
						continue;
					Object o=myField.GetValue(this.Owner);
					if(o!=null)
					{
						if(myField.Name==MainIDname)
							continue;//we skip this.
						if(o is Boolean) 
							if( GetLengthOfString( myField.Name) == Dialect.BOOL )
								ins.AddMember(myField.Name, (bool) o);
							else
								ins.AddMember(myField.Name, o.ToString());
						else if (o is System.Decimal)
							ins.AddMember(myField.Name, (System.Decimal) o);
						else if(o is double)
							ins.AddMember(myField.Name, (double) o);
						else if(o is System.DateTime)
							ins.AddMember(myField.Name,(System.DateTime) o);
						else if(o is int || o is Int32 || o is Int16 || o is Int64)
							ins.AddMember(myField.Name, Convert.ToInt32( o ));
						else if(myField.FieldType.Equals(typeof(System.Type)))
						{
							ins.AddMember(myField.Name, (System.Type) o);
						}
						else
							ins.AddMember(myField.Name, o.ToString());
					}
				}
			}
			PropertyInfo[] myProperties = GetProperties();
			foreach(PropertyInfo myProperty in myProperties)
			{
				if(!PropertyChanged.ContainsKey(myProperty.Name))
					continue;//not changed, no save.

				//not saved shit
				if(GetLengthOfString(myProperty.Name)==null)
					continue;
				//body for inherited objects.
				Type myType=Owner.GetType();
			
				if( !this.DefineInDatabaseFromParent( myProperty.Name ) )
					if( !myProperty.DeclaringType.Equals( myType ) )
					continue;

				if(	myProperty.GetIndexParameters().Length==0 && !myProperty.PropertyType.IsArray)
				{
					Type t= myProperty.PropertyType;
					if( myProperty.GetValue(Owner, null ) != null )
						t = myProperty.GetValue(Owner, null ).GetType();

					bool isDataSaverSubClass = false;
					if(Tables.isDataSaver(myProperty.PropertyType))
						isDataSaverSubClass = true;
					if(isDataSaverSubClass || myProperty.PropertyType.Equals(typeof(DataSaver)))
					{	
						ins.AddMember(myProperty.Name, (DataSaver)(myProperty.GetValue(Owner, null)));
						RecordsToApply.Add(myProperty.Name,myProperty.GetValue(Owner, null));
					}
					else
					{
						//test  if is primitive or string or .... 
						if(!t.IsPrimitive && !SaveableType( t ))
							continue;
						if(myProperty.Name==MainIDname)
							continue;//we skip this.

						object o=myProperty.GetValue(Owner, null);
						// A property set to null clears its column.
						if(o == null)
							ins.AddMember(myProperty.Name, (DataSaver) null);
						else if(o is Boolean)
							ins.AddMember(myProperty.Name, (bool) o);
						else if (o is System.Decimal)
							ins.AddMember(myProperty.Name, (System.Decimal) o);
						else if(o is double)
							ins.AddMember(myProperty.Name, (double) o);
						else if(o is System.DateTime)
							ins.AddMember(myProperty.Name,(System.DateTime) o);
						else if(o is int || o is Int32 || o is Int16 || o is Int64)
							ins.AddMember(myProperty.Name, Convert.ToInt32(o));
						else if(myProperty.PropertyType.Equals(typeof(System.Type)))
						{
							ins.AddMember(myProperty.Name, (System.Type) o);
						}
						else 
							if( isEncrypt( myProperty.Name ) )
								ins.AddMember(myProperty.Name, secure.Encrypt( o.ToString() ) );
							else
								ins.AddMember(myProperty.Name, o.ToString());
					}
				}
			}
			//execute update or insert.
			int id=ins.Execute();

			if(isnew && id==0)
				throw new Exception("Wrong update :" + ins.GetSQL()) ;
			if(isnew)
				ID=id.ToString();
			
			foreach(string s in RecordsToApply.Keys)
				SetSingleReference((DataSaver)RecordsToApply[s],s);
			
			PropertyChanged.Clear();

			if( isnew && saveNewHandler != null)
			{
				DataSaverEventArgs ev = new DataSaverEventArgs( this );
				saveNewHandler( this, ev );
			}

			LoadRecord(con, m_type, ID);

		}

		/// <summary>
		/// Returns the columns names and the types in a hashtable
		/// </summary>
		public static Hashtable	ListColumns(Connection con, String tableName)
		{
			String	sql				= "SELECT * FROM " + tableName;
			DataAdapter
					mySchemaAdapter	= new DataAdapter(sql, con);
			DataSet	dataSet			= new DataSet();
			mySchemaAdapter.Fill(dataSet, 0, 1, tableName);
			DataTable datatable		= dataSet.Tables[0];
			Hashtable columns		= new Hashtable();
			foreach( DataColumn dc in datatable.Columns )
				columns.Add( dc.ColumnName, dc.DataType );
			dataSet.Dispose();
			mySchemaAdapter.Dispose();
			return columns;
		}

		/// <summary>
		/// Return the class name of a type: Has you had a type named MyCompany.MyDataSaver, it will return the string MyDataSaver
		/// </summary>
		public static string	GetTableName(System.Type t)
		{
			string[] q = t.FullName.Split(".".ToCharArray());
			return q[ q.Length - 1 ];
		}

		/// <summary>
		/// Return the ID of the object
		/// </summary>
		public string GetID()
		{
			return this.ID;
		}

		public static bool	operator== (DataSaver operand1, DataSaver operand2)
		{
			Object c=operand1;
			Object d=operand2;
			if(c==null && d==null) return true;
			else if (c==null || d==null) return false;
			else return (operand1.GetID()==operand2.GetID());
		}

		public static bool operator!= (DataSaver operand1, DataSaver operand2)
		{
			return !(operand1==operand2);
		}
		
		/// <summary>
		/// Returns the lenght of type of a member. If the length has to be long text the return values are:<br>
		/// * BLOB for Access<br>
		/// * LONGTEXT for MySql<br>
		/// If the length specifies a text the length is specified as : SoapDataSaver.FIXEDTEXT. For other lengths, you can return the lenght required.<br>
		/// If the length is not necessary or known return the value null.
		/// </summary>
		/// <param name="memberName">Name of the member</param>
		public virtual string GetLengthOfString(string memberName)
		{
			if( memberName == "__extended" )
				return m_dialect.LongText;
			else
				return m_dialect.FixedText;
		}

		private dialect m_dialect;

		public static DataSaver GetClass( Connection con, Type myType )
		{
			try
			{
				return (DataSaver) myType.GetConstructor( 
					BindingFlags.Instance | BindingFlags.Public,
					null, 
					CallingConventions.HasThis, 
					new Type[] { typeof( Connection) }, 
					null ).Invoke( new object[] { con } );
			}
			catch(Exception ex)
			{
				throw new Exception( ex.Message );
			}
		}

		public override string ToString()
		{
			return base.ToString() + ":" + ID;
		}

		public static DataSaver GetClass(OleDbConnection con, Type myType, string ID)
		{
			return GetClass( new Connection( con ), myType, ID );
		}
		/// <summary>
		/// Creates the object of the given type with the given ID on the connection.
		/// Returns null if the object can't be created.
		/// </summary>
		public static DataSaver GetClass(Connection con, Type myType, string ID)
		{
			try
			{
				Type[] theTypes={typeof(Connection), typeof(string)};
				ConstructorInfo constructor = myType.GetConstructor(BindingFlags.Instance | BindingFlags.Public,
					null, CallingConventions.HasThis, theTypes, null);
				object[] args=new object[2];
				args[0]=con;
				args[1]=ID;
				return (DataSaver) constructor.Invoke(args);
			}
			catch(Exception)
			{
			}
			return null;
		}

		public Table ReferencesToMe()
		{
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			t.SQL += "where ToID =" + ID.ToString() + " and ToTable='" + Dialect.WrapName( this.table ) + "'";
			t.useObjectFrom = true;
			return t;
		}

		public Table ReferencesToMe(IType fromType)
		{
			string fromTable = Dialect.WrapName( fromType.GetTableName() );
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			t.SQL += "where ToID =" + ID + " AND FromTable='" 
				+ fromTable + "' and ToTable='" + Dialect.WrapName( this.table ) + "'";
			t.useObjectFrom = true;
			return t;
		}

		public Table ReferencesToMe(Type fromType)
		{
			return ReferencesToMe( new DType(fromType) );
		}

		public Table ReferencesToMe(Type fromType, string attribute)
		{
			return ReferencesToMe( new DType(fromType), attribute);
		}

		public Table ReferencesToMe(IType fromType, string attribute)
		{
			string fromTable = Dialect.WrapName( fromType.GetTableName() );
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			t.SQL += "where ToID =" + ID + " AND attribute='" + attribute
				+ "' AND ToTable='" + Dialect.WrapName( this.table ) + "' AND fromTable='" + fromTable + "'";
			t.useObjectFrom = true;
			return t;
		}

		public Table ReferencesFromMe(Type toType, string attribute)
		{
			return ReferencesFromMe( new DType(toType),  attribute);
		}

		public Table ReferencesFromMe(IType toType, string attribute)
		{
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			string toTable = Dialect.WrapName( toType.GetTableName());
			t.SQL += "where fromID =" + ID + " AND attribute='" + attribute
				+ "' AND fromTable='" + Dialect.WrapName( this.table ) + "' AND ToTable='" + toTable + "'";
			return t;
		}

		public bool ReferenceFromMeExists(DataSaver dd, string attribute)
		{
			Table t = ReferencesFromMe(dd.GetType(), attribute);
			t.SQL +=" and ToID="+dd.ID;
			return t.Count>0;
		}

		public Table ReferencesFromMe(Type toType)
		{
			return ReferencesFromMe( new DType(toType) );
		}

		public Table ReferencesFromMe(IType toType)
		{
			string toTable = Dialect.WrapName( toType.GetTableName());
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			t.SQL += "where fromID =" + ID + " AND fromTable='" 
				+ Dialect.WrapName( this.table ) + "' AND ToTable='" + toTable + "'";
			return t;
		}

		public Table ReferencesFromMe()
		{
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			t.SQL += "where fromID =" + ID + " AND fromTable='" + Dialect.WrapName( this.table ) + "'";
			return t;
		}

		public DataSaver	GetSingleReference(string attribute)
		{
			Table t		= new Table( con, typeof( SystemReferenceTable ) );
			int	refID	= t.GetID("where fromID =" + ID.ToString() + " and fromTable='" + Dialect.WrapName(table)
							+ "' AND attribute='" + attribute + "'" );
			if( refID > -1 )
			{
				SystemReferenceTable reference = new SystemReferenceTable( con, typeof( SystemReferenceTable ), refID.ToString( ) );
				return reference.GetObjectTo();
			}
			else
				return null;
		}

		public bool ExistsReference(DataSaver toObject, string attribute )
		{
			DType td = new DType( toObject.GetType() );
			Table t = new Table( con, typeof( SystemReferenceTable ) );
			t.SQL += "where fromID =" + ID + " AND attribute='" + attribute
				+ "' AND fromTable='" + Dialect.WrapName( this.table ) + "' AND ToTable='" + Dialect.WrapName( td.GetTableName() )
				+ "' and ToID=" + toObject.ID;
			return t.GetFirst()!=null;
		}

		public void		DeleteReference(DataSaver obj,string attribute)
		{
			Command cmd =(Command) con.CreateCommand();
			cmd.CommandText ="delete from SystemReferenceTable where fromTable='" 
				+ Dialect.WrapName( table ) 
				+ "' AND ToTable='" + obj.table + "'AND ToID=" + obj.ID + " AND fromID=" + ID.ToString()
				+ " AND attribute='" + attribute + "'";
			dialect.ExecuteNonQuery( cmd );
		}

		public SystemReferenceTable SetReference( DataSaver obj, string attribute)
		{
			if( obj.ID == "" || ID == "")
				throw new Exception("ID = null. The reference can't be set.");
			Table t		= new Table( con, typeof( SystemReferenceTable ) );
			int	refID	= 0;

			if( obj != null )
				refID	= t.GetID("where fromID =" + ID.ToString() + " and fromTable='" + Dialect.WrapName(table)
							+ "' AND ToID=" + obj.ID.ToString() + " AND ToTable='" + Dialect.WrapName( obj.table)+ "'" + " AND attribute='" + attribute + "'" );
			else
				throw new Exception("Null reference!");

			SystemReferenceTable reference = null;

			if( refID > -1 )
				reference = new SystemReferenceTable( con, typeof( SystemReferenceTable ), refID.ToString( ) );
			else
				reference = new SystemReferenceTable( con, typeof( SystemReferenceTable) );
			reference.fromID	= Convert.ToInt32(ID,10);
			reference.fromTable	= Dialect.WrapName( table );
			reference.typeFrom	= this.GetType();
			reference.typeTo	= obj.GetType();
			reference.ToID		= Convert.ToInt32(obj.ID,10);
			reference.ToTable	= Dialect.WrapName( obj.table );
			reference.attribute	= attribute;
			reference.SaveProperties();
			
			return reference;
		}

		public new Type GetType()
		{
			return base.GetType();
		}
		
		public SystemReferenceTable SetSingleReference( DataSaver obj, string attribute)
		{
			if( obj != null && obj.ID == "")
				throw new Exception("ID = null. The reference can't be set.");
			Table t		= new Table( con, typeof( SystemReferenceTable ) );
			int	refID	= 0;

			if( obj != null )
				refID	= t.GetID("where fromID =" + ID.ToString() + " and fromTable='" + Dialect.WrapName(table)
							+ "' AND ToTable='" + Dialect.WrapName( obj.table)+ "'" + " AND attribute='" + attribute + "'" );
			else
			{
				Command cmd =(Command) con.CreateCommand();
				cmd.CommandText ="delete from SystemReferenceTable where fromTable='" 
					+ table 
					+ "' AND fromID=" + ID.ToString()
					+ " AND attribute='" + attribute + "'";
				dialect.ExecuteNonQuery( cmd );
				return null;				
			}

			if( refID > -1 )
			{
				Command cmd =(Command) con.CreateCommand();
				cmd.CommandText ="delete from SystemReferenceTable where fromTable='" 
						+ table + "' AND ToTable='" + obj.table + "' AND fromID=" + ID.ToString()
					+ " AND attribute='" + attribute + "'";
				dialect.ExecuteNonQuery( cmd );
			}
			SystemReferenceTable reference = new SystemReferenceTable( con, typeof( SystemReferenceTable) );
			reference.fromID	= Convert.ToInt32(ID,10);
			reference.fromTable	= Dialect.WrapName( table );
			reference.typeFrom	= this.GetType();
			reference.typeTo	= obj.GetType();
			reference.ToID		= Convert.ToInt32(obj.ID,10);
			reference.ToTable	= Dialect.WrapName( obj.table );
			reference.attribute	= attribute;
			reference.SaveProperties();
			
			return reference;
		}

		public Connection	Connection()
		{
			return con;
		}

		public dialect	Dialect
		{
			get
			{
				return m_dialect;
			}
		}

		public string	SavePropertiesToString(string sep, string val, bool names )
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();

			//Fields, we save the fields first.
			System.Reflection.FieldInfo[] myFields = GetFields();
			foreach(System.Reflection.FieldInfo myField in myFields)
			{
				//body for inherited objects.
				Type myType=Owner.GetType();
				if(!myField.DeclaringType.Equals(myType))
					continue;
				//not saved shit
				if(GetLengthOfString(myField.Name)==null)
					continue;
				
				if(Tables.isDataSaver(myField.FieldType))
				{	
					continue;
				}
				else
				{
					//test  if is primitive or string or .... 
					if(!myField.FieldType.IsPrimitive && !SaveableType( myField.FieldType ))
						continue;
					Object o=myField.GetValue(this.Owner);
					if(o!=null)
					{
						if(myField.Name==MainIDname)
							continue;//we skip this.
						if( names )
							o = myField.Name;
						s.Append( val );
						s.Append( o.ToString().Replace( val, val + val ) );
						s.Append( val );
						s.Append( sep );
					}
				}
			}
			PropertyInfo[] myProperties = GetProperties();
			foreach(PropertyInfo myProperty in myProperties)
			{
				//not saved shit
				if(GetLengthOfString(myProperty.Name)==null)
					continue;
				//body for inherited objects.
				Type myType=Owner.GetType();
			
				if( !myProperty.DeclaringType.Equals( myType ) )
					continue;

				if(	myProperty.GetIndexParameters().Length==0 && !myProperty.PropertyType.IsArray)
				{
					Type t= myProperty.PropertyType;
					if( myProperty.GetValue(Owner, null ) != null )
						t = myProperty.GetValue(Owner, null ).GetType();

					bool isDataSaverSubClass = false;
					if(Tables.isDataSaver(myProperty.PropertyType))
						isDataSaverSubClass = true;
					if(isDataSaverSubClass || myProperty.PropertyType.Equals(typeof(DataSaver)))
					{	
						continue;
					}
					else
					{
						//test  if is primitive or string or .... 
						if(!t.IsPrimitive && !SaveableType( t ))
							continue;
						if(myProperty.Name==MainIDname)
							continue;//we skip this.

						object o=myProperty.GetValue(Owner, null);
						if( names )
							o = myProperty.Name;
						if( o == null )
							o = "";

						s.Append( val );
						s.Append( o.ToString().Replace( val, val + val) );
						s.Append( val );
						s.Append( sep );
					}
				}
			}
			string ss = s.ToString();

			if( ss.Length > 0 && ss.Substring( ss.Length - 1 ) == sep )
				ss = ss.Substring(0,ss.Length - 1 );
			return ss;
		}
	}
}
