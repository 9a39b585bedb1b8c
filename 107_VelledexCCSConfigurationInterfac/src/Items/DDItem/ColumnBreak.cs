/*
 * Stateless item built on ItemKeywordItem; it carries no name or value.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class ColumnBreak : ItemKeywordItem
	{
		public ColumnBreak()
		{
		}
	}
}
