/*
 * Named non-value item that also keeps an unsigned ItemId set once at construction.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class List : NonValueItem
	{
		public uint ItemId
		{
			get;
			private set;
		}

		public List(string name, uint itemId)
			: base(name)
		{
			ItemId = itemId;
		}
	}
}
