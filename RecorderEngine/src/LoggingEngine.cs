using System;
using System.IO;

namespace RecorderEngine
{
	/// <summary>
	/// Appends the log lines it receives (a Recorder's or Navigator's Logging event) to a file.
	/// </summary>
	public class LoggingEngine
	{
		private string path;

		public LoggingEngine(string path)
		{
			this.path = path;
		}

		public void LogReceiver(object sender, string e)
		{
			lock(this)
			{
				File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + e.TrimEnd('\r', '\n') + Environment.NewLine);
			}
		}
	}
}
