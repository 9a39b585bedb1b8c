using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceModel.Core.DeviceModelLogEntry
{
    /// <summary>
    /// Encapsulation of the timestamps of the key milestones during Node Model creation.
    /// </summary>
    public class NodeModelFactoryLogEntry : LogEntry
    {
        /// <summary>
        /// NodeModelFactoryLogEntry
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <param name="categoriesToLog">The log category to log.</param>
        /// <param name="severity">The log severity. Note: the logging infrastructure may elect to only log messages at a prescribed severity or higher.</param>
        public NodeModelFactoryLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            // Runs after the base constructor has filled Categories from categoriesToLog, so every
            // entry is tagged "NodeModelFactory" as well as with the caller's categories, even
            // when categoriesToLog is empty.
            Categories.Add("NodeModelFactory");
        }
    }
}
