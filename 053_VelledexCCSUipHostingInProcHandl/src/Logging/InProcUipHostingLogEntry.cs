using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;

[module: SuppressMessage("Microsoft.Maintainability", "CA1508:AvoidDeadConditionalCode", Scope = "type", Target = "Velledex.CCS.UipHosting.InProc.Handler.Logging.InProcUipHostingLogEntry", MessageId = "categories", Justification = "Message do not get made null by the validation. But they can get empty.")]
namespace Velledex.CCS.UipHosting.InProc.Handler.Logging
{
    /// <summary>
    /// An in proc Uip Hosting log entry.
    /// </summary>
	public class InProcUipHostingLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the InProcUipHostingLogEntry class.
        /// </summary>
        public InProcUipHostingLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity)
            : base(message, categories, extendedProperties, severity)
        {
            // Every entry is tagged with the in-process hosting category, whatever categories the
            // caller passed.
            Categories.Add(InProcUipHostingLoggerCategories.InProcUipHosting);
        }

        /// <summary>
        /// Initializes a new instance of the InProcUipHostingLogEntry class.
        /// </summary>
        public InProcUipHostingLogEntry(object message, List<string> categories, TraceEventType severity)
            : this(message, categories, null, severity)
        {   
        }

        /// <summary>
        /// Initializes a new instance of the InProcUipHostingLogEntry class.
        /// </summary>
        public InProcUipHostingLogEntry(object message, TraceEventType severity)
            : this(message, null, severity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InProcUipHostingLogEntry class.
        /// </summary>
        public InProcUipHostingLogEntry(object message, SystemId systemId, Guid uipId, TraceEventType severity)
            : this(message, null, severity)
        {
            // Adds the device id and UIP id as extra categories so entries can be filtered per
            // device and per UIP.
            Categories.Add(systemId.ToString());
            Categories.Add(uipId.ToString());
        }
    }
}
