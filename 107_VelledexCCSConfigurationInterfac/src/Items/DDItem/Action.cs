/*
 * Named non-value item; the name passes to IdedItem, which rejects null.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Action : NonValueItem
	{
		public Action(string name)
			: base(name)
		{
		}
	}
}
