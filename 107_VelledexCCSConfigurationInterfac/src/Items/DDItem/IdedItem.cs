/*
 * Base for named items: stores a Name fixed at construction, throwing ArgumentNullException when
 * it is null.
 */
using System;

namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public abstract class IdedItem : DdItem
	{
		public string Name
		{
			get;
			private set;
		}

		protected IdedItem(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			Name = name;
		}
	}
}
