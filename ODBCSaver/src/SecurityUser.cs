/*
 * Persisted user account with a name, password and superuser flag, plus queries for the groups and
 * security entries that refer back to it.
 */
using System;
using System.Reflection;
namespace ODBCSaver
{
	/// <summary>
	/// Sumary for User.
	/// </summary>
	public class SecurityUser:DataSaver
    {
        public SecurityUser(Connection conn, Type myType)
            : base(conn, myType)
        {
        }
        public SecurityUser(Connection conn,Type myType,string id)
            : base(conn, myType,id)
        {
        }
        public SecurityUser(Connection conn)
            : base(conn, typeof(SecurityUser))
        {
        }
        public SecurityUser(Connection conn, string id)
            : base(conn, typeof(SecurityUser),id)
        {
        }

		public string _Name
		{
			get{return (string)GetProperty("_Name");}
            set{ SetProperty("_Name",value);}
		}

        /// <summary>
        /// For "_Name" an index over the _Name and _password columns is declared, named from the
        /// table and property, e.g. table T gives "T__Name"; with returnNameIndexOnly set, only
        /// that name is returned. Other properties fall back to the base rule.
        /// </summary>
        public override string isIndex(string name, bool returnNameIndexOnly)
        {
            if (name == "_Name")
            {
                string table = GetTableName(GetType());
                if (returnNameIndexOnly)
                    return table + "_" + name;
                else
                    return Dialect.GetIndexSyntax(table + "_" + name, table, "_Name,_password", false);
            }
            return base.isIndex(name, returnNameIndexOnly);
        }
        /// <summary>
        /// Returns true only for _Name, _superuser and _password.
        /// </summary>
        public override bool DefineInDatabaseFromParent(string PropertyName)
        {
            if (PropertyName == "_Name") return true;
            if (PropertyName == "_superuser") return true;
            if (PropertyName == "_password") return true;
            return false;
        }
        public string _password
		{
			get{return (string)GetProperty("_password");}
            set{ SetProperty("_password",value);}
		}

        public bool _superuser
		{
            get { return (bool)GetProperty("_superuser"); }
            set{ SetProperty("_superuser",value);}
		}

		public override PropertyInfo[] GetProperties()
		{
			return GetType().GetProperties();
		}

        /// <summary>
        /// Groups that reference this user through their "users" attribute.
        /// </summary>
        public Table groups
        {
            get
            {
                return ReferencesToMe(typeof(SecurityGroup),"users");
            }
        }

        /// <summary>
        /// Security entries, through any attribute, that reference this user.
        /// </summary>
        public Table SpecialSecurityRecords
        {
            get
            {
                return ReferencesToMe(typeof(SecurityRecord));
            }
        }

    }//User class
}//namespace
