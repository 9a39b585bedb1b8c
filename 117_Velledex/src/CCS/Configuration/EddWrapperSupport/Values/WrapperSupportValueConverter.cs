/*
 * Moves values across the wrapper boundary both ways: ConvertToWrapperValue picks an argument
 * class by the value's runtime type, and ConvertToObject reads the value back by switching on the
 * type tag the argument reports.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Values
{
	public class WrapperSupportValueConverter
	{
		public void ConvertToWrapperValue(object value, out WrapperValueArgument wrapperArgument)
		{
			// ulong and long are tested first so they keep all 64 bits, which the variant argument
			// would narrow to 32.
			if (value is ulong)
				wrapperArgument = new WrapperSupportULONGLONGArgument((ulong)value);
			else if (value is long)
				wrapperArgument = new WrapperSupportLONGLONGArgument((long)value);
			else
				wrapperArgument = new WrapperSupportVariantArgument(value);
		}

		public void ConvertToObject(WrapperValueArgument wrapperArgument, out object value)
		{
			//Check for null
			if (wrapperArgument == null)
				value = null;
			else
			{
				WrapperArgumentTypeEnumerations argumentType = wrapperArgument.GetArgumentType();

				// Each cast relies on the reported tag matching the argument's real interface; an
				// unknown tag yields null.
				switch (argumentType)
				{
					case WrapperArgumentTypeEnumerations.WrapperVariant:
						value = ((IWrapperVariantArgument)wrapperArgument).GetVariant();
						break;
					case WrapperArgumentTypeEnumerations.WrapperULONGLONG:
						value = ((IWrapperULONGLONGArgument)wrapperArgument).GetULONGLONG();
						break;
					case WrapperArgumentTypeEnumerations.WrapperLONGLONG:
						value = ((IWrapperLONGLONGArgument)wrapperArgument).GetLONGLONG();
						break;
					default:
						value = null;
						break;
				}
			}
		}
	}
}
