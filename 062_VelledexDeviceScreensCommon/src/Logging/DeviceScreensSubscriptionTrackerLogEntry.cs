using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.Common.Logging
{
    /// <summary>
    /// Device Screen Subscription Tracker log entry class
    /// </summary>
    public class DeviceScreensSubscriptionTrackerLogEntry : LogEntry
    {
        /// <summary>
        /// Device Screen Subscription Tracker Log entry constructor
        /// </summary>
        /// <param name="message">log message</param>
        /// <param name="severity">log entry severity</param>
        public DeviceScreensSubscriptionTrackerLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            // The tag here is "DeviceScreensSubscriptionsTracker", with "Subscriptions" plural,
            // which differs from the class name. Anything that matches on the category must use
            // this exact string.
            Categories.Add("DeviceScreensSubscriptionsTracker");
        }

        /// <summary>
        /// Device Screen Subscription Tracker Log entry constructor
        /// </summary>
        /// <param name="systemId">log system id</param>
        /// <param name="message">log message</param>
        /// <param name="categoriesToLog">log categories</param>
        /// <param name="severity">log entry severity</param>
        public DeviceScreensSubscriptionTrackerLogEntry(SystemId systemId, string message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            // This overload tags with the system id only, not the tracker category. Routing such
            // entries to the tracker needs the caller to pass that category in categoriesToLog.
            // The id is added after the caller's categories.
            Categories.Add(systemId.ToString());
        }
    }
}
