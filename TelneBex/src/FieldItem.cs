/*
 * Describes one extracted column: its element, a path relative to its row, whether it yields text,
 * a URL or another HTML form, plus file, script, separator and validation settings.
 */
using System;
using UserActionsEngine;

namespace TelneBex
{
  public class FieldItem
  {
    public enum FieldType { Text, URL, Other };
    public enum OtherType { InnerText, OuterText, InnerHTML, OuterHTML };
    public string Name = string.Empty;
    public ElementItem ElItem = null;
    public ElementItem parentRow = null;
    public string RelativePath = string.Empty;
    public FieldType Type = FieldType.Text;
    public OtherType OthType = OtherType.InnerText;
    public bool BelowDepends = false;
    public bool DownloadAsFile = false;
    public string FileExtension = "txt";
    public bool UseJS = false;
    /// <summary>
    /// The default script body returns arg unchanged; its comment lines say obj is the column's
    /// node and arg its value.
    /// </summary>
    public string JSMethod = "// obj  is an identifier HTML node selected for the column\r\n\t\t\t// arg is a string identifier (or array of strings) containing value depending on\r\n\t\t\t// settings defined in \"Type\", \"Extract text from\" and separators if any.\r\n\t\t\treturn arg;";
    public string[] Separators = null;
    public string Validator = string.Empty;
    public Separations[] SubItems = null;

    public FieldItem()
    {
    }
  }
}
