/*
 * Stateless AttributeKeywordItem; instances differ from siblings only by their type.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class PreWriteActions : AttributeKeywordItem
	{
		public PreWriteActions()
		{
		}
	}
}
