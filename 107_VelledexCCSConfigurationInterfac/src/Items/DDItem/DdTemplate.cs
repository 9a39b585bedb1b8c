/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class DdTemplate : NonValueItem
	{
		public DdTemplate(string name)
			: base(name)
		{
		}
	}
}
