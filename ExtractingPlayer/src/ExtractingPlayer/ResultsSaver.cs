/*
 * Writes extracted result records to one output chosen when the object is built: a database table
 * through ADODB, a delimited text file, or an XML file. The constructor calls initialize, which
 * first runs detectFormat and then opens the chosen file. Each AddResultItem call writes one
 * record, and Close ends the output; for XML it also closes the root element opened in initialize.
 * If no format is chosen, AddResultItem and Close do nothing. SetColumns gives the column order,
 * which only text output uses.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using ADODB;
using Veldaren.ExtractingCreator;

namespace ExtractingPlayer
{
	public class ResultsSaver
	{
		private ProjectSettings prjSetts = null;
		private StreamWriter textOutput = null;
		private XmlTextWriter xmlOutput = null;
		private Connection dbOutput = null;

		private enum outputFormat {TEXT, XML, DB, NONE};
		private ResultsSaver.outputFormat outpFormat = ResultsSaver.outputFormat.NONE;
		private ArrayList columns = new ArrayList();

		public ResultsSaver(ProjectSettings prjSetts)
		{
			this.prjSetts = prjSetts;
			initialize();
		}

		public void Close()
		{
			switch (outpFormat)
			{
				case outputFormat.DB:
					dbOutput.Close();
					break;
				case outputFormat.TEXT:
					textOutput.Close();
					break;
				case outputFormat.XML:
					xmlOutput.WriteEndElement();
					xmlOutput.Close();
					break;
			}
		}

		public void SetColumns(ArrayList columns)
		{
			this.columns = columns;
		}

		public void AddResultItem(ResultItem[] results)
		{
			switch(outpFormat)
			{
				case outputFormat.TEXT:
					addTextResult(results);
					break;
				case outputFormat.XML:
					addXmlResult(results);
					break;
				case outputFormat.DB:
					addDBResult(results);
					break;
			}
		}

		private void addTextResult(ResultItem[] results)
		{
			// Each column takes the first item whose key matches it, ignoring case. A column with
			// no match stays null, and Join writes it as empty. For example, columns a,b,c with
			// items a=1 and c=3, separator ";" and qualifier " give "1";;"3".
			string[] crResults = new string[columns.Count];
			for (int i=0; i<columns.Count; i++)
			{
				string colName = (string)columns[i];
				foreach (ResultItem res in results)
					if (res.Key.ToLower() == colName.ToLower())
					{
						crResults[i] = this.prjSetts.TextQualifier + res.Value + this.prjSetts.TextQualifier;
						break;
					}
			}
			textOutput.WriteLine(string.Join(this.prjSetts.ColumnSeparator, crResults));
		}

		private void addXmlResult(ResultItem[] results)
		{
			// Each record becomes one ResultItem element with a Field child for every item, in
			// array order. The columns list is not used here.
			xmlOutput.WriteStartElement("ResultItem");
			foreach (ResultItem res in results)
			{
				xmlOutput.WriteStartElement("Field");
                xmlOutput.WriteAttributeString("name", res.Key);
				xmlOutput.WriteString(res.Value);
				xmlOutput.WriteEndElement();
			}
			xmlOutput.WriteEndElement();
		}

		private void addDBResult(ResultItem[] results)
		{
			Command cmd = new Command();
			// Mapping maps result keys to table column names. The three arrays share index i, so
			// the nth "?" lines up with the nth appended parameter.
			string[] fields = new string[this.prjSetts.Mapping.Keys.Count];
			string[] vals = new string[this.prjSetts.Mapping.Keys.Count];
			string[] marks = new string[this.prjSetts.Mapping.Keys.Count];
			int i=0;
			foreach (string s in this.prjSetts.Mapping.Keys)
			{
				fields[i] = (string)this.prjSetts.Mapping[s];
				// A mapped key with no matching result is inserted as an empty string.
				vals[i] = string.Empty;
				marks[i] = "?";
				foreach (ResultItem res in results)
					if (s.ToLower() == res.Key.ToLower())
					{
						vals[i] = res.Value;
						break;
					}
				i++;
			}

			cmd.ActiveConnection = this.dbOutput;
			cmd.CommandType = CommandTypeEnum.adCmdText;
			cmd.CommandText = "insert into " + prjSetts.TableName + " (" + string.Join(", ", fields) +") " +
				"values (" + string.Join(", ", marks) + ")";
			foreach (string val in vals)
				cmd.Parameters.Append(cmd.CreateParameter(string.Empty, DataTypeEnum.adVarWChar,
					ParameterDirectionEnum.adParamInput, val == null ? 1 : Math.Max(1, val.Length), val));
			object affected;
			object pars = Type.Missing;
			// Type.Missing makes the command use the parameters appended above, and
			// adExecuteNoRecords asks for no recordset back.
			cmd.Execute(out affected, ref pars, (int)ExecuteOptionEnum.adExecuteNoRecords);
		}

		public static void SaveFile(string fileName, string content)
		{
			// GetDirectoryName is empty for a bare file name, so a folder is created only when the
			// path has one. The file is then overwritten.
			if (Path.GetDirectoryName(fileName).Length > 0 && !Directory.Exists(Path.GetDirectoryName(fileName)))
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));

			StreamWriter sw = new StreamWriter(fileName,false);
			sw.Write(content);
			sw.Close();
		}

		private void initialize()
		{
			detectFormat();
			if (this.outpFormat == outputFormat.TEXT || this.outpFormat == outputFormat.XML)
				if (Path.GetDirectoryName(prjSetts.OutputFile).Length > 0 && !Directory.Exists(Path.GetDirectoryName(prjSetts.OutputFile)))
					Directory.CreateDirectory(Path.GetDirectoryName(prjSetts.OutputFile));
			Random rnd = new Random();
			switch (outpFormat)
			{
				case outputFormat.TEXT:
					try
					{
						this.textOutput = new StreamWriter(this.prjSetts.OutputFile, false);
					}
					catch
					{
						// If the file can't be opened, the name gets a random prefix from 0 to
						// 99998 and a dash. For example, C:\out\res.txt becomes
						// C:\out\4821-res.txt. A second failure is not caught.
						string fName = this.prjSetts.OutputFile.Replace(Path.GetDirectoryName(this.prjSetts.OutputFile)
															+ "\\",Path.GetDirectoryName(this.prjSetts.OutputFile)
															+ "\\" + rnd.Next(99999).ToString() + "-");
						this.textOutput = new StreamWriter(fName);
					}
					break;
				case outputFormat.XML:
					try
					{
						this.xmlOutput = new XmlTextWriter(this.prjSetts.OutputFile, System.Text.Encoding.UTF8);
					}
					catch
					{
						string fName = this.prjSetts.OutputFile.Replace(Path.GetDirectoryName(this.prjSetts.OutputFile)
							+ "\\",Path.GetDirectoryName(this.prjSetts.OutputFile)
							+ "\\" + rnd.Next(99999).ToString() + "-");
						this.xmlOutput = new XmlTextWriter(fName, System.Text.Encoding.UTF8);
					}
					this.xmlOutput.Formatting = Formatting.Indented;
					this.xmlOutput.Indentation = 4;
					// The root element stays open until Close writes its end tag.
					this.xmlOutput.WriteStartElement("root");
					break;
			}
		}

		private void detectFormat()
		{
			try 
			{
				// Any exception while opening the connection is swallowed, and the file settings
				// below then decide the format.
				if (this.prjSetts.ConnectionString.Length > 0 && this.prjSetts.TableName.Length > 0)
				{
					this.dbOutput = new Connection();
					this.dbOutput.ConnectionString = this.prjSetts.ConnectionString;
					this.dbOutput.Open(this.prjSetts.ConnectionString, null, null, 0);
					this.outpFormat = ResultsSaver.outputFormat.DB;
				}
			}
			catch {}

			if (this.outpFormat == outputFormat.NONE)
			{
				switch (this.prjSetts.OutputFormat)
				{
					case ProjectSettings.FileFormat.Text:
						this.outpFormat = outputFormat.TEXT;break;
					case ProjectSettings.FileFormat.XML:
						this.outpFormat = outputFormat.XML;break;
				}
			}
			
		}
	}
}
