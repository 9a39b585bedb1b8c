namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Wrapper
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Velledex.CCS.Configuration.EddWrapper.Interop;

    /// <summary>
    /// Implementation IWrapperLogger which is used by the CCS Wrapper to log enetity from the CCS wrapper to SIMON.
    /// </summary>
    /// <seealso cref="global::EddWrapper.IWrapperLogger" />
    public class EddWrapperLogger : global::EddWrapper.IWrapperLogger
    {
        /// <summary>
        /// Not checked for null here; construction through WrapperFactory guarantees a non-null
        /// logger, direct construction does not.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// character delimiter used to specify multiple log categories in a 'category' input parameter.
        /// For example, if the SetTraceCallback 'category' value attribute
        /// is "General;EDD", <see cref="EddWrapperLogger"/> will call <see cref="ILogger.ShouldLog(LogEntry)"/>
        /// with the <see cref="LogEntry.Categories"/> set to both the General and EDD values.
        /// </summary>
        public static char CategoryDelimiter = ';';

        public EddWrapperLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        ///     Determines if a specific string message should be logged to SIMON.
        /// </summary>
        /// <param name="sMessage">
        /// Message which is to be logged in SIMON.
        /// </param>
        /// <param name="sCategory">
        /// Category which to be identified the type of message to be logged into SIMON.
        /// </param>
        /// <param name="eTraceType">
        /// Event type indication whether event is an error, a warning, informational or verbose.
        /// </param>
        /// <returns>
        ///     true if the message should be logged; otherwise false.
        /// </returns>
        public bool ShouldLog(string sMessage, string sCategory, WrapperTraceEventTypeEnum eTraceType)
        {
            TraceEventType traceType;
            var mapper = new WrapperEventMapper();
            // A new mapper is created per call; the map it reads is static, so this costs only the
            // allocation.
            traceType = mapper.ConvertWrapperTraceEventToLogger(eTraceType);
            // The same category string gives the same list in ShouldLog and Log, so the filtering
            // decision and the logged entry agree.
            var categories = GetCategories(sCategory);
            var entry = new LogEntry(sMessage, categories, traceType);
            return _logger.ShouldLog(entry);
        }

        private List<string> GetCategories(string sCategory)
        {
            var categories = new List<string>();
            // A null category throws NullReferenceException. Empty parts are kept, so
            // "General;;EDD" gives three categories, the middle one an empty string.
            var cats = sCategory.Split(CategoryDelimiter);

            for (int i = 0; i < cats.Length; i++)
            {
                string cat = cats[i];
                // Surrounding spaces are trimmed so " EDD" matches the EDD category; inner spaces
                // are kept.
                categories.Add(cat.Trim());
            }

            return categories;
        }

        /// <summary>
        ///     Logs a specific string message to SIMON.
        /// </summary>
        /// <param name="sMessage">
        /// Message which is to be logged in SIMON.
        /// </param>
        /// <param name="sCategory">
        /// Category which to be identified the type of message to be logged into SIMON.
        /// </param>
        /// <param name="eTraceType">
        /// Event type indication whether event is an error, a warning, informational or verbose.
        /// </param>
        public void Log(string sMessage, string sCategory, WrapperTraceEventTypeEnum eTraceType)
        {
            TraceEventType traceType;
            var mapper = new WrapperEventMapper();
            traceType = mapper.ConvertWrapperTraceEventToLogger(eTraceType);
            var categories = GetCategories(sCategory);
            var entry = new LogEntry(sMessage, categories, traceType);
            // Logs without consulting ShouldLog, so filtering relies on the caller calling
            // ShouldLog first.
            _logger.Log(entry);
        }
    }
}
