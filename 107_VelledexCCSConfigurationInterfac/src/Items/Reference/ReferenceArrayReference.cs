/*
 * Reference that adds only a Name, stored exactly as given after the base constructor runs.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
	public class ReferenceArrayReference : Reference
	{
		public string Name
		{
			get;
			private set;
		}

		public ReferenceArrayReference(DdItemReferenceIdentifier identifier, DdItem ddItem, string name)
			: base(identifier, ddItem)
		{
			Name = name;
		}
	}
}
