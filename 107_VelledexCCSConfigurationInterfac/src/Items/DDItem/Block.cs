/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Block : NonValueItem
	{
		public Block(string name)
			: base(name)
		{
		}
	}
}
