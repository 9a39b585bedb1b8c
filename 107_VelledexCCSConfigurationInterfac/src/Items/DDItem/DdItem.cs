/*
 * Empty abstract root shared by all item classes in this namespace.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public abstract class DdItem
	{
		protected DdItem()
		{
		}
	}
}
