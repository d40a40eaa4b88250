/*
 * Loads schema or rows into a DataSet for a named table; one Fill overload also takes a start and
 * a count.
 */
using System.Data;
namespace ODBCSaver
{
	public interface IDataAdapter
	{
		DataTable[] FillSchema(System.Data.DataSet ds, System.Data.SchemaType tp);
		int Fill(System.Data.DataSet ds, int from, int howmany, string tableName);
		int Fill(System.Data.DataSet ds, string tableName);
		DataTable[] FillSchema(System.Data.DataSet ds, System.Data.SchemaType ty, string tableName);
		void Dispose();
	}
}
