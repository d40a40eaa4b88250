/*
 * Converts a list of ExtractingItem objects and a ProjectSettings object into one XML document and
 * reads them back. Save builds a detached "root" element, appends one node per item in list order,
 * then appends a single "settings" element last, and only then attaches root to the document. Each
 * item node's navigation part is produced and parsed by RecorderEngine.SavingEngine; this class
 * adds or reads only the nested "extraction" subtree. Load returns the items but writes settings
 * into the ProjectSettings instance the caller passes in. Booleans and numbers are written with
 * ToString and read back with bool.Parse and int.Parse, so hand-edited values that do not parse
 * throw FormatException.
 */
using System;
using System.Collections;
using System.Xml;
using Veldaren.ExtractingCreator;

namespace TelneBex
{
	public class SavingEngine
	{
		/// <summary>
		/// Builds the document through the in-memory overload, then writes it to filename,
		/// replacing any existing file.
		/// </summary>
		public static void Save(ArrayList extractions, string filename, ProjectSettings projSett)
		{
			XmlDocument xDoc = Save(extractions, projSett);
			xDoc.Save(filename);
		}

		public static XmlDocument Save(ArrayList extractions, ProjectSettings projSett)
		{
			XmlDocument xDoc = new XmlDocument();
			// Root is filled while still detached and is attached to xDoc only at the end, once
			// all items and settings have been appended.
			XmlNode dummyRoot = xDoc.CreateElement("root");
			// Each ArrayList element is cast to ExtractingItem, so an element of another type
			// throws InvalidCastException here.
			foreach(ExtractingItem exi in extractions)
				dummyRoot.AppendChild(convertToXml(exi, xDoc));

			XmlNode xSett = xDoc.CreateElement("settings");
			
			XmlNode xSett_outfile = xDoc.CreateElement("OutputFile");
			xSett_outfile.InnerText = projSett.OutputFile;
			xSett.AppendChild(xSett_outfile);
			
			XmlNode xSett_outdir = xDoc.CreateElement("OutputDir");
			xSett_outdir.InnerText = projSett.OutputDirectory;
			xSett.AppendChild(xSett_outdir);

			XmlNode xSett_delay = xDoc.CreateElement("DelayNavigation");
			xSett_delay.InnerText = projSett.DelayNavigation;
			xSett.AppendChild(xSett_delay);

			XmlNode xSett_descr = xDoc.CreateElement("Description");
			xSett_descr.InnerText = projSett.Description;
			xSett.AppendChild(xSett_descr);
			
			XmlNode xSett_separ = xDoc.CreateElement("ColumnSeparator");
			xSett_separ.InnerText = projSett.ColumnSeparator;
			xSett.AppendChild(xSett_separ);
			
			XmlNode xSett_qual = xDoc.CreateElement("TextQualifier");
			xSett_qual.InnerText = projSett.TextQualifier;
			xSett.AppendChild(xSett_qual);

			XmlNode xSett_format = xDoc.CreateElement("OutputFormat");
			// The enum is stored by name, "Text" or "XML", which are exactly the strings Load's
			// switch recognises.
			xSett_format.InnerText = projSett.OutputFormat.ToString();
			xSett.AppendChild(xSett_format);

			XmlNode xSett_connStr = xDoc.CreateElement("ConnectionString");
			xSett_connStr.InnerText = projSett.ConnectionString;
			xSett.AppendChild(xSett_connStr);

			XmlNode xSett_tblName = xDoc.CreateElement("TableName");
			xSett_tblName.InnerText = projSett.TableName;
			xSett.AppendChild(xSett_tblName);
			
			XmlNode xSett_mapping = xDoc.CreateElement("Mapping");
			XmlNode xSett_map;
			// Keys and values are cast to string, so a non-string entry throws
			// InvalidCastException; Map element order follows Hashtable enumeration, not insertion
			// order.
			foreach(string s_column in projSett.Mapping.Keys)
			{
				xSett_map = xDoc.CreateElement("Map");
				xSett_map.Attributes.Append(xDoc.CreateAttribute("column"));
				xSett_map.Attributes["column"].Value = s_column;
				xSett_map.Attributes.Append(xDoc.CreateAttribute("field"));
				xSett_map.Attributes["field"].Value = (string)projSett.Mapping[s_column];
				xSett_mapping.AppendChild(xSett_map);
			}
			xSett.AppendChild(xSett_mapping);

			dummyRoot.AppendChild(xSett);
			xDoc.AppendChild(dummyRoot);
			return xDoc;
		}
		
