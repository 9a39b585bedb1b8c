namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Wrapper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Velledex.CCS.Configuration.EddWrapper.Interop;

    /// <summary>
    /// IEddWrapper.SetTraceEventCallback expects values of type WrapperTraceEventType.  
    /// These values will need to be translated to System.Diagnostics.TraceEventType.
    /// </summary>
    internal class WrapperEventMapper
    {
        /// <summary>
        /// Every wrapper trace type needs an entry here; a value added to the wrapper enum without
        /// one makes conversion throw instead of falling back.
        /// </summary>
        private static readonly Dictionary<WrapperTraceEventTypeEnum, TraceEventType> EventTypesMap = new Dictionary<WrapperTraceEventTypeEnum, TraceEventType>()
        {
            { WrapperTraceEventTypeEnum.TraceCritical,      TraceEventType.Critical},
            { WrapperTraceEventTypeEnum.TraceError,         TraceEventType.Error},
            { WrapperTraceEventTypeEnum.TraceInformation,   TraceEventType.Information},
            { WrapperTraceEventTypeEnum.TraceResume,        TraceEventType.Resume},
            { WrapperTraceEventTypeEnum.TraceStart,         TraceEventType.Start},
            { WrapperTraceEventTypeEnum.TraceStop,          TraceEventType.Stop},
            { WrapperTraceEventTypeEnum.TraceSuspend,       TraceEventType.Suspend},
            { WrapperTraceEventTypeEnum.TraceTransfer,      TraceEventType.Transfer},
            { WrapperTraceEventTypeEnum.TraceVerbose,       TraceEventType.Verbose},
            { WrapperTraceEventTypeEnum.TraceWarning,       TraceEventType.Warning}
        };

        /// <summary>
        /// Convert an extern wrapper enum harness enum instance representing a <see cref="System.Diagnostics.TraceEventType"/> instance.
        /// </summary>
        /// <param name="eTraceType">Enum instance that needs to be converted.</param>
        /// <returns>The equivalent <see cref="System.Diagnostics.TraceEventType"/>instance. </returns>
        public TraceEventType ConvertWrapperTraceEventToLogger(WrapperTraceEventTypeEnum eTraceType)
        {
            // This initial value is never returned: TryGetValue overwrites it, and a miss throws
            // before the return.
            TraceEventType type = TraceEventType.Error;

            if (!EventTypesMap.TryGetValue(eTraceType, out type))
            {
                // The exception reaches the caller, so both ShouldLog and Log on EddWrapperLogger
                // throw for an unmapped trace type.
                throw new KeyNotFoundException($"WrapperTraceEventTypeEnum {eTraceType} not found");
            }

            return type;
        }
    }
}
