/*
 * Holds an extraction setup: navigation step, rows, row percent defaulting to 70, and next-page
 * details.
 */
namespace TelneBex
{
  public class ExtractingItem
  {
    public RecorderEngine.Navigate NavItem;
    public RowItem[] Rows;
    public int RowPercent = 70;
    public string NextPagePath = string.Empty;
    public string NextPageInner = string.Empty;
    public bool ExtractionExist = false;

    public ExtractingItem()
    {
    }
  }
}
