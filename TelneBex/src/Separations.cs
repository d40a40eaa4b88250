/*
 * Named sub-item with an enabled flag, saved by SavingEngine as SubItem attributes.
 */
namespace TelneBex
{
	public class Separations
	{
		public bool Enabled = false;
		public string Name = string.Empty;
		
		public Separations()
		{
		}
	}
}
