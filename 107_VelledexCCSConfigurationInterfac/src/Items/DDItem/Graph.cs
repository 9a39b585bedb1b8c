/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Graph : NonValueItem
	{
		public Graph(string name)
			: base(name)
		{
		}
	}
}
