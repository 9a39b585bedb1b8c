/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Chart : NonValueItem
	{
		public Chart(string name)
			: base(name)
		{
		}
	}
}
