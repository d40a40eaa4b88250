/*
 * Pairs a row path with its field array; SavingEngine writes Fields only when non-null.
 */
namespace TelneBex
{
	public class RowItem
	{
		public string RowPath = string.Empty;
		public FieldItem[] Fields = null;
		
		public RowItem()
		{
		}
	}
}
