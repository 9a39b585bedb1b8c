/*
 * Builds log entries that carry the UipActionsModel category. Every constructor chains to the
 * four-argument one, which lets UipRendererLogEntry add UipRenderer first and then appends
 * UipActionsModel. The SystemId and Guid overload also appends the system and UIP identifiers as
 * two more categories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipActionsModelLogEntry : UipRendererLogEntry
    {
        #region Constructor

        public UipActionsModelLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            this.Categories.Add("UipActionsModel");
        }
        public UipActionsModelLogEntry(object message, List<string> categories, TraceEventType severity): this(message, categories, null, severity)
        { }

        public UipActionsModelLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        public UipActionsModelLogEntry(object message, SystemId systemId, Guid uipId, TraceEventType severity) : this(message, null, severity)
        {
            // Runs after the chained constructors, so the categories end in the order UipRenderer,
            // UipActionsModel, system id, UIP id.
            this.Categories.Add(systemId.ToString());
            this.Categories.Add(uipId.ToString());
        }

        #endregion Constructor
    }
}
