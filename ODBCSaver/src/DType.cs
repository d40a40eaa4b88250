/*
 * Wraps a System.Type behind the IType interface. The reflection queries go straight to the stored
 * type, while the table name lookup and object creation hand that same type to DataSaver's static
 * GetTableName and GetClass helpers.
 */
namespace ODBCSaver
{
    using System;
    using System.Reflection;

    public class DType : IType
    {
        private System.Type type;
        public DType(Type t)
        {
            type = t;
        }
        public System.Reflection.MethodInfo[] GetMethods()
        {
            return type.GetMethods();
        }
        public System.Reflection.PropertyInfo[] GetProperties()
        {
            return type.GetProperties();
        }
        public System.Reflection.FieldInfo[] GetFields()
        {
            return type.GetFields();
        }
        public string GetTableName()
        {
            return DataSaver.GetTableName(type);
        }
        public DataSaver GetClass(Connection con)
        {
            return DataSaver.GetClass(con, type);
        }
        public DataSaver GetClass(Connection con, string ID)
        {
            return DataSaver.GetClass(con, type, ID);
        }
    }
}
