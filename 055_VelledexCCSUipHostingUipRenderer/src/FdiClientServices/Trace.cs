/*
 * Adapts Fdi.Frame tracing calls onto the host's ILogger. Both public methods first map the
 * incoming TraceEventTypes value through GetTraceLevel. That gives a System.Diagnostics
 * TraceEventType and a private level, which GetTraceLevelString turns into a padded label for one
 * formatted line. TraceData also flattens its extra arguments into a DATA section, expanding any
 * enumerable argument into its items. Each call produces exactly one LogEntry, and the class keeps
 * no state besides the injected logger.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Fdi.Frame;
using TraceEventType = System.Diagnostics.TraceEventType;

namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
    /// <summary>
    /// Instances hold only the logger, so every trace call is independent of earlier ones.
    /// </summary>
    public class Trace : ITrace
    {
        /// <summary>
        /// Receives every entry built here; it is not checked for null in the constructor, so a
        /// null logger fails only at the first trace call.
        /// </summary>
        private readonly ILogger _logger;

        // A trace-level enumeration.
        [Flags]
        private enum TraceLevelEnum
        {
            /// <summary>
            /// Each description is padded to ten characters so the level label takes the same width
            /// in every logged line.
            /// </summary>
            [Description("NONE_0    ")] NONE_0 = 0,
            [Description("CRITICAL_1")] CRITICAL_1,
            [Description("ERROR_2   ")] ERROR_2,
            [Description("WARNING_4 ")] WARNING_4,
            [Description("INFO_8    ")] INFO_8,
            [Description("VERBOSE_16")] VERBOSE_16
        }
        /// <summary>
        /// UIPRenderer DI Constructor
        /// </summary>
        /// <param name="logger">UIPRenderer Logger</param>
        public Trace(ILogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Builds "UIP TraceLevel: &lt;label&gt; [classification] message\tDATA: &lt;data&gt;" and
        /// logs it with the mapped event type. Each argument is written in its string form. An
        /// enumerable argument is then followed by its items in braces. Arguments are joined with
        /// no separator except the ", " added after an enumerable's closing brace. For data holding
        /// one int array {1, 2}, the DATA part becomes "System.Int32[]{1,2}". A null data array
        /// leaves the DATA part empty.
        /// </summary>
        public void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data)
        {
            // Initialize locals.
            object[] dataCol = null;
            TraceLevelEnum traceLevel;
            TraceEventType traceEventType;
            string traceFullMessage = string.Empty;
            string traceFullData = string.Empty;

            #region Generate the log clasification message out of the event type.
            // The out parameter supplies the level used for the text label, while the returned
            // value becomes the LogEntry severity.
            traceEventType = GetTraceLevel(eventType, out traceLevel);
            traceFullMessage = string.Format("UIP TraceLevel: {0} [{1}] {2}",
                GetTraceLevelString(traceLevel),
                classification,
                message);
            #endregion

            #region Generate the log data message.

            if (data != null)
            {
                dataCol = data;
                int j = 0;
                // j advances alongside the foreach, so dataCol[j] is always the same object as
                // dataElement.
                foreach (object dataElement in dataCol)
                {
                    // Add an open brackets before and close bracket after.
                    object obj = dataCol[j];
                    traceFullData += string.Format("{0}", dataCol[j]);
                    // The element's own text has already been appended; only enumerables get the
                    // extra bracketed item list after it.
                    if ((obj as IEnumerable) != null)
                    {
                        traceFullData += "{"; // Open bracket.
                        
                        // The enumerator is disposed in the finally block so an enumerator holding
                        // resources is released even if formatting an item throws.
                        var enumerator = ((IEnumerable)obj).GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())   // Scan the array list.
                            {
                                object arrayElement = enumerator.Current;

                                // Put the entries in the debug viewer message.
                                traceFullData += string.Format("{0},", arrayElement);
                            }
                        }
                        finally
                        {
                            if (enumerator as IDisposable != null)
                            {
                                (enumerator as IDisposable).Dispose();
                            }
                        }
                        // Replace the trailing comma with the close bracket.
                        if (traceFullData.LastIndexOf(',') >= 0)
                        {
                            // Cuts everything from the last comma onward and closes the brace:
                            // "{1,2," becomes "{1,2}, ", and the trailing ", " separates this
                            // argument from the next one.
                            traceFullData = traceFullData.Remove(traceFullData.LastIndexOf(',')) + "}, "; // Close bracket.
                        }
                    }
                    j++;
                }
                // Drop the trailing comma.
                if (traceFullData.EndsWith(", "))
                {
                    // Removing from the last comma strips the ", " left by a final enumerable
                    // argument, so the DATA text does not end in a separator.
                    traceFullData = traceFullData.Remove(traceFullData.LastIndexOf(','));
                }
            }
            // Complete the data.
            traceFullMessage = string.Format("{0}\tDATA: {1}", traceFullMessage, traceFullData);
            #endregion

            // Add to the list.
            _logger.Log(new LogEntry(traceFullMessage, traceEventType));
        }

        /// <summary>
        /// Same mapping and label as TraceData but with a "TraceLevel:" prefix and no DATA section,
        /// for events that carry only a message.
        /// </summary>
        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            // Initialize locals.
            TraceLevelEnum traceLevel;
            TraceEventType traceEventType;
            string traceFullMessage;

            // Convert the UIP trace event type to Event log level.
            traceEventType = GetTraceLevel(eventType, out traceLevel);

            // Generate the log clasification message out of the event type.
            traceFullMessage = string.Format("TraceLevel: {0} [{1}] {2}",
                GetTraceLevelString(traceLevel),
                classification,
                message);

            // Add to the list.
            _logger.Log(new LogEntry(traceFullMessage, traceEventType));
        }
        /// <summary>
        /// Get the trace level string.
        /// </summary>
        /// <remarks>
        /// A method to get the trace level friendly description in string,
        /// falling back to the enumeration name when no description exists.
        /// </remarks>
        /// <param name="traceLevel">Trace level</param>
        /// <returns>The trace level string.</returns>
        private static string GetTraceLevelString(TraceLevelEnum traceLevel)
        {
            // Reflection looks up the enum field named by the value's ToString and reads its
            // DescriptionAttribute; for ERROR_2 this yields "ERROR_2   ".
            var enumAttributes = (DescriptionAttribute[])
            traceLevel.GetType().GetField(traceLevel.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // With no description on the field, the plain member name is returned without padding.
            if (enumAttributes.Length == 0)
            {
                return traceLevel.ToString();
            }
            return enumAttributes[0].Description;
        }

        // Methods.

        /// <summary>
        /// Gets trace level.
        /// </summary>
        /// <remarks>
        /// A method which maps the trace event type to the corresponding
        /// system trace event type and trace level.
        /// </remarks>
        /// <param name="eventType">Event type</param>
        /// <param name="traceLevel">Trace level</param>
        /// <returns>TraceEventType object - carrying the corresponding value</returns>
        private TraceEventType GetTraceLevel(TraceEventTypes eventType, out TraceLevelEnum traceLevel)
        {
            // Initialize the default result.
            var outTraceEventType = TraceEventType.Information;

            // Each known event type maps one-to-one onto the matching diagnostics severity and
            // level. None and any unlisted value both log as Information with the NONE_0 label, so
            // no input is rejected.
            switch (eventType)
            {
                case TraceEventTypes.None:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Information;
                        traceLevel = TraceLevelEnum.NONE_0;
                        break;
                    };
                case TraceEventTypes.Critical:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Critical;
                        traceLevel = TraceLevelEnum.CRITICAL_1;
                        break;
                    };
                case TraceEventTypes.Error:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Error;
                        traceLevel = TraceLevelEnum.ERROR_2;
                        break;
                    };
                case TraceEventTypes.Warning:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Warning;
                        traceLevel = TraceLevelEnum.WARNING_4;
                        break;
                    };
                case TraceEventTypes.Information:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Information;
                        traceLevel = TraceLevelEnum.INFO_8;
                        break;
                    };
                case TraceEventTypes.Verbose:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Verbose;
                        traceLevel = TraceLevelEnum.VERBOSE_16;
                        break;
                    };
                default:
                    {
                        // Initialize.
                        outTraceEventType = TraceEventType.Information;
                        traceLevel = TraceLevelEnum.NONE_0;
                        break;
                    };
            }
            // Every branch assigns traceLevel, which the compiler requires of an out parameter
            // before the method returns.
            return outTraceEventType;
        }
    }
}
