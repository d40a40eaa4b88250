namespace ODBCSaver
{
    using System.Collections;
    using System.Data;

    /// <summary>
    /// This class implements the enumerator needed for the DB table cursor object.
    /// </summary>
    public class DBEnumerator: IEnumerator
    {
        /// <summary>
        /// Rows are kept so Reset can start a fresh enumerator over the same collection.
        /// </summary>
        private DataRowCollection rows;
        private System.Collections.IEnumerator rowEnumerator;
        private Table tbl;
        private string idname;
        /// <summary>
        /// Only matters when the looked-up object is a SystemReferenceTable and
        /// tbl.DontConvertReference is false; true returns the from side, false the to side.
        /// </summary>
        public bool useObjectFrom = false;
        /// <summary>
        /// Create a new DBEnumerator object. NameofID is the name of the id database field.
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="td"></param>
        /// <param name="NameofID"></param>
        public DBEnumerator(DataRowCollection dc, Table td, string NameofID)
        {
            this.rows = dc;
            this.rowEnumerator = dc.GetEnumerator();
            this.tbl = td;
            this.idname = NameofID;
        }
        public bool MoveNext()
        {
            return rowEnumerator.MoveNext();
        }
        public void Reset()
        {
            this.rowEnumerator = rows.GetEnumerator();
        }
        /// <summary>
        /// Return the object of the relation.
        /// If this table is not a reference table then it will return the object defined by the tbl
        /// object or it will find the database id field value in the databaserow that is represented by the "Current"
        /// property.
        /// If this table is a reference table then use the useObjectFrom property to define if you want to retrive the object referenced from
        /// or to the object. if set to true it will return object from otherwise object to.
        /// </summary>
        public object Current
        {
            get
            {
                // Throws if called before MoveNext or after it returned false, as the
                // DataRowCollection enumerator does.
                DataRow dr = (DataRow)rowEnumerator.Current;
                object id = dr[idname];
                // The id value is passed as a string, so a DBNull id column becomes an empty
                // string here.
                object item = tbl.GetObj(id.ToString());
                if((tbl.DontConvertReference == false) && (item is ODBCSaver.SystemReferenceTable))
                {
                    SystemReferenceTable reftab = (SystemReferenceTable)item;
                    if(useObjectFrom == false)
                        item = reftab.GetObjectTo();
                    else
                        item = reftab.GetObjectFrom();
                }
                return item;
            }
        }
    }
}
