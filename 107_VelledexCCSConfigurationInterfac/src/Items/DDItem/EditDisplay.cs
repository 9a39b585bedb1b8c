/*
 * Named non-value item with no members beyond the inherited name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class EditDisplay : NonValueItem
	{
		public EditDisplay(string name)
			: base(name)
		{
		}
	}
}
