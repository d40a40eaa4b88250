using RecorderEngine;
using UserActionsEngine;

namespace TelneBex
{
	/// <summary>
	/// Summary description for ExtractingItem.
	/// </summary>

	public class ExtractingItem
	{
		public RecorderEngine.Navigate NavItem;
		public RowItem[] Rows;
		/// <summary>
		/// Similarity threshold given to the row parser; how the parser applies it is not part of
		/// this class.
		/// </summary>
		public int RowPercent = 70;
		public string NextPagePath = string.Empty;
		/// <summary>
		/// Trimmed text of the next-page link. When it is empty, the link is found by path only.
		/// </summary>
		public string NextPageInner = string.Empty;
		// extractio exist? 
		public bool ExtractionExist = false;
		public ExtractingItem()
		{
		}
	}
}
