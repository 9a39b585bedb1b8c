/*
 * Extension methods that turn an OrthrusLogEntry into one string. The result is compact JSON of
 * the whole entry, a category-prefixed message, or the message text alone.
 */
using Velledex.Orthrus.Logger.LogComponents;
using Newtonsoft.Json;

namespace Velledex.Orthrus.Logger.LogHelpers
{
    public static class LogEntryPrettyPrinter
    {
        public static string PrettifyForLog(this OrthrusLogEntry logEntry)
        {
            // Null properties are left out, and reference cycles are skipped rather than throwing
            // during serialization.
            var settings = new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                StringEscapeHandling = StringEscapeHandling.Default,
                NullValueHandling = NullValueHandling.Ignore
            };

            var result = Newtonsoft.Json.JsonConvert.SerializeObject(logEntry, Newtonsoft.Json.Formatting.None, settings);
            return result;
        }

        public static string PrettifyForLogcatLog(this OrthrusLogEntry logEntry)
        {
            var res = "";
            // Needs Categories to be non-null. Example: ["Net","UI"] with "hi" gives "Net, UI, hi".
            foreach (var category in logEntry.Categories)
            {
                res += $"{category}, ";
            }
            // A null Message adds nothing, which leaves the trailing ", " of the last category in
            // place.
            res += logEntry.Message?.ToString();

            return res;
        }

        public static string PrettifyForSimpleLog(this OrthrusLogEntry logEntry)
        {
            var res = "";
            // A null Message yields an empty string rather than null.
            res += logEntry.Message?.ToString();
            return res;
        }
    }
}
