/*
 * Abstracts a connection that opens, closes, creates commands and reports whether it targets
 * MySQL.
 */
namespace ODBCSaver
{
	public interface IConnection
	{
		ICommand CreateCommand();
		string ConnectionString { get; set; }
		void Close();
		void Open();
		bool isMySql {get;}
	}
}
