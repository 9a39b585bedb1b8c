/*
 * Builds log entries for communication code, tagging each with the given name and a fixed
 * "Communication" category.
 */
namespace Velledex.CCS.Communication.Hsi.Common
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Diagnostics;

    using Velledex.CCS.Common.Logging.Interfaces;

    #endregion

    /// <summary>
    /// Logging for Communication Managers
    /// </summary>
    public  class CommLogEntry : LogEntry
    {
        /// <summary>
        /// Text is formatted as "name: message", so name "Port1" with message "timeout" yields
        /// "Port1: timeout".
        /// </summary>
        public CommLogEntry(string name, object message, TraceEventType severity)
            : base(
                string.Format("{0}: {1}", name, message),
                new List<string>() { name, "Communication" },
                severity)
        {
        }
    }
}
