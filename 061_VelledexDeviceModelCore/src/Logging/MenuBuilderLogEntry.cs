/*
 * Defines a log entry for menu building that adds the "MenuBuilder" category to whatever the base
 * device-screen entry sets, in each constructor, including the informational one that chains to
 * the first.
 */
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common.Logging;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.DeviceModel.Core.Logging
{
    public class MenuBuilderLogEntry : DeviceScreenLogEntry
    {
        public MenuBuilderLogEntry(string message, TraceEventType severity) : base(message, severity)
        {
            Categories.Add("MenuBuilder");
        }

        /// <summary>
        /// An informational entry.
        /// </summary>
        public MenuBuilderLogEntry(string message) : this(message, TraceEventType.Information)
        {
        }

        /// <summary>
        /// The category is added after the base constructor has run with categoriesToLog, whatever
        /// that sequence holds.
        /// </summary>
        public MenuBuilderLogEntry(SystemId systemId, string message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(systemId, message, categoriesToLog, severity)
        {
            Categories.Add("MenuBuilder");
        }
    }
}
