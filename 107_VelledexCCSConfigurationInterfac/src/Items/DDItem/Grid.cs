/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Grid : NonValueItem
	{
		public Grid(string name)
			: base(name)
		{
		}
	}
}
