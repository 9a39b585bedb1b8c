/*
 * Adapts a wrapper unsigned 64-bit argument to the variant interface. GetVariant returns the
 * stored value boxed as object. SetVariant converts any incoming value to ulong, and
 * GetArgumentType reports Variant.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Configuration.EddWrapper.Interop;
    using Velledex.CCS.Fdi.Core;
    using System;

    /// <summary>
    /// Corresponds to the Wrapper ULONGLONG argument
    /// </summary>
    public class ConfigurationULONGLONGArgument : IConfigurationBuiltinVariantArgument, IConfigurationBuiltinArgument
    {
        private WrapperULONGLONGArgument _argument;
        private readonly ILogger _logger;
        public ConfigurationULONGLONGArgument(
            ref WrapperULONGLONGArgument argument,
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
            return _argument.GetULONGLONG();
        }

        public void SetVariant(object value)
        {
            // Convert.ToUInt64 turns null into 0 and throws OverflowException for negative input
            // such as -1, leaving the stored value unchanged.
            _argument.SetULONGLONG(Convert.ToUInt64(value));
        }
    }
}
