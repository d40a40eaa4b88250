namespace TelneBex
{
  using System;
  using System.Xml;
  using System.Collections;
  /// <summary>
  /// Summary description for SavingEngine.
  /// </summary>
  public class SavingEngine
  {
    /// <summary>
    /// Writes the document built by the overload below straight to the file; any XmlException or IO
    /// error from Save propagates to the caller.
    /// </summary>
    public static void Save(ArrayList extractions, string filename, Veldaren.ExtractingCreator.ProjectSettings projSett)
    {
      Save(extractions, projSett).Save(filename);
    }
    /// <summary>
    /// Builds a document whose root holds one node per extraction, in list order, followed by a
    /// single settings node; Load reads the same layout back.
    /// </summary>
    public static XmlDocument Save(ArrayList extractions, Veldaren.ExtractingCreator.ProjectSettings projSett)
    {
      XmlDocument xDoc = new XmlDocument();
      XmlNode xRoot = xDoc.CreateElement("root");
      // Every element must be an ExtractingItem, since the foreach casts each one and throws
      // InvalidCastException on anything else.
      foreach(ExtractingItem exi in extractions)
      {
        xRoot.AppendChild(convertToXml(exi, xDoc));
      }

      // create settings
      XmlNode xSettings = xDoc.CreateElement("settings");
      // output file
      XmlNode xParam = xDoc.CreateElement("OutputFile");
      xParam.InnerText = projSett.OutputFile;
      xSettings.AppendChild(xParam);
      // output directory
      xParam = xDoc.CreateElement("OutputDir");
      xParam.InnerText = projSett.OutputDirectory;
      xSettings.AppendChild(xParam);
      // delay navigation
      xParam = xDoc.CreateElement("DelayNavigation");
      xParam.InnerText = projSett.DelayNavigation;
      xSettings.AppendChild(xParam);
      // description
      xParam = xDoc.CreateElement("Description");
      xParam.InnerText = projSett.Description;
      xSettings.AppendChild(xParam);
      // Column separator
      xParam = xDoc.CreateElement("ColumnSeparator");
      xParam.InnerText = projSett.ColumnSeparator;
      xSettings.AppendChild(xParam);
      // Text qualifier
      xParam = xDoc.CreateElement("TextQualifier");
      xParam.InnerText = projSett.TextQualifier;
      xSettings.AppendChild(xParam);
      // Output format
      xParam = xDoc.CreateElement("OutputFormat");
      // The enum is written by name, so Load only recognises "Text" and "XML"; renaming a
      // FileFormat member would make older files load without a format.
      xParam.InnerText = projSett.OutputFormat.ToString();
      xSettings.AppendChild(xParam);
      // Connection string
      xParam = xDoc.CreateElement("ConnectionString");
      xParam.InnerText = projSett.ConnectionString;
      xSettings.AppendChild(xParam);
      // Table Name
      xParam = xDoc.CreateElement("TableName");
      xParam.InnerText = projSett.TableName;
      xSettings.AppendChild(xParam);
      // Field Mapping
      xParam = xDoc.CreateElement("Mapping");
      XmlNode x;
      // Each Mapping entry becomes a Map element with column and field attributes; the value is
      // cast to string, so a non-string value in Mapping throws here.
      foreach(string key in projSett.Mapping.Keys)
      {
        x = xDoc.CreateElement("Map");
        x.Attributes.Append(xDoc.CreateAttribute("column"));
        x.Attributes["column"].Value = key;
        x.Attributes.Append(xDoc.CreateAttribute("field"));
        x.Attributes["field"].Value = (string)projSett.Mapping[key];
        xParam.AppendChild(x);
      }
      xSettings.AppendChild(xParam);
      // append all to the root
      xRoot.AppendChild(xSettings);

      // The root is attached last, after every child is built, so the document never holds a
      // partly filled root.
      xDoc.AppendChild(xRoot);

      return xDoc;
    }
    public static ArrayList Load(string filename, Veldaren.ExtractingCreator.ProjectSettings projSett)
    {
      XmlDocument xDoc = new XmlDocument();
      xDoc.Load(filename);
      return Load(xDoc, projSett);
    }
    /// <summary>
    /// Fills projSett in place and returns the extractions; settings missing from the file leave
    /// projSett's existing values unchanged.
    /// </summary>
    public static ArrayList Load(XmlDocument xDoc, Veldaren.ExtractingCreator.ProjectSettings projSett)
    {
      ArrayList list = new ArrayList();
      // GetElementsByTagName searches the whole tree, so a "navigate" element at any depth is read
      // as an extraction, in document order.
      XmlNodeList lstExtracs = xDoc.GetElementsByTagName("navigate");
      foreach(XmlNode nodex in lstExtracs) list.Add(convertFromXml(nodex));

      // process the settings
      XmlNodeList lstSettings = xDoc.GetElementsByTagName("settings");
      XmlNode n;
      // If several settings nodes exist, later ones overwrite values set by earlier ones, key by
      // key.
      foreach(XmlNode nSett in lstSettings)
        foreach(XmlNode nsetting in nSett.ChildNodes)
        {
          n = nsetting;
          switch(n.Name)
           {
            case "OutputFile":
                    projSett.OutputFile = n.InnerText;
                    break;
            case "DelayNavigation":
                    projSett.DelayNavigation = n.InnerText;
                    break;
            case "OutputDir":
                    projSett.OutputDirectory = n.InnerText;
                    break;
            case "Description":
                    projSett.Description = n.InnerText;
                    break;
            case "ColumnSeparator":
                    projSett.ColumnSeparator = n.InnerText;
                    break;
            case "TextQualifier":
                    projSett.TextQualifier = n.InnerText;
                    break;
            case "OutputFormat":
                     // Any other text leaves OutputFormat as it was, with no error.
                     switch(n.InnerText)
                     {
                      case "Text":
                              projSett.OutputFormat = Veldaren.ExtractingCreator.ProjectSettings.FileFormat.Text;
                              break;
                      case "XML":
                              projSett.OutputFormat = Veldaren.ExtractingCreator.ProjectSettings.FileFormat.XML;
                              break;
                     }
                    break;
            case "ConnectionString": projSett.ConnectionString = n.InnerText;
                    break;
            case "TableName": projSett.TableName = n.InnerText;
                    break;
            case "Mapping":
                    // Mapping entries are merged into the existing table: a column already present
                    // is overwritten and columns absent from the file are kept. A Map lacking
                    // either attribute throws NullReferenceException.
                    foreach(XmlNode nodeMap in n.ChildNodes)
                      projSett.Mapping[nodeMap.Attributes["column"].Value] = nodeMap.Attributes["field"].Value;
                    
                    break;
           }
        }

      return list;
    }
    /// <summary>
    /// Extends the navigation node produced by the recorder's saver with an optional extraction
    /// child, so convertFromXml can read both parts from the same node.
    /// </summary>
    public static XmlNode convertToXml(ExtractingItem exi, XmlDocument xDoc)
    {
      XmlNode xNav = RecorderEngine.SavingEngine.convertToXml(exi.NavItem, xDoc);
      if(exi.ExtractionExist)
      {
        XmlNode xExtr = xDoc.CreateElement("extraction");
        XmlNode xExMore = xDoc.CreateElement("RowPercent");
        xExMore.InnerText = exi.RowPercent.ToString();
        xExtr.AppendChild(xExMore);
        // NextPageFollow exist
        if(exi.NextPagePath != string.Empty)
        {
          XmlNode xNextPg = xDoc.CreateElement("NextPagePath");
          xNextPg.InnerText = exi.NextPagePath;
          xExtr.AppendChild(xNextPg);
          if(exi.NextPageInner.Length > 0)
          {
            xNextPg = xDoc.CreateElement("NextPageInner");
            xNextPg.InnerText = exi.NextPageInner;
            xExtr.AppendChild(xNextPg);
          }
        }
        // row items
        if(exi.Rows != null)
        {
          XmlNode xRows = xDoc.CreateElement("Rows");
          // Row and field order in the file matches array order, which Load relies on to rebuild
          // arrays of the same length and index.
          for(int i=0; i<exi.Rows.Length; i++)
          {
            RowItem row = exi.Rows[i];
            XmlNode xRowItem = xDoc.CreateElement("RowItem");
            XmlNode xRow = xDoc.CreateElement("RowPath");
            xRow.InnerText = row.RowPath;
            xRowItem.AppendChild(xRow);
            // fields
            if(row.Fields != null)
            {
              XmlNode xFields = xDoc.CreateElement("Fields");
              for(int j=0; j<row.Fields.Length; j++)
              {
                XmlNode xFieldItem = xDoc.CreateElement("FieldItem");
                FieldItem fld = row.Fields[j];
                XmlNode xfld = xDoc.CreateElement("Name");
                xfld.InnerText = fld.Name;
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("Type");
                xfld.InnerText = fld.Type.ToString();
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("OtherType");
                xfld.InnerText = fld.OthType.ToString();
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("RelativePath");
                xfld.InnerText = fld.RelativePath;
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("Depends");
                xfld.InnerText = fld.BelowDepends.ToString();
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("Download");
                xfld.InnerText = fld.DownloadAsFile.ToString();
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("DownloadExt");
                xfld.InnerText = fld.FileExtension;
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("UseJS");
                xfld.InnerText = fld.UseJS.ToString();
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("JSMethod");
                xfld.InnerText = fld.JSMethod;
                xFieldItem.AppendChild(xfld);

                xfld = xDoc.CreateElement("Validator");
                xfld.InnerText = fld.Validator;
                xFieldItem.AppendChild(xfld);

                // separators
                if((fld.Separators != null) && (fld.Separators.Length > 0))
                {
                  XmlNode xSepartors = xDoc.CreateElement("Separators");
                  XmlNode xSepart;
                  // Line breaks are stripped from each separator and separators that become empty
                  // are dropped, so "\r\n" alone is never saved; the loaded array can therefore be
                  // shorter than the saved one.
                  foreach(string str in fld.Separators)
                  if (str.Replace("\r","").Replace("\n","").Length > 0)
                  {
                    xSepart = xDoc.CreateElement("Separator");
                    xSepart.Attributes.Append(xDoc.CreateAttribute("delim"));
                    xSepart.Attributes["delim"].Value = str.Replace("\r","").Replace("\n","");
                    xSepartors.AppendChild(xSepart);
                  }
                  xFieldItem.AppendChild(xSepartors);
                }
                // subs
                if((fld.SubItems != null) && (fld.SubItems.Length>0))
                {
                  XmlNode xSubs = xDoc.CreateElement("SubItems");
                  XmlNode xSub;
                  foreach(Separations se in fld.SubItems)
                  {
                    xSub = xDoc.CreateElement("SubItem");
                    xSub.Attributes.Append(xDoc.CreateAttribute("enabled"));
                    xSub.Attributes["enabled"].Value = se.Enabled.ToString();
                    xSub.Attributes.Append(xDoc.CreateAttribute("name"));
                    xSub.Attributes["name"].Value = se.Name;
                    xSubs.AppendChild(xSub);
                  }
                  xFieldItem.AppendChild(xSubs);
                }

                xFields.AppendChild(xFieldItem);
              }
              xRowItem.AppendChild(xFields);
            }
            xRows.AppendChild(xRowItem);
          }
          xExtr.AppendChild(xRows);
        }
        xNav.AppendChild(xExtr);
      }
      return xNav;
    }
    public static ExtractingItem convertFromXml(XmlNode exNode)
    {
      // create the extract
      ExtractingItem exi = new ExtractingItem();
      exi.NavItem = RecorderEngine.SavingEngine.convertFromXml(exNode);

      // is extraction exist ?
      XmlNode xExtract = null;
      // Only the first "extraction" child is read; any later one is ignored.
      foreach(XmlNode n in exNode.ChildNodes)
        if(n.Name == "extraction")
        {
          xExtract = n;
          break;
        }
        
      if(xExtract != null)
      {
        exi.ExtractionExist = true;
        foreach(XmlNode xordin in xExtract.ChildNodes)
        {
          switch(xordin.Name)
          {
            // int.Parse throws FormatException on a non-numeric RowPercent, which aborts the whole
            // load.
            case "RowPercent": exi.RowPercent = int.Parse(xordin.InnerText);
                               break;
            case "NextPagePath": exi.NextPagePath = xordin.InnerText;
                                 break;
            case "NextPageInner": exi.NextPageInner = xordin.InnerText;
                                 break;
            // The array is sized from all child nodes, including comments or whitespace nodes, so
            // such nodes yield a RowItem with no path or fields.
            case "Rows": exi.Rows = new RowItem[xordin.ChildNodes.Count];
                         for(int i=0; i < xordin.ChildNodes.Count; i++)
                         {
                           XmlNode xRow = xordin.ChildNodes[i];
                           exi.Rows[i] = new RowItem();
                           foreach(XmlNode xRowItems in xRow.ChildNodes)
                           {
                             switch(xRowItems.Name)
                             {
                               case "RowPath": exi.Rows[i].RowPath = xRowItems.InnerText;
                                               break;
                               case "Fields":  exi.Rows[i].Fields = new FieldItem[xRowItems.ChildNodes.Count];
                                               // fill in the fields
                                               for(int j=0; j<xRowItems.ChildNodes.Count; j++)
                                               {
                                                 XmlNode xField = xRowItems.ChildNodes[j];
                                                 exi.Rows[i].Fields[j] = new FieldItem();
                                                 foreach(XmlNode xFieldItems in xField.ChildNodes)
                                                 {
                                                   switch(xFieldItems.Name)
                                                   {
                                                     case "Name": exi.Rows[i].Fields[j].Name = xFieldItems.InnerText;
                                                             break;
                                                     // An unrecognised Type or OtherType text leaves the
                                                     // FieldItem default in place rather than failing.
                                                     case "Type": switch(xFieldItems.InnerText)
                                                             {
                                                               case "Text": exi.Rows[i].Fields[j].Type = FieldItem.FieldType.Text;
                                                                            break;
                                                               case "URL" : exi.Rows[i].Fields[j].Type = FieldItem.FieldType.URL;
                                                                            break;
                                                               case "Other" : exi.Rows[i].Fields[j].Type = FieldItem.FieldType.Other;
                                                                            break;
                                                             }
                                                             break;
                                                      case "OtherType": switch(xFieldItems.InnerText)
                                                              {
                                                                 case "InnerText": exi.Rows[i].Fields[j].OthType = FieldItem.OtherType.InnerText;
                                                                                  break;
                                                                 case "OuterText": exi.Rows[i].Fields[j].OthType = FieldItem.OtherType.OuterText;
                                                                                   break;
                                                                 case "InnerHTML": exi.Rows[i].Fields[j].OthType = FieldItem.OtherType.InnerHTML;
                                                                                   break;
                                                                 case "OuterHTML": exi.Rows[i].Fields[j].OthType = FieldItem.OtherType.OuterHTML;
                                                                                   break;
                                                              }
                                                              break;
                                                     case "RelativePath": exi.Rows[i].Fields[j].RelativePath = xFieldItems.InnerText;
                                                             break;
                                                     // bool.Parse accepts the "True"/"False" text that
                                                     // bool.ToString writes on save and throws on
                                                     // anything else.
                                                     case "Depends": exi.Rows[i].Fields[j].BelowDepends = bool.Parse(xFieldItems.InnerText);
                                                             break;
                                                     case "Download": exi.Rows[i].Fields[j].DownloadAsFile = bool.Parse(xFieldItems.InnerText);
                                                             break;
                                                     case "DownloadExt": exi.Rows[i].Fields[j].FileExtension = xFieldItems.InnerText;
                                                             break;
                                                     case "UseJS": exi.Rows[i].Fields[j].UseJS = bool.Parse(xFieldItems.InnerText);
                                                             break;
                                                     case "JSMethod": exi.Rows[i].Fields[j].JSMethod = xFieldItems.InnerText;
                                                             break;
                                                     case "Validator": exi.Rows[i].Fields[j].Validator = xFieldItems.InnerText;
                                                             break;
                                                     case "Separators": // separators
                                                              string[] separators = new string[xFieldItems.ChildNodes.Count];
                                                              for(int k=0; k<xFieldItems.ChildNodes.Count; k++)
                                                                separators[k] = xFieldItems.ChildNodes[k].Attributes["delim"].Value;
                                                              exi.Rows[i].Fields[j].Separators = separators;
                                                              break;
                                                     case "SubItems": // subSeparators
                                                              Separations[] subseps = new Separations[xFieldItems.ChildNodes.Count];
                                                              for(int k=0; k<xFieldItems.ChildNodes.Count; k++)
                                                              {
                                                                subseps[k] = new Separations();
                                                                // enabled must parse as a bool and name must be
                                                                // present, or the load fails here.
                                                                subseps[k].Enabled = bool.Parse(xFieldItems.ChildNodes[k].Attributes["enabled"].Value);
                                                                subseps[k].Name = xFieldItems.ChildNodes[k].Attributes["name"].Value;
                                                              }
                                                              exi.Rows[i].Fields[j].SubItems = subseps;
                                                              break;
                                                     default:
                                                             break;
                                                   }
                                                 }

                                               }
                                               break;
                             }
                           }
                         }
                         break;
            default: break;
          }
        }
      }
      return exi;
    }
  }
}
