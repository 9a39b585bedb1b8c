/*
 * Holds an unsigned 64-bit value behind the wrapper's unsigned long-long argument interface,
 * tagged WrapperULONGLONG so readers that switch on GetArgumentType get the full value back.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Values
{
	public class WrapperSupportULONGLONGArgument : WrapperULONGLONGArgument
	{
		ulong _value;

		public WrapperSupportULONGLONGArgument(ulong value)
		{
			_value = value;
		}

		public WrapperArgumentTypeEnumerations GetArgumentType()
		{
			return WrapperArgumentTypeEnumerations.WrapperULONGLONG;
		}
		public ulong GetULONGLONG()
		{
			return _value;
		}
		public void SetULONGLONG(ulong value)
		{
			_value = value;
		}
	}
}
