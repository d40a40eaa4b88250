/*
 * Mutable project settings that SavingEngine writes and reads; new instances default to a comma
 * column separator and a double-quote text qualifier.
 */
using System.Collections;

namespace Veldaren.ExtractingCreator
{
	public class ProjectSettings
	{
		public string Description = string.Empty;
		public string OutputFile = string.Empty;
		public string DelayNavigation = string.Empty;
		public int Delay = 0;
		public string OutputDirectory = string.Empty;
		public string ColumnSeparator = ",";
		public string TextQualifier = "\"";
		public FileFormat OutputFormat = FileFormat.Text;
		public string ConnectionString = string.Empty;
		public string TableName = string.Empty;
		/// <summary>
		/// Maps column names to field names; SavingEngine requires both keys and values to be
		/// strings.
		/// </summary>
		public Hashtable Mapping = new Hashtable();
		
		
		public enum FileFormat {Text, XML};

		public ProjectSettings()
		{
		}
	}
}