		public static ArrayList Load(string filename, ProjectSettings projSett)
		{
			XmlDocument xDoc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched
			// during Load.
			xDoc.XmlResolver = null;
			xDoc.Load(filename);
			
			return Load(xDoc, projSett);			
		}

		/// <summary>
		/// Items are read first, then settings. Settings are never reset: any element missing from
		/// the XML leaves the existing value, Mapping entries are added or overwritten but never
		/// removed, and if several settings elements exist they apply in document order, so the
		/// last one wins.
		/// </summary>
		public static ArrayList Load(XmlDocument xDoc, ProjectSettings projSett)
		{
			ArrayList exList = new ArrayList();
			
			// GetElementsByTagName searches the whole document in document order, so items come
			// back in the order Save wrote them.
			XmlNodeList xNav_Nodes = xDoc.GetElementsByTagName("navigate");
			foreach(XmlNode xNav_Node in xNav_Nodes)
				exList.Add(convertFromXml(xNav_Node));

			XmlNodeList xSett_Nodes = xDoc.GetElementsByTagName("settings");
			foreach(XmlNode xSett_Node in xSett_Nodes)
			{
				foreach(XmlNode xSet_Child in xSett_Node.ChildNodes)
				{
					switch(xSet_Child.Name)
					{
						case "OutputFile":
							projSett.OutputFile = xSet_Child.InnerText;	
							break;
						case "DelayNavigation":
							projSett.DelayNavigation = xSet_Child.InnerText;
							break;
						case "OutputDir":
							projSett.OutputDirectory = xSet_Child.InnerText;
							break;
						case "Description":
							projSett.Description = xSet_Child.InnerText;
							break;
						case "ColumnSeparator":
							projSett.ColumnSeparator = xSet_Child.InnerText;
							break;
						case "TextQualifier":
							projSett.TextQualifier = xSet_Child.InnerText;
							break;
						case "OutputFormat":
							// Text other than "Text" or "XML" leaves OutputFormat unchanged.
							switch(xSet_Child.InnerText)
							{
								case "Text":
									projSett.OutputFormat = ProjectSettings.FileFormat.Text;
									break;
								case "XML":
									projSett.OutputFormat = ProjectSettings.FileFormat.XML;
									break;
							}
							break;
						case "ConnectionString":
							projSett.ConnectionString = xSet_Child.InnerText;
							break;
						case "TableName":
							projSett.TableName = xSet_Child.InnerText;
							break;
						case "Mapping":
							// Every child of Mapping is read as a Map and must carry both column
							// and field attributes, otherwise Attributes[...] returns null and
							// .Value throws.
							foreach(XmlNode xSett_map in xSet_Child.ChildNodes)
							{
								projSett.Mapping[xSett_map.Attributes["column"].Value] = xSett_map.Attributes["field"].Value;
							}
							break;
					}
				}
			}
			
			return exList;
		}

