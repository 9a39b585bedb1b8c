/*
 * Log entry that adds UIP hosting categories on top of the shared LogEntry base.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.UipHosting.Logging
{
    public class UipHostLogEntry : LogEntry
    {
        public UipHostLogEntry(string message, TraceEventType severity) : base(message, severity)
        {
            Categories.Add("UipHost");
        }

        /// <summary>
        /// Appends the system id and UIP id as text categories after the base constructor runs;
        /// this overload adds no UipHost category itself.
        /// </summary>
        public UipHostLogEntry(SystemId systemId, Guid uipId, string message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            Categories.Add(systemId.ToString());
            Categories.Add(uipId.ToString());
        }
    }
}
