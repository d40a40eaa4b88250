namespace ODBCSaver
{
    using System;

    /// <summary>
    /// This class defines a security group. The relationship between
    /// group and users are created through the owner/ownee relationship provided by the 
    /// system table SystemReferenceTable. The group name is indexed so it is easy to create ad-hoc
    /// groups.
    /// </summary>
    public class SecurityGroup : DataSaver
    {
        public SecurityGroup(Connection conn, Type myType)
            : base(conn, myType)
        {
        }
        public SecurityGroup(Connection conn, Type myType, string id)
            : base(conn, myType, id)
        {
        }
        public SecurityGroup(Connection conn)
            : base(conn, typeof(SecurityGroup))
        {
        }
        public SecurityGroup(Connection conn, string id)
            : base(conn, typeof(SecurityGroup), id)
        {
        }
        public static SecurityGroup GetByName(Connection conn, string name)
        {
            Table tb = new Table(conn, typeof(SecurityGroup));
            // Single quotes are doubled so a name such as O'Neil stays inside the string literal.
            tb.SQL += " where _Name='" + name.Replace("'", "''") + "'";
            return (SecurityGroup)tb.GetFirst();
        }
        /// <summary>
        /// This is the name of the group
        /// </summary>
        public string _Name
        {
            get
            {
                return (string)GetProperty("_Name");
            }
            set
            {
                SetProperty("_Name", value);
            }
        }
        public override bool DefineInDatabaseFromParent(string PropertyName)
        {
            if (PropertyName == "_Name")
                return true;
            else
                return false;
        }
        /// <summary>
        /// Membership is stored as a "users" reference from the group to the user in
        /// SystemReferenceTable.
        /// </summary>
        public void AddUser(SecurityUser user)
        {
            this.SetReference(user, "users");
        }
        public void RemoveUser(SecurityUser user)
        {
            this.DeleteReference(user, "users");
        }
        /// <summary>
        /// Retrives all the users in the group
        /// </summary>
        public Table users
        {
            get
            {
                return ReferencesFromMe(typeof(SecurityUser), "users");
            }
        }
        /// <summary>
        /// Returns true if the user is member of the group. false otherwise.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool IsUserIn(SecurityUser user)
        {
            return ExistsReference(user, "users");
        }
    }
}
