/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Image : NonValueItem
	{
		public Image(string name)
			: base(name)
		{
		}
	}
}
