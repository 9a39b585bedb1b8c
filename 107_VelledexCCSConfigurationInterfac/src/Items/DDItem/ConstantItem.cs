/*
 * Wraps one value of any type, throwing ArgumentNullException for null; Value cannot change after
 * construction.
 */
using System;

namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
	public class ConstantItem : DdItem
	{
		public object Value
		{
			get;
			private set;
		}

		public ConstantItem(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			Value = value;
		}
	}
}
