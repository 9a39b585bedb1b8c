// Stand-in for Fdi.Frame.ITrace and Fdi.Frame.TraceEventTypes (FDI host libraries): the trace the
// host's frame offers a UIP and the kinds of trace events.
namespace Fdi.Frame
{
    public enum TraceEventTypes
    {
        None,
        Critical,
        Error,
        Warning,
        Information,
        Verbose,
        Method,
        DATA,
    }

    public interface ITrace
    {
        void TraceEvent(TraceEventTypes eventType, string classification, string message);

        void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data);
    }
}
