namespace ODBCSaver
{
    using System;
    using System.Collections;

    /// <summary>
    /// A security domain is a collection of security records which contains information about user, groups count and admins.
    /// It is used to secure the systems datatables
    /// </summary>
    /// 
    public class SecurityDomain : DataSaver
    {
        public SecurityDomain(Connection conn, Type myType)
            : base(conn, myType)
        {
        }
        public SecurityDomain(Connection conn, Type myType, string id)
            : base(conn, myType, id)
        {
        }
        public SecurityDomain(Connection conn)
            : base(conn, typeof(SecurityDomain))
        {
        }
        public SecurityDomain(Connection conn, string id)
            : base(conn, typeof(SecurityDomain), id)
        {
        }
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
        public override string isIndex(string name, bool returnNameIndexOnly)
        {
            if (name == "_Name")
            {
                string tableName = GetTableName(GetType());
                if (returnNameIndexOnly)
                    return tableName + "_" + name;
                else
                    return Dialect.GetIndexSyntax(tableName + "_" + name, tableName, name, false);
            }
            else
                return base.isIndex(name, returnNameIndexOnly);

        }

        public override bool DefineInDatabaseFromParent(string PropertyName)
        {
            if (PropertyName == "_Name")
                return true;
            else
                return false;
        }
        /// <summary>
        /// Creates the security record for the user.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="mask"></param>
        /// <param name="ownerMask"></param>
        /// <param name="admin"></param>
        /// <param name="everyone"></param>
        /// <returns></returns>
        public SecurityRecord SetUser(SecurityUser user, int mask, int ownerMask, bool admin, bool everyone)
        {
            // An existing record of the user's own is updated instead of adding a second one; a
            // group's record that GetUserRecord falls back to is left to the group.
            SecurityRecord sr = this.GetUserRecord(user);
            if (sr == null || sr.User != user)
                sr = new SecurityRecord(con);
            sr.Domain = this;
            sr.SuperAdmin = admin;
            sr.everyOne = everyone;
            sr.Mask = mask;
            sr.OwnerMask = ownerMask;
            sr.User = user;
            sr.SaveProperties();
            return sr;
        }
        public void RemoveUser(SecurityUser user)
        {
            SecurityRecord sr = this.GetUserRecord(user);
            if (sr != null && sr.User == user)
            {
                // References are cleared and saved before the delete, so the rows linking the
                // record to domain, group and user are removed first.
                sr.Domain = null;
                sr.Group = null;
                sr.User = null;
                sr.SaveProperties();
                Table.DeleteObject(sr.Connection(), sr);
            }
        }
        public void RemoveGroup(SecurityGroup group)
        {
            SecurityRecord sr = GetGroupRecord(group);
            if (sr != null)
            {
                sr.Domain = null;
                sr.Group = null;
                sr.User = null;
                sr.SaveProperties();
                Table.DeleteObject(sr.Connection(),sr);
            }
        }
        /// <summary>
        /// Holds the reference to the parent Security Domain
        /// </summary>
        public SecurityDomain Parent
        {
            get
            {
                return (SecurityDomain)GetProperty("Parent");
            }
            set
            {
                SetProperty("Parent", value);
            }
        }
        /// <summary>
        /// Defines if the security domain is the root.
        /// </summary>
        public bool root
        {
            get
            {
                return (bool)GetProperty("root");
            }
            set
            {
                SetProperty("root", value);
            }
        }
        /// <summary>
        /// Retrives the root Security Domain of the system.
        /// </summary>
        /// <param name="cnn"></param>
        /// <returns></returns>
        public static SecurityDomain GetRoot(Connection cnn)
        {
            Table tbl = new Table(cnn, typeof(SecurityDomain));
            // Booleans are stored as text, so the root is found by comparing with the string
            // 'True'; if none exists GetFirst's result is returned unchecked.
            tbl.SQL += " where root='True'";
            return (SecurityDomain)tbl.GetFirst();
        }
        /// <summary>
        /// Creates a child domain from the specified domain. and retrives the security record from it.
        /// </summary>
        /// <param name="DomainNewName"></param>
        /// <returns></returns>
        public SecurityDomain CreateChildDomain(string DomainNewName)
        {
            SecurityDomain sd = new SecurityDomain(con);
            sd._Name = DomainNewName;
            sd.Parent = this;
            sd.SaveProperties();
            // The child copies the parent's group and user records, passing SuperAdmin in the
            // admin slot.
            foreach (SecurityRecord sr in this.securityRecordsWithGroups)
            {
                sd.SetGroup(sr.Group, sr.Mask, sr.OwnerMask, sr.SuperAdmin, sr.everyOne);
            }
            foreach (SecurityRecord sr in this.securityRecordsWithUsers)
            {
                sd.SetUser(sr.User, sr.Mask, sr.OwnerMask, sr.SuperAdmin, sr.everyOne);
            }
            return sd;
        }
        /// <summary>
        /// Creates the standard Security Groups, Administrators, Users and Everyone.
        /// </summary>
        public void GenerateStandardGroups()
        {
            SecurityGroup sg = new SecurityGroup(con);
            sg._Name = "Administrators";
            sg.SaveProperties();
            // Administrators, Users and Everyone get masks built from different flag sets; only
            // Everyone is passed everyone=true.
            this.SetGroup(sg, SecurityRecord.GetStandardMask(false, true, false), SecurityRecord.GetStandardMask(true, true, false), true, false);
            sg = new SecurityGroup(con);
            sg._Name = "Users";
            sg.SaveProperties();
            this.SetGroup(sg, SecurityRecord.GetStandardMask(false, false, true), SecurityRecord.GetStandardMask(true, false, true), false, false);
            sg = new SecurityGroup(con);
            sg._Name = "Everyone";
            sg.SaveProperties();
            this.SetGroup(sg, SecurityRecord.GetStandardMask(false, false, false),
                SecurityRecord.GetStandardMask(true, false, false), false, true);
            
        }
        /// <summary>
        /// Retrives the security group named "Everyone". This is used for the
        /// logon process to ensure all users can at least logon.
        /// </summary>
        /// <returns></returns>
        public SecurityRecord GetEveryOneRecord()
        {
            foreach (SecurityRecord sr in SecurityRecords)
                if (sr.everyOne)
                    return sr;
            return null;
        }
        /// <summary>
        /// A static method that retrives the current user records.
        /// </summary>
        /// <param name="Session"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static SecurityRecord GetUserRecord(System.Web.SessionState.HttpSessionState Session, SecurityDomain domain)
        {
            if (Session == null)
                return null;
            // The "account" session entry is preferred over "user".
            SecurityUser account = (SecurityUser)Session["account"];
            if (account == null)
                account = (SecurityUser)Session["user"];
            if (account == null)
                return null;

            if (Session["domains"] == null)
                Session["domains"] = new Hashtable();
            Hashtable cachedRecords = (Hashtable)Session["domains"];
            // Records are cached per session under "userID_domainID", for example "7_3"; a null
            // result is cached too, so later rights changes are not seen in that session.
            string key = account.ID + "_" + domain.ID;
            if (cachedRecords.ContainsKey(key))
                return (SecurityRecord)cachedRecords[key];
            else
            {
                SecurityRecord sr=domain.GetUserRecord(account);
                cachedRecords[key] = sr;
                return sr;
            }
        }
        /// <summary>
        /// Retrives the security record for the specified user.
        /// This method also handles user group inheretence
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public SecurityRecord GetUserRecord(SecurityUser user)
        {
            SecurityRecord record=null;
            if (user == null)
            {
                
                // With no user the domain's Everyone record is used, so anonymous callers still
                // get the logon rights.
                return GetEveryOneRecord();
            }
            Table tb = new Table(con, typeof(SecurityRecord));
            // A direct user record counts only when it has no group, meaning group is null or
            // below 1.
            tb.SQL += " where Domain="+this.ID+" and user="+user.ID+" and (("+ user.Dialect.WrapName("group") + " is null)or (" + user.Dialect.WrapName("group") + "<1))";
            SecurityRecord sr = (SecurityRecord)tb.GetFirst();
            if (sr != null)
                return sr;
            Table gr = user.ReferencesToMe(typeof(SecurityGroup), "users");
            // Access and SQL Server use an IN subquery; MySQL uses a correlated EXISTS on
            // SystemReferenceTable.fromID.
            if (user.Dialect.provider == dialect.sqlProvider.MSACCESS || user.Dialect.provider==dialect.sqlProvider.MSSQL)
                gr.SQL += " and fromID in (select " + user.Dialect.WrapName("Group") + " from SecurityRecord where Domain=" + ID + " and (" + user.Dialect.WrapName("Group") + " is not null) and " + user.Dialect.WrapName("Group") + ">0)";
            else
                gr.SQL += " and EXISTS (select " + user.Dialect.WrapName("Group") + " from SecurityRecord where " + user.Dialect.WrapName("Group") + "=SystemReferenceTable.fromID and Domain=" + ID + " and (" + user.Dialect.WrapName("Group") + " is not null) and " + user.Dialect.WrapName("Group") + ">0)";
            // A group record that is not the Everyone record is preferred over the Everyone
            // record.
            foreach (SecurityGroup sg in gr)
            {
                 record= GetGroupRecord(sg);
                if (!record.everyOne)
                    return record;
            }
            // If every group matched is an Everyone record, the first one is returned.
            foreach (SecurityGroup sg in gr)
                return GetGroupRecord(sg);
            return null;
        }
        /// <summary>
        /// Retrives the security record of the specifed group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public SecurityRecord GetGroupRecord(SecurityGroup group)
        {
            Table tb = new Table(con, typeof(SecurityRecord));
            // A group record must have no user, meaning user is null or below 1, so it stays apart
            // from per-user records.
            tb.SQL += " where Domain="+this.ID+" and "+group.Dialect.WrapName("group")+"="+group.ID+" and ((user is null) or (user<1))";
            return (SecurityRecord)tb.GetFirst();
        }
        /// <summary>
        /// Retrives a cursor to all security records within this domain.
        /// </summary>
        public Table SecurityRecords
        {
            get
            {
                Table tb = new Table(con, typeof(SecurityRecord));
                tb.SQL += " where Domain=" + this.ID;
                return tb;
            }
        }
        /// <summary>
        /// Retrives a cursor of all objects that are covered by this security domain.
        /// </summary>
        public Table ReferedObjects
        {
            get
            {
                Table rto = this.ReferencesToMe();
                // Security records that point at this domain are left out, so only the objects it
                // covers remain.
                rto.SQL += " and (not fromTable='"+this.Dialect.WrapName(DataSaver.GetTableName(typeof(SecurityRecord)))+"')";
                return rto;
            }
        }
        /// <summary>
        /// Retrives the security records of all the groups.
        /// </summary>
        public Table securityRecordsWithGroups
        {
            get
            {
                Table tb = new Table(con, typeof(SecurityRecord));
                tb.SQL += " where domain="+this.ID+" and " + this.Dialect.WrapName("Group") + " is not null";
                return tb;
            }
        }
        /// <summary>
        /// Retrives the security records of all the users
        /// </summary>
        public Table securityRecordsWithUsers
        {
            get
            {
                Table tb = new Table(con, typeof(SecurityRecord));
                tb.SQL += " where domain=" + this.ID + " and " + this.Dialect.WrapName("User") + " is not null";
                return tb;
            }
        }
        /// <summary>
        /// Create a security record defining the security level of the group
        /// given the mask, the ownerMask, the admin status (is admin or not) and the everyone (is everyone of not).
        /// </summary>
        /// <param name="group"></param>
        /// <param name="mask"></param>
        /// <param name="ownerMask"></param>
        /// <param name="admin"></param>
        /// <param name="everyone"></param>
        public void SetGroup(SecurityGroup group, int mask, int ownerMask, bool admin, bool everyone)
        {
            // The group's existing record in this domain is reused, so calling this again
            // overwrites mask and flags.
            SecurityRecord sr = GetGroupRecord(group);
            if (sr == null)
                sr = new SecurityRecord(con);
            sr.Domain = this;
            sr.SuperAdmin = admin;
            sr.everyOne = everyone;
            sr.Mask = mask;
            sr.OwnerMask = ownerMask;
            sr.Group = group;
            sr.SaveProperties();
        }
        
    }
}
