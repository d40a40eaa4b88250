namespace ODBCSaver
{
    using System;
    using System.Reflection;

    public class DType : IType
    {
        private System.Type tt;
        public DType(Type t)
        {
            tt = t;
        }
        public System.Reflection.MethodInfo[] GetMethods()
        {
            return tt.GetMethods();
        }
        public System.Reflection.PropertyInfo[] GetProperties()
        {
            return tt.GetProperties();
        }
        public System.Reflection.FieldInfo[] GetFields()
        {
            return tt.GetFields();
        }
        public string GetTableName()
        {
            return DataSaver.GetTableName(tt);
        }
        /// <summary>
        /// Each call hands the wrapped type to DataSaver, so this class only fixes the type and
        /// adds no state of its own.
        /// </summary>
        public DataSaver GetClass(Connection con)
        {
            return DataSaver.GetClass(con, tt);
        }
        public DataSaver GetClass(Connection con, string ID)
        {
            return DataSaver.GetClass(con, tt, ID);
        }
    }
}
