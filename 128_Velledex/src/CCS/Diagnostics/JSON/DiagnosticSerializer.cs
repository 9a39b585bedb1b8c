/*
 * Turns a RootObject tree into a JSON string with Newtonsoft's JsonConvert, using default
 * settings.
 */
using Newtonsoft.Json;

namespace Velledex.CCS.Diagnostics.JSON
{
    public static class DiagnosticSerializer
    {
        public static string Serialize(RootObject rootObject)
        {
            return JsonConvert.SerializeObject(rootObject);
        }
    }
}
