/*
 * Holds a signed 64-bit value behind the wrapper's long-long argument interface, tagged
 * WrapperLONGLONG so WrapperSupportValueConverter can cast it and read it back without loss.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Values
{
	public class WrapperSupportLONGLONGArgument : WrapperLONGLONGArgument
	{
		long _value;

		public WrapperSupportLONGLONGArgument(long value)
		{
			_value = value;
		}

		public WrapperArgumentTypeEnumerations GetArgumentType()
		{
			return WrapperArgumentTypeEnumerations.WrapperLONGLONG;
		}
		public long GetLONGLONG()
		{
			return _value;
		}
		public void SetLONGLONG(long value)
		{
			_value = value;
		}
	}
}
