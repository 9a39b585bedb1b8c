/*
 * Abstract named base, sibling of ValueItem under IdedItem; it only forwards the name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public abstract class NonValueItem : IdedItem
	{
		protected NonValueItem(string name)
			: base(name)
		{
		}
	}
}
