/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Menu : NonValueItem
	{
		public Menu(string name)
			: base(name)
		{
		}
	}
}
