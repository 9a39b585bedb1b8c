/*
 * Abstract, stateless base that groups the parameterless keyword item kinds under DdItem.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public abstract class AttributeKeywordItem : DdItem
	{
		protected AttributeKeywordItem()
		{
		}
	}
}
