/*
 * Declares two event delegate types that share one signature: a sender and a DataSaverEventArgs.
 */
namespace ODBCSaver
{
	public delegate void DataSaverDefineEventHandler(object sender, DataSaverEventArgs e);
	public delegate void TableOnNewDSEventHandler(object sender, DataSaverEventArgs e) ;
}
