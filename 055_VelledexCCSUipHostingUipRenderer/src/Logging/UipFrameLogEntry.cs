/*
 * Builds renderer log entries for the frame. The two- and three-argument constructors fill the
 * missing categories or extended properties with null and chain to the four-argument one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipFrameLogEntry : UipRendererLogEntry
    {
        #region Constructor

        public UipFrameLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            // The tag is the UipStandardAction string, added right after UipRendererLogEntry has
            // added UipRenderer.
            this.Categories.Add("UipStandardAction");
        }

        public UipFrameLogEntry(object message, List<string> categories, TraceEventType severity) : this(message, categories, null, severity)
        { }

        public UipFrameLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        #endregion Constructor
    }
}
