namespace ODBCSaver
{
    using System;
    using System.Data.OleDb;

    /// <summary>
    /// This class defines the SystemReference datatable that defines the relations between other DataSaver objects.
    /// </summary>
    public class SystemReferenceTable : DataSaver
    {
        public SystemReferenceTable(Connection conn, Type myType)
            : base(conn, myType)
        {
        }
        public SystemReferenceTable(Connection conn, Type myType, string id)
            : base(conn, myType, id)
        {
        }
        public SystemReferenceTable(Connection conn)
            : base(conn, typeof(SystemReferenceTable))
        {
        }
        public SystemReferenceTable(Connection conn, string id)
            : base(conn, typeof(SystemReferenceTable), id)
        {
        }
        public SystemReferenceTable(OleDbConnection conn, Type myType)
            : base(conn, myType)
        {
        }
        public SystemReferenceTable(OleDbConnection conn, Type myType, string id)
            : base(conn, myType, id)
        {
        }
        public SystemReferenceTable(OleDbConnection conn)
            : base(conn, typeof(SystemReferenceTable))
        {
        }
        public SystemReferenceTable(OleDbConnection conn, string id)
            : base(conn, typeof(SystemReferenceTable), id)
        {
        }
        /// <summary>
        /// The fromID and ToID indexes lead with the column they are named after and add the other
        /// key columns, so lookups from either end of a relation are covered.
        /// </summary>
        public override string isIndex(string name, bool returnNameIndexOnly)
        {
            string fromIDColumns = this.Dialect.WrapName("fromID") + "," + this.Dialect.WrapName("attribute") + "," + this.Dialect.WrapName("fromTable") + "," + this.Dialect.WrapName("ToID") + "," + this.Dialect.WrapName("ToTable") + "";
            // ToID is left out of the attribute index; the fromID and ToID indexes include it.
            string attributeColumns = this.Dialect.WrapName("fromID") + "," + this.Dialect.WrapName("attribute") + "," + this.Dialect.WrapName("fromTable") + "," + this.Dialect.WrapName("ToTable");
            string toIDColumns = this.Dialect.WrapName("ToID") + "," + this.Dialect.WrapName("attribute") + "," + this.Dialect.WrapName("fromTable") + "," + this.Dialect.WrapName("ToTable");
            if (name == "fromID")
                if (returnNameIndexOnly)
                    return "SystemReferenceTable_fromID";
                else
                    return Dialect.GetIndexSyntax("SystemReferenceTable_fromID", "SystemReferenceTable", fromIDColumns, false);
            else
                if (name == "ToID")
                    if (returnNameIndexOnly)
                        return "SystemReferenceTable_ToID";
                    else
                        return Dialect.GetIndexSyntax("SystemReferenceTable_ToID", "SystemReferenceTable", toIDColumns, false);
                else
                    if (name == "attribute")
                        if (returnNameIndexOnly)
                            return "SystemReferenceTable_attribute";
                        else
                            return Dialect.GetIndexSyntax("SystemReferenceTable_attribute", "SystemReferenceTable", attributeColumns, false);
                    else
                        return base.isIndex(name, returnNameIndexOnly);

        }

        public int fromID
        {
            get
            {
                return (int)GetProperty("fromID");
            }
            set
            {
                SetProperty("fromID", value);
            }
        }

        /// <summary>
        /// Columns named here get fixed SQL types; every other member falls back to the base
        /// mapping.
        /// </summary>
        public override string GetLengthOfString(string memberName)
        {
            if (memberName == "fromID")
                return "int";
            else
                if (memberName == "ToID")
                    return "int";
                else
                    if (memberName == "attribute")
                        return "VARCHAR(45)";
                    else
                        if (memberName == "fromTable")
                            return "VARCHAR(45)";
                        else
                            if (memberName == "ToTable")
                                return "VARCHAR(45)";
                            else
                                if (memberName == "typeFrom")
                                    return "VARCHAR(45)";
                                else
                                    if (memberName == "typeTo")
                                        return "VARCHAR(45)";
                                    else
                                        return base.GetLengthOfString(memberName);
        }
        /// <summary>
        /// This is what you want to figure out about the relation, the name of the relation.
        /// </summary>
        public string attribute
        {
            get
            {
                return (string)GetProperty("attribute");
            }
            set
            {
                SetProperty("attribute", value);
            }
        }
        /// <summary>
        /// This is the name of the table that the object is from
        /// </summary>
        public string fromTable
        {
            get
            {
                return (string)GetProperty("fromTable");
            }
            set
            {
                SetProperty("fromTable", value);
            }
        }
        /// <summary>
        /// Retrives the database object represented by the relation.
        /// </summary>
        /// <returns></returns>
        public DataSaver GetObjectTo()
        {
            // A stored class that also implements IType is made on the connection and asked to
            // build the object itself.
            if( typeTo.GetInterface("IType", true) != null)
            {
                IType factory = (IType)DataSaver.GetClass(this.con, typeTo);
                // The id is passed as text, so ToID 42 is looked up as "42".
                return factory.GetClass(this.con, this.ToID.ToString());
            }
            else
                return DataSaver.GetClass(con, typeTo, this.ToID.ToString());
        }
        public DataSaver GetObjectFrom()
        {
            if (typeFrom.GetInterface("IType", true) != null)
            {
                IType factory = (IType)DataSaver.GetClass(this.con, typeFrom);
                return factory.GetClass(this.con, this.fromID.ToString());
            }
            else
                return DataSaver.GetClass(con, typeFrom, this.fromID.ToString());
        }
        /// <summary>
        /// The type of the object that is in the from position of the relation
        /// </summary>
        public Type typeFrom
        {
            get
            {
                return (Type)GetProperty("typeFrom");
            }
            set
            {
                SetProperty("typeFrom", value);
            }
        }
        /// <summary>
        /// The type of the object that is in the to position of the relation
        /// </summary>
        public Type typeTo
        {
            get
            {
                return (Type)GetProperty("typeTo");
            }
            set
            {
                SetProperty("typeTo", value);
            }
        }
        /// <summary>
        /// Any type whose name contains "Type" counts as saveable, which covers the typeFrom and
        /// typeTo members.
        /// </summary>
        public override bool SaveableType(Type mn)
        {
            if (mn.Name.IndexOf("Type") > -1)// NOTE: Does not work with table references that go toType or FromType
                return true;
            else
                return base.SaveableType(mn);
        }
        /// <summary>
        /// The id in the ToTable
        /// </summary>
        public int ToID
        {
            get
            {
                return (int)GetProperty("ToID");
            }
            set
            {
                SetProperty("ToID", value);
            }
        }
        /// <summary>
        /// the name of the table of the object that is in the to position of the relation.
        /// </summary>
        public string ToTable
        {
            get
            {
                return (string)GetProperty("ToTable");
            }
            set
            {
                SetProperty("ToTable", value);
            }
        }
    }
}
