/*
 * Builds an information-level log entry whose message is the serialized diagnostic root object and
 * whose categories are the entity id followed by a category, which defaults to "Diagnostic".
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Diagnostics.JSON;
using System.Diagnostics;

namespace Velledex.CCS.Diagnostics
{
    public class DiagnosticLogEntry : LogEntry
    {
        public DiagnosticLogEntry(SystemId entity, RootObject rootObject, string category = "Diagnostic") : base("", TraceEventType.Information)
        {
            Categories.Add(entity.ToString());
            Categories.Add(category);

            Message = DiagnosticSerializer.Serialize(rootObject);
        }
    }
}
