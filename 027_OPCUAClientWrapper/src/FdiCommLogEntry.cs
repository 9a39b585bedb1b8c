using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

/// <summary>
///     Wrapper class for a log entry, maintaining appropriate categories
/// </summary>
public class FdiCommLogEntry : LogEntry
{


    /// <summary>
    ///     Constructor in trying to conform to new standards of identifying logging events
    /// </summary>
    /// <param name="objEventSource"></param>
    /// <param name="enTraceLevel"></param>
    public FdiCommLogEntry(string objEventSource, TraceEventType enTraceLevel)
        : base(objEventSource, enTraceLevel)
    {
        // We want to make sure this is the default categories, as the Message Handler uses them to 
        // identify tole categories
        this.Categories.Add("FDI Comm Server");
        // The Message Handler identifies entries by these two categories, so every constructor
        // must add both.
        this.Categories.Add("Communication");
    }

    /// <summary>
    ///     Constructor in trying to conform to new standards of identifying logging events
    /// </summary>
    /// <param name="systemId"></param>
    /// <param name="objEventSource"></param>
    /// <param name="enTraceLevel"></param>
    public FdiCommLogEntry(Velledex.CCS.Common.Data.SystemId systemId, string objEventSource, TraceEventType enTraceLevel)
       : this(objEventSource, enTraceLevel)
    {
        // Formatting a null systemId yields an empty category rather than an exception.
        this.Categories.Add(string.Format("{0}", systemId));
    }

    /// <param name="objEventSource"></param>
    /// <param name="strAdditionalCategory"></param>
    /// <param name="enTraceLevel"></param>
    public FdiCommLogEntry(string objEventSource, string strAdditionalCategory, TraceEventType enTraceLevel)
        : base(objEventSource, new List<string> { strAdditionalCategory }, enTraceLevel)
    {
        // We want to make sure this is the default categories, as the Message Handler uses them to 
        // identify tole categories
        this.Categories.Add("FDI Comm Server");
        // Here the extra category comes first, ahead of the two default ones.
        this.Categories.Add("Communication");
    }

    /// <summary>
    ///     Constructor in trying to conform to new standards of identifying logging events
    /// </summary>
    /// <param name="strEventSource"></param>
    /// <param name="strAdditionalCategory"></param>
    /// <param name="strReason"></param>
    /// <param name="enTraceLevel"></param>
    public FdiCommLogEntry(string strEventSource, string strAdditionalCategory, string strReason, TraceEventType enTraceLevel)
        : this(strAdditionalCategory, strReason, enTraceLevel)
    {
        // This constructor chains with shifted arguments: strAdditionalCategory becomes the event
        // source, strReason the extra category, and strEventSource is appended last as a category,
        // with null turned into an empty one.
        this.Categories.Add(strEventSource ?? "");
    }


}
