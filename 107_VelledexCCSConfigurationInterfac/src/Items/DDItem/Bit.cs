/*
 * Value item whose only state is the inherited, null-checked name.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class Bit : ValueItem
	{
		public Bit(string name)
			: base(name)
		{
		}
	}
}
