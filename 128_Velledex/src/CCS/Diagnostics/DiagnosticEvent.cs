/*
 * Empty base type from which diagnostic event classes derive.
 */
using Velledex.CCS.Diagnostics.JSON;

namespace Velledex.CCS.Diagnostics
{
    public class DiagnosticEvent
    {
    }
}
