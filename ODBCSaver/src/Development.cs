/*
 * Persists development-environment settings as a DataSaver record whose values are read and
 * written by name through GetProperty and SetProperty. Each constructor hands the base class a
 * connection, either an OleDbConnection or a Connection, plus a type and an optional record id;
 * the forms without a type supply typeof(Development). A static helper also extracts the leading
 * dotted segment of a type name.
 */
namespace ODBCSaver
{
    using System;
    using System.Data.OleDb;

    /// <summary>
    /// development table. Holds info about the development enviroment
    /// </summary>
    public class Development : DataSaver
    {
        public Development(OleDbConnection conn, Type myType)
            : base(conn, myType)
        {
        }
        public Development(OleDbConnection conn, Type myType, string id)
            : base(conn, myType, id)
        {
        }
        public Development(OleDbConnection conn)
            : base(conn, typeof(Development))
        {
        }
        public Development(OleDbConnection conn, string id)
            : base(conn, typeof(Development), id)
        {
        }
        
        public Development(Connection conn, Type myType)
            : base(conn, myType)
        {
        }
        public Development(Connection conn, Type myType, string id)
            : base(conn, myType, id)
        {
        }
        public Development(Connection conn)
            : base(conn, typeof(Development))
        {
        }
        public Development(Connection conn, string id)
            : base(conn, typeof(Development), id)
        {
        }

        public bool debugEnviroment
        {
            get
            {
                // An unset value comes back as null, and unboxing null to bool would throw, so a
                // missing setting reads as false.
                if (GetProperty("debugEnviroment")==null)
                    return false;
                else
                    return (bool)GetProperty("debugEnviroment");
            }
            set
            {
                SetProperty("debugEnviroment", value);
            }
        }
        /// <summary>
        /// This property gets and sets the root directory of the webbapplication.
        /// This should be relative to the webserver you are running.
        /// NOTE: This property must end with "/" !
        /// </summary>
        public string filepath
        {
            get
            {
                return (string)GetProperty("filepath");
            }
            set
            {
                SetProperty("filepath", value);
            }
        }

        public static string AssemblyName(string typeName)
        {
            // For example, "ODBCSaver.Development" splits into two parts and yields "ODBCSaver"; a
            // name without a dot comes back whole.
            string[] parts = typeName.Split(".".ToCharArray());
            return parts[0];
        }
    }
}
