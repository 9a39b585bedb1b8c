/*
 * Two log entry types, each passing message, categories and severity to LogEntry and then adding a
 * fixed category that names its source component. Entries from the device model administrator or
 * the modified variable list handler can therefore be picked out by category.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceModel.Core
{
    internal class DeviceModelAdministratorLogEntry : LogEntry
    {
        public DeviceModelAdministratorLogEntry(object message, IEnumerable<string> categories, TraceEventType severity)
            : base(message, categories, severity)
        {
            this.Categories.Add("DeviceModelAdministrator");
        }
    }

    internal class ModifiedVariableListHandlerLogEntry : LogEntry
    {
        public ModifiedVariableListHandlerLogEntry(object message, IEnumerable<string> categories, TraceEventType severity)
            : base(message, categories, severity)
        {
            this.Categories.Add("ModifiedVariableListHandler");
        }
    }
}
