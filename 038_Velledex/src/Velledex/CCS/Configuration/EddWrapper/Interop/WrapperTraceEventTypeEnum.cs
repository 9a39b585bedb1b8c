/*
 * Lists trace event kinds with fixed values from 0 to 9, so each number is pinned rather than left
 * to declaration order.
 */
namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public enum WrapperTraceEventTypeEnum
    {
        Critical = 0,
        Error = 1,
        Information = 2,
        Resume = 3,
        Start = 4,
        Stop = 5,
        Suspend = 6,
        Transfer = 7,
        Verbose = 8,
        Warning = 9,

        // Other spellings of the members above.
        TraceCritical = Critical,
        /// <summary>
        /// Trace-prefixed names alias the members above, so both spellings convert to the same
        /// number, and ToString may print either name.
        /// </summary>
        TraceError = Error,
        TraceInformation = Information,
        TraceResume = Resume,
        TraceStart = Start,
        TraceStop = Stop,
        TraceSuspend = Suspend,
        TraceTransfer = Transfer,
        TraceVerbose = Verbose,
        TraceWarning = Warning,
    }
}
