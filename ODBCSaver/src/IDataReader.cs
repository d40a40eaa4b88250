/*
 * Reads result rows forward, giving values by column name, column names and a schema table.
 */
using System.Data;
namespace ODBCSaver
{
	public interface IDataReader
	{
		bool Read();
		object this[string name] {get;}
		void Close();
		DataTable GetSchemaTable();
		int FieldCount{get;}
		string GetName(int i);
		bool HasRows {get;}
	}
}
