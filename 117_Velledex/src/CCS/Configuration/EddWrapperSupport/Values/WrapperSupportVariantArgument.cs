/*
 * Wraps any object as a variant wrapper argument, narrowing 64-bit integers to 32 bits both on
 * construction and in SetVariant.
 */
using System;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Values
{
	public class WrapperSupportVariantArgument : WrapperVariantArgument
	{
		object _value;

		public WrapperSupportVariantArgument(object value)
		{
			// Convert.ToUInt32 and Convert.ToInt32 throw OverflowException when the value does not
			// fit in 32 bits.
			if (value is ulong)
				_value = Convert.ToUInt32(value);
			else if (value is long)
				_value = Convert.ToInt32(value);
			else
				_value = value;
		}
		public WrapperArgumentTypeEnumerations GetArgumentType()
		{
			return WrapperArgumentTypeEnumerations.WrapperVariant;
		}
		public object GetVariant()
		{
			return _value;
		}
		public void SetVariant(object value)
		{
			if (value is ulong)
				_value = Convert.ToUInt32(value);
			else if (value is long)
				_value = Convert.ToInt32(value);
			else
				_value = value;
		}
	}
}
