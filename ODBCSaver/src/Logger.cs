using System;

namespace ODBCSaver
{
	/// <summary>
	/// Writes error messages as rows of the SystemLogger table. Nothing is logged until a program
	/// sets con; an error raised while a message is being written is not logged again.
	/// </summary>
	public class Logger
	{
		public static Connection con;

		[ThreadStatic]
		private static bool writing;

		public static void Error(string message)
		{
			if( con == null || writing )
				return;
			writing = true;
			try
			{
				SystemLogger log = new SystemLogger( con );
				log.Message = message;
				log.SaveProperties();
			}
			catch
			{
			}
			finally
			{
				writing = false;
			}
		}
	}
}
