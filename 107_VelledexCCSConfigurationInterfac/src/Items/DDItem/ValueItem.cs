/*
 * Abstract named base, sibling of NonValueItem under IdedItem, that Bit extends; it only forwards
 * the name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public abstract class ValueItem : IdedItem
	{
		protected ValueItem(string name)
			: base(name)
		{
		}
	}
}