		/// <summary>
		/// Starts from the recorder's navigation node and appends an "extraction" child only when
		/// ExtractionExist is true; otherwise the node is returned exactly as the recorder built
		/// it.
		/// </summary>
		public static XmlNode convertToXml(ExtractingItem exi, XmlDocument xDoc)
		{
			XmlNode xNav = RecorderEngine.SavingEngine.convertToXml(exi.NavItem, xDoc);

			if(exi.ExtractionExist)
			{
				XmlNode xExt = xDoc.CreateElement("extraction");

				XmlNode xExt_rowPerc = xDoc.CreateElement("RowPercent");
				xExt_rowPerc.InnerText = exi.RowPercent.ToString();
				xExt.AppendChild(xExt_rowPerc);

				// NextPageInner is written only when NextPagePath is non-empty and the inner text
				// itself is non-empty.
				if(exi.NextPagePath != string.Empty)
				{
					XmlNode xExt_nextPagePath = xDoc.CreateElement("NextPagePath");
					xExt_nextPagePath.InnerText = exi.NextPagePath;
					xExt.AppendChild(xExt_nextPagePath);
					if(exi.NextPageInner.Length > 0)
					{
						XmlNode xExt_nextPageInner = xDoc.CreateElement("NextPageInner");
						xExt_nextPageInner.InnerText = exi.NextPageInner;
						xExt.AppendChild(xExt_nextPageInner);
					}
				}

				// When Rows is null no Rows element is written, so convertFromXml leaves exi.Rows
				// as the new ExtractingItem has it.
				if(exi.Rows != null)
				{
					XmlNode xRows = xDoc.CreateElement("Rows");
					
					for(int i = 0; i < exi.Rows.Length; i++)
					{
						RowItem ri = exi.Rows[i];
						XmlNode xRow = xDoc.CreateElement("RowItem");

						XmlNode xRow_path = xDoc.CreateElement("RowPath");
						xRow_path.InnerText = ri.RowPath;
						xRow.AppendChild(xRow_path);

						if(ri.Fields != null)
						{
							XmlNode xFields = xDoc.CreateElement("Fields");
							for(int j = 0; j < ri.Fields.Length; j++)
							{
								XmlNode xField = xDoc.CreateElement("FieldItem");
								FieldItem fi = ri.Fields[j];

								XmlNode xField_name = xDoc.CreateElement("Name");
								xField_name.InnerText = fi.Name;
								xField.AppendChild(xField_name);

								XmlNode xField_type = xDoc.CreateElement("Type");
								// Stored by enum name; convertFromXml recognises only Text, URL
								// and Other.
								xField_type.InnerText = fi.Type.ToString();
								xField.AppendChild(xField_type);

								XmlNode xField_otype = xDoc.CreateElement("OtherType");
								// Stored by enum name; convertFromXml recognises only InnerText,
								// OuterText, InnerHTML and OuterHTML.
								xField_otype.InnerText = fi.OthType.ToString();
								xField.AppendChild(xField_otype);

								XmlNode xField_relpath = xDoc.CreateElement("RelativePath");
								xField_relpath.InnerText = fi.RelativePath;
								xField.AppendChild(xField_relpath);

								XmlNode xField_depend = xDoc.CreateElement("Depends");
								// bool.ToString yields "True" or "False", which bool.Parse reads
								// back.
								xField_depend.InnerText = fi.BelowDepends.ToString();
								xField.AppendChild(xField_depend);

								XmlNode xField_download = xDoc.CreateElement("Download");
								xField_download.InnerText = fi.DownloadAsFile.ToString();
								xField.AppendChild(xField_download);

								XmlNode xField_dlExt = xDoc.CreateElement("DownloadExt");
								xField_dlExt.InnerText = fi.FileExtension;
								xField.AppendChild(xField_dlExt);


								XmlNode xField_UseJS = xDoc.CreateElement("UseJS");
								xField_UseJS.InnerText = fi.UseJS.ToString();
								xField.AppendChild(xField_UseJS);

								XmlNode xField_JSMethod = xDoc.CreateElement("JSMethod");
								xField_JSMethod.InnerText = fi.JSMethod;
								xField.AppendChild(xField_JSMethod);

								XmlNode xField_vald = xDoc.CreateElement("Validator");
								xField_vald.InnerText = fi.Validator;
								xField.AppendChild(xField_vald);


								// The Separators element is written only when the array has
								// entries, even if all of them are then skipped below.
								if(fi.Separators != null && fi.Separators.Length > 0)
								{
									XmlNode xField_sep = xDoc.CreateElement("Separators");
									foreach(string s in fi.Separators)
									{
										// CR and LF are stripped and a separator made only of them
										// is dropped: for example ["\r\n", ";"] is saved as one
										// Separator ";" and loads back as a one-element array.
										if(s.Replace("\r","").Replace("\n","").Length > 0)	//not crlf
										{
											XmlNode xField_separ = xDoc.CreateElement("Separator");
											xField_separ.Attributes.Append(xDoc.CreateAttribute("delim"));
											xField_separ.Attributes["delim"].Value = s.Replace("\r","").Replace("\n","");
											xField_sep.AppendChild(xField_separ);
										}
									}
									xField.AppendChild(xField_sep);
								}

								// Each sub-item is stored as two attributes, enabled
								// ("True"/"False") and name.
								if(fi.SubItems != null && fi.SubItems.Length > 0)
								{
									XmlNode xField_subs = xDoc.CreateElement("SubItems");
									foreach(Separations subsep in fi.SubItems)
									{
										XmlNode xField_subsep = xDoc.CreateElement("SubItem");

										xField_subsep.Attributes.Append(xDoc.CreateAttribute("enabled"));
										xField_subsep.Attributes["enabled"].Value = subsep.Enabled.ToString();

										xField_subsep.Attributes.Append(xDoc.CreateAttribute("name"));
										xField_subsep.Attributes["name"].Value = subsep.Name;

										xField_subs.AppendChild(xField_subsep);
									}
									xField.AppendChild(xField_subs);
								}



								xFields.AppendChild(xField);
							}
							xRow.AppendChild(xFields);
						}
						xRows.AppendChild(xRow);
					}
					xExt.AppendChild(xRows);
				}

				xNav.AppendChild(xExt);
			}
			return xNav;
		}

