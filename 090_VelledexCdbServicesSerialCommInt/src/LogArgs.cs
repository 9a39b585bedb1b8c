/*
 * Event data for a log entry: a priority, a tag and a text, all set once by the constructor.
 */
using System;

namespace Velledex.CdbServices.SerialCommInterfaces
{
    public class LogArgs : EventArgs 
    {
        public ELogPriority LogPriority { get; private set; }
        public string LogTag { get; private set; }
        public string LogString { get; private set; }

        public LogArgs(byte aLogPriority, string aLogTag, string aLogString)
        {
            // The byte is cast without a range check, so values above 6 give an ELogPriority with
            // no named member.
            LogPriority = (ELogPriority)aLogPriority;
            LogTag = aLogTag;
            LogString = aLogString;
        }
    }
}
