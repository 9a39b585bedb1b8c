/*
 * Wraps an interop builtin argument list and turns each entry into a configuration-side argument
 * object picked by the type the entry reports. GetArgument reads the raw entry, switches on its
 * type, casts it to the matching interop subtype and wraps it together with the shared logger.
 * Reference arguments also receive the EDD service. Unrecognised types are logged as errors and
 * produce null. Construction and finalization each write a lifetime log entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    internal class ConfigurationBuiltinArgumentList : IConfigurationBuiltinArgumentList
    {
        private readonly WrapperBuiltinArgumentList _argumentList;
        private readonly ILogger _logger;
        private readonly IEddService _eddService;

        /// <summary>
        /// The argument list is held for both public methods; the EDD service is kept only to hand
        /// on to reference arguments.
        /// </summary>
        public ConfigurationBuiltinArgumentList(ref WrapperBuiltinArgumentList argumentList, ILogger logger, IEddService eddService)
        {
            _argumentList = argumentList;
            _logger = logger;
            _eddService = eddService;
            var logEvent = new LogEntry("ConfigurationBuiltinArgumentList created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logEvent);
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at no fixed time, so the logger must
        /// still accept calls then.
        /// </summary>
        ~ConfigurationBuiltinArgumentList()
        {
            var logEvent = new LogEntry("ConfigurationBuiltinArgumentList deleted", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logEvent);
        }

        /// <summary>
        /// Passes the count straight through from the interop list.
        /// </summary>
        public uint GetArgumentCount()
        {
            return _argumentList.GetArgumentCount();
        }

        public void GetArgument(uint nIndex, out IConfigurationBuiltinArgument builtinArgument)
        {
            // Starts from the default value because the interop call fills it through an out
            // parameter.
            var argument = default(WrapperArgument);

            _argumentList.GetArgument(nIndex, out argument);
            var argumentType = argument.GetArgumentType();

            // The reported type decides both the cast and the wrapper class, so each case must
            // pair a type with its own subtype.
            switch (argumentType)
            {
                case WrapperArgumentTypeEnumerations.WRAPPER_ARG_TYPE_VARIANT:
                    var variantArgument = (WrapperVariantArgument)argument;
                    builtinArgument = new ConfigurationBuiltinVariantArgument(ref variantArgument, _logger);
                    break;

                // This is the only wrapper that receives the EDD service, since reference
                // arguments resolve block information through it.
                case WrapperArgumentTypeEnumerations.WRAPPER_ARG_TYPE_BUILTIN_REFERENCE:
                    var referenceArgument = (WrapperBuiltinReferenceArgument)argument;
                    builtinArgument = new ConfigurationBuiltinReferenceArgument(ref referenceArgument, _logger, _eddService);
                    break;

                case WrapperArgumentTypeEnumerations.WRAPPER_ARG_TYPE_RESPONSE:
                    var uiResponseArgument = (WrapperBuiltinUIResponseArgument)argument;
                    builtinArgument = new ConfigurationBuiltinUIResponseArgument(ref uiResponseArgument, _logger);
                    break;

                case WrapperArgumentTypeEnumerations.WRAPPER_ARG_TYPE_ULONGLONG:
                    var intArgument = (WrapperULONGLONGArgument)argument;
                    builtinArgument = new ConfigurationULONGLONGArgument(ref intArgument, _logger);
                    break;

                case WrapperArgumentTypeEnumerations.WRAPPER_ARG_TYPE_LONGLONG:
                    var int64Argument = (WrapperLONGLONGArgument)argument;
                    builtinArgument = new ConfigurationLONGLONGArgument(ref int64Argument, _logger);
                    break;
                // Logs the unresolved type and returns null instead of throwing, so callers must
                // check the out value before using it.
                default:
                    _logger.Log(new LogEntry($"GetArgument cannot resolve {argumentType.ToString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Error));
                    builtinArgument = null;
                    break;
            }

        }
    }
}
