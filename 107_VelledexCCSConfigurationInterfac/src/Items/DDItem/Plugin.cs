/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Plugin : NonValueItem
	{
		public Plugin(string name)
			: base(name)
		{
		}
	}
}
