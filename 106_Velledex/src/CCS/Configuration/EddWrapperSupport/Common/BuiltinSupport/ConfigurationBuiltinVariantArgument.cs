/*
 * Adapts a wrapper variant argument to the configuration builtin interface. GetVariant reads the
 * value and logs it at Information level before returning it. SetVariant writes a value back,
 * narrowing 64-bit integers to 32 bits first.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Velledex.CCS.Fdi.Core;
    using IWrapperVariantArgument = Velledex.CCS.Configuration.EddWrapper.Interop.IWrapperVariantArgument;

    /// <summary>
    /// Corresponds to the Wrapper Variant argument
    /// </summary>
    public class ConfigurationBuiltinVariantArgument : IConfigurationBuiltinVariantArgument, IConfigurationBuiltinArgument
    {
        private readonly WrapperVariantArgument _argument;
        private readonly ILogger _logger;
        public ConfigurationBuiltinVariantArgument(
            ref WrapperVariantArgument argument,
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
            var value = _argument.GetVariant();
            // Logs every read, including null values, under the General and BuiltinSupport
            // categories.
            _logger.Log(new LogEntry($"GetVariableValue: {value} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
            return value;
        }

        public void SetVariant(object value)
        {
            switch (value)
            {
                // Narrowing is checked: long 5 is stored as int 5, but long 3000000000 throws
                // OverflowException and nothing is written.
                case long _:
                    _argument.SetVariant(Convert.ToInt32(value));
                    break;

                // ulong 7 becomes uint 7, while ulong 5000000000 throws OverflowException.
                case ulong _:
                    _argument.SetVariant(Convert.ToUInt32(value));
                    break;

                // All other types, including null (which matches neither type pattern), are passed
                // through unchanged.
                default:
                    _argument.SetVariant(value);
                    break;
            }
        }
    }
}