		/// <summary>
		/// Navigation data is parsed by the recorder; only the first child named "extraction" is
		/// read, and ExtractionExist is set to true only when such a child is found.
		/// </summary>
		public static ExtractingItem convertFromXml(XmlNode exNode)
		{
			ExtractingItem exi = new ExtractingItem();
			exi.NavItem = RecorderEngine.SavingEngine.convertFromXml(exNode);
			
			XmlNode xExt = null;
			foreach(XmlNode xn in exNode.ChildNodes)
				if(xn.Name == "extraction")
				{
					xExt = xn;
					break;
				}

			if(xExt != null)	//extraction is exist
			{
				exi.ExtractionExist = true;

				foreach(XmlNode xExt_Node in xExt.ChildNodes)
				{
					switch(xExt_Node.Name)
					{
						case "RowPercent":
							// int.Parse throws FormatException on non-numeric text.
							exi.RowPercent = int.Parse(xExt_Node.InnerText);
							break;
						case "NextPagePath":
							exi.NextPagePath = xExt_Node.InnerText;
							break;
						case "NextPageInner":
							exi.NextPageInner = xExt_Node.InnerText;
							break;
						case "Rows":
							// The array is sized by child count and every child becomes a RowItem
							// whatever its element name; a child with none of the known elements
							// yields a default RowItem.
							exi.Rows = new RowItem[xExt_Node.ChildNodes.Count];
							for(int i = 0; i < xExt_Node.ChildNodes.Count; i++)
							{
								XmlNode xRi = xExt_Node.ChildNodes[i];
								exi.Rows[i] = new RowItem();
								foreach(XmlNode xRieChild in xRi.ChildNodes)
								{
									switch(xRieChild.Name)
									{
										case "RowPath":
											exi.Rows[i].RowPath = xRieChild.InnerText;
											break;
										case "Fields":
											// As with rows, every child of Fields becomes a
											// FieldItem, filled only from the child elements it
											// recognises.
											exi.Rows[i].Fields = new FieldItem[xRieChild.ChildNodes.Count];
											for(int k = 0; k < xRieChild.ChildNodes.Count; k++)
											{
												XmlNode xFi = xRieChild.ChildNodes[k];
												exi.Rows[i].Fields[k] = new FieldItem();
												foreach(XmlNode xFieChild in xFi.ChildNodes)
												{
													switch(xFieChild.Name)
													{
														case "Name":
															exi.Rows[i].Fields[k].Name = xFieChild.InnerText;
															break;
														case "Type":
															// Unrecognised text leaves Type at the FieldItem
															// constructor value.
															switch(xFieChild.InnerText)
															{
																case "Text":
																	exi.Rows[i].Fields[k].Type = FieldItem.FieldType.Text;
																	break;
																case "URL":
																	exi.Rows[i].Fields[k].Type = FieldItem.FieldType.URL;
																	break;
																case "Other":
																	exi.Rows[i].Fields[k].Type = FieldItem.FieldType.Other;
																	break;
															}
															break;
														case "OtherType":
															switch(xFieChild.InnerText)
															{
																case "InnerText":
																	exi.Rows[i].Fields[k].OthType = FieldItem.OtherType.InnerText;
																	break;
																case "OuterText":
																	exi.Rows[i].Fields[k].OthType = FieldItem.OtherType.OuterText;
																	break;
																case "InnerHTML":
																	exi.Rows[i].Fields[k].OthType = FieldItem.OtherType.InnerHTML;
																	break;
																case "OuterHTML":
																	exi.Rows[i].Fields[k].OthType = FieldItem.OtherType.OuterHTML;
																	break;
															}
															break;
														case "RelativePath":
															exi.Rows[i].Fields[k].RelativePath = xFieChild.InnerText;
															break;
														case "Depends":
															// bool.Parse accepts "True"/"False"
															// case-insensitively and throws FormatException on
															// anything else.
															exi.Rows[i].Fields[k].BelowDepends = bool.Parse(xFieChild.InnerText);
															break;
														case "Download":
															exi.Rows[i].Fields[k].DownloadAsFile = bool.Parse(xFieChild.InnerText);
															break;
														case "DownloadExt":
															exi.Rows[i].Fields[k].FileExtension = xFieChild.InnerText;
															break;
														case "UseJS":
															exi.Rows[i].Fields[k].UseJS = bool.Parse(xFieChild.InnerText);
															break;
														case "JSMethod":
															exi.Rows[i].Fields[k].JSMethod = xFieChild.InnerText;
															break;
														case "Validator":
															exi.Rows[i].Fields[k].Validator = xFieChild.InnerText;
															break;
														case "Separators":
															// Delimiters are read back unchanged; every child
															// must carry a delim attribute.
															string[] seps = new string[xFieChild.ChildNodes.Count];
															for(int m = 0; m < xFieChild.ChildNodes.Count; m++)
																seps[m] = xFieChild.ChildNodes[m].Attributes["delim"].Value;
															exi.Rows[i].Fields[k].Separators = seps;
															break;
														case "SubItems":
															Separations[] subs = new Separations[xFieChild.ChildNodes.Count];
															for(int m = 0; m < xFieChild.ChildNodes.Count; m++)
															{
																subs[m] = new Separations();
																// Each SubItem child must carry enabled and name
																// attributes; enabled must parse as a bool.
																subs[m].Enabled = bool.Parse(xFieChild.ChildNodes[m].Attributes["enabled"].Value);
																subs[m].Name = xFieChild.ChildNodes[m].Attributes["name"].Value;
															}
															exi.Rows[i].Fields[k].SubItems = subs;
															break;
													}
												}							
											}
											break;
									}
								}
							}
							break;
					}
				}
			}
			// Elements absent from the node leave the corresponding values as the constructors set
			// them.
			return exi;
		}
	}
}
