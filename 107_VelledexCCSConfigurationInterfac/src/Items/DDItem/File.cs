/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class File : NonValueItem
	{
		public File(string name)
			: base(name)
		{
		}
	}
}
