/*
 * Adapts a wrapper signed 64-bit argument to the variant interface. GetVariant returns the stored
 * value boxed as object. SetVariant converts any incoming value to long, and GetArgumentType
 * reports Variant so callers treat it like the general variant argument.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Configuration.EddWrapper.Interop;
    using Velledex.CCS.Fdi.Core;
    using System;

    /// <summary>
    /// Corresponds to the Wrapper LONGLONG argument
    /// </summary>
    public class ConfigurationLONGLONGArgument : IConfigurationBuiltinVariantArgument, IConfigurationBuiltinArgument
    {
        private WrapperLONGLONGArgument _argument;
        private readonly ILogger _logger;
        public ConfigurationLONGLONGArgument(
            ref WrapperLONGLONGArgument argument,
            ILogger logger)
        {
            _argument = argument;
            _logger = logger;
        }

        public ConfigurationArgumentTypeEnumerations GetArgumentType()
        {
            return ConfigurationArgumentTypeEnumerations.Variant;
        }

        public object GetVariant()
        {
            return _argument.GetLONGLONG();
        }

        public void SetVariant(object value)
        {
            // Convert.ToInt64 accepts int 7 or the string "7", turns null into 0, and throws
            // OverflowException for a ulong above long.MaxValue.
            _argument.SetLONGLONG(Convert.ToInt64(value));
        }
    }
}
