/*
 * Named non-value item; it adds nothing beyond the inherited null-checked name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Axis : NonValueItem
	{
		public Axis(string name)
			: base(name)
		{
		}
	}
}
