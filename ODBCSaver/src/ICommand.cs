/*
 * Abstracts a database command with settable SQL text and non-query, scalar and reader execution.
 */
namespace ODBCSaver
{
	public interface ICommand
	{
        string CommandText { get; set; }
		int ExecuteNonQuery();
		object ExecuteScalar();
		IDataReader ExecuteReader();
	}
}
