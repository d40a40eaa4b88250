/*
 * Exposes a type's reflected members and table name, and obtains a DataSaver for a Connection,
 * optionally by ID.
 */
using System.Reflection;
namespace ODBCSaver
{
	public interface IType
	{
		MethodInfo[] GetMethods();
		PropertyInfo[] GetProperties();
		FieldInfo[] GetFields();
		string GetTableName();
		DataSaver GetClass(Connection con);	
		DataSaver GetClass(Connection con, string ID);
	}
}
