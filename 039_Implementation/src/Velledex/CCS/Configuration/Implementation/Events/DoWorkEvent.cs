using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;

namespace Velledex.CCS.Configuration.Implementation.Events
{
    /// <summary>
    /// Diagnostic event for one configuration manager operation run on the thread pool: a timed
    /// span under the caller's trace ids, labelled with the operation's name and its call details.
    /// </summary>
    public class DoWorkEvent : RootObjectDiagnosticEvent
    {
        private readonly SystemId id;
        private readonly CallContext context;
        private readonly LatencyItem elapsed;
        private readonly string name;
        private readonly string call;

        public DoWorkEvent(SystemId id, CallContext context, LatencyItem elapsed, string name, string call)
        {
            this.id = id;
            this.context = context;
            this.elapsed = elapsed;
            this.name = name;
            this.call = call;
        }

        public override RootObject MakeRootObject()
        {
            return MakeTimeSpanEvent(GetId(), name, "DoWork", context.GetTraceIds(), $"{name} [{call}]",
                elapsed.StartTime, elapsed.GetEndTime(), "FDI.Config");
        }

        public override SystemId GetId() => id;
    }
}
