/*
 * Maps an entry from the CCS logging interface onto the Orthrus core entry type by copying
 * message, categories, event id, priority, extended properties and severity. The adapter calls it
 * before handing any entry onward.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Orthrus.Logger.LogComponents;
using Velledex.Orthrus.Logger.LogHelpers;
namespace Velledex.Orthrus.CCSLogAdapter.Converters
{
    internal static class CCS2CoreConverter
    {
        public static OrthrusLogEntry ConvertToCoreLogEntry(this LogEntry ccsLogEntry)
        {
            // Any other property of the core entry keeps whatever its constructor sets.
            return new OrthrusLogEntry()
            {
                Message = ccsLogEntry.Message,
                Categories = ccsLogEntry.Categories,
                EventId = ccsLogEntry.EventId,
                Priority = ccsLogEntry.Priority,
                ExtendedProperties = ccsLogEntry.ExtendedProperties,
                Severity = ccsLogEntry.Severity
            };
        }
    }
}
