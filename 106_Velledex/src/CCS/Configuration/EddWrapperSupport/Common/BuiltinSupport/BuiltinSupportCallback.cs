/*
 * Bridges builtin calls from the EDD wrapper to the FDI builtin implementations. The wrapper calls
 * ExecuteBuiltin with a call handle, a builtin enum and a native argument list. The callback looks
 * up the call's context, maps the enum to a builtin type, asks the factory for that builtin and
 * runs it. Any exception becomes a logged failure code instead of reaching the wrapper.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Configuration.EddWrapper.Interop;
    using Velledex.CCS.Fdi.Core;

    public class BuiltinSupportCallback : global::EddWrapper.IBuiltinSupportCallback
    {
        /// <summary>
        /// Factory that hands out the builtin implementation for a resolved builtin type; set once
        /// at construction.
        /// </summary>
        private readonly IBuiltinFactory builtinResolver;
        private readonly ILogger logger;
        private readonly IEddService eddService;
        private readonly ICallContextManager callContextManager;
        /// <summary>
        /// Maps wrapper builtin enum values to the builtin types the factory understands; created
        /// here rather than injected.
        /// </summary>
        private readonly BuiltinTypeResolver builtinTypeResolver;

        /// <summary>
        /// A null factory, data source or logger throws ArgumentNullException. eddService and
        /// callContextManager are stored as given; a null callContextManager would make every
        /// ExecuteBuiltin call end in the general catch and return COMPRETURN_FAILURE.
        /// </summary>
        public BuiltinSupportCallback(ref IBuiltinFactory builtinResolver, IDataSource dataSource, ILogger logger, IEddService eddService, ICallContextManager callContextManager)
        {
            if (builtinResolver == null)
            {
                throw new ArgumentNullException(nameof(builtinResolver));
            }
            
            if (dataSource == null)
            {
                throw new ArgumentNullException(nameof(dataSource));
            }
            
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            
            this.builtinResolver = builtinResolver;
            this.logger = logger;
            this.eddService = eddService;
            this.callContextManager = callContextManager;
            this.builtinTypeResolver = new BuiltinTypeResolver();
            LogEntry entry = new LogEntry("BuiltinSupportCallback created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            logger.Log(entry);
        }

        /// <summary>
        /// Returns the builtin's own completion code on success and COMPRETURN_FAILURE whenever any
        /// step throws, so callers on the wrapper side get a code rather than an exception from
        /// this method.
        /// </summary>
        public WrapperBuiltinCompletionReturnCode ExecuteBuiltin(uint callHandle, WrapperBuiltinEnumerations wrapperBuiltinEnum, WrapperBuiltinArgumentList argumentList)
        {
            WrapperBuiltinCompletionReturnCode results;
            try
            {
                // If the lookup for this handle throws, the catches below handle it like any other
                // error and the builtin is never resolved.
                var callContext = this.callContextManager.GetCallContext(callHandle);
                this.logger.Log(new LogEntry(string.Format("Execute Builtin {0} ", wrapperBuiltinEnum), new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
                // Resolves the enum, fetches the builtin and runs it against the call's context,
                // with the native arguments wrapped together with the logger and EDD service. The
                // builtin's return value is cast straight to the wrapper's completion code, so the
                // two must share the same numbering.
                results = (WrapperBuiltinCompletionReturnCode)this.builtinResolver.GetBuiltin(this.builtinTypeResolver.Resolve(wrapperBuiltinEnum)).Execute(callContext.Context, new ConfigurationBuiltinArgumentList(ref argumentList, this.logger, this.eddService));
                this.logger.Log(new LogEntry(string.Format("Builtin {0} returned {1}", wrapperBuiltinEnum, results), new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
            }
            catch (Velledex.CCS.Common.Status.StatusException ex)
            {
                LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "BuiltinSupport" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                // Error entries pass through ShouldLog first, unlike the information entries
                // above, which are logged directly.
                if (this.logger.ShouldLog(logEntry))
                {
                    this.logger.Log(logEntry);
                }

                // Status errors are collapsed into the generic failure code, and the exception
                // itself survives only in the log entry's Exception property.
                results = WrapperBuiltinCompletionReturnCode.COMPRETURN_FAILURE;
            }
            catch (Exception ex)
            {
                LogEntry logEntry = new LogEntry("Unhandled exception occurred.", new List<string> { "General", "BuiltinSupport" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                if (this.logger.ShouldLog(logEntry))
                {
                    this.logger.Log(logEntry);
                }

                results = WrapperBuiltinCompletionReturnCode.COMPRETURN_FAILURE;
            }

            return results;
        }
    }
}
