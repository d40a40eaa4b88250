using System;

namespace Veldaren.ExtractingCreator
{
	public class ProjectSettings
	{
		public string Description = String.Empty;
		public string OutputFile = String.Empty;

		public string DelayNavigation = String.Empty;
		public int Delay = 0;

		public string OutputDirectory = String.Empty;

		/// <summary>
		/// Used verbatim between columns and around every value; embedded qualifiers are not
		/// escaped.
		/// </summary>
		public string ColumnSeparator = ",";
		public string TextQualifier = "\"";

		public FileFormat OutputFormat = FileFormat.Text;
		public enum FileFormat { Text, XML }

		public string ConnectionString = string.Empty;
		public string TableName = string.Empty;

		/// <summary>
		/// Maps result field names to database column names for the insert.
		/// </summary>
		public System.Collections.Hashtable Mapping = new System.Collections.Hashtable();

		public ProjectSettings()
		{
			
		}
	}
}
