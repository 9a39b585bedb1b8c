using System.Diagnostics;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// The log entry of the communication bridge and its comm server client: an FdiCommLogEntry, so it carries the
    /// "FDI Comm Server" and "Communication" categories and the constructors' extra category.
    /// </summary>
    public class BridgeLogEntry : FdiCommLogEntry
    {
        public BridgeLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
        }

        public BridgeLogEntry(string message, string category, TraceEventType severity)
            : base(message, category, severity)
        {
        }

        /// <param name="source">The device or item the entry is about; it is added as a category.</param>
        public BridgeLogEntry(string source, string message, string category, TraceEventType severity)
            : base(source, message, category, severity)
        {
        }
    }
}
