/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Collection : NonValueItem
	{
		public Collection(string name)
			: base(name)
		{
		}
	}
}
