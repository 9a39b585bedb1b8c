/*
 * Concrete, stateless DdItem that ColumnBreak extends; being public and non-abstract, it can also
 * be created directly.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class ItemKeywordItem : DdItem
	{
		public ItemKeywordItem()
		{
		}
	}
}
