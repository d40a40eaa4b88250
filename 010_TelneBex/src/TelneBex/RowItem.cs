namespace TelneBex
{
    public class RowItem
    {
        /// <summary>
        /// Path that identifies the row element on the page.
        /// </summary>
        public string RowPath = string.Empty;
        public FieldItem[] Fields = null;

        public RowItem()
        {
        }
    }
}
