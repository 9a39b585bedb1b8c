/*
 * Diagnostic event that reports how long creating a configuration for one view took, turning the
 * stored specifier and latency into a time-span root object keyed by the view's system id and
 * tagged with the context's trace ids.
 */
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.Bootstrapper.Events
{
    public class CreateConfigEvent : RootObjectDiagnosticEvent   
    {
        private readonly CreateConfigurationSpecifier _specifier;
        private readonly LatencyItem _elapsed;

        public CreateConfigurationSpecifier Specifier { get { return _specifier; } }
        public LatencyItem Elapsed { get { return _elapsed; } }

        public CreateConfigEvent(CreateConfigurationSpecifier specifier, LatencyItem elapsed)
        {
            _specifier = specifier;
            _elapsed = elapsed;
        }

        public override RootObject MakeRootObject()
        {
            // The message names the runtime type of the view, so two views of the same class
            // produce the same text and only the system id tells them apart.
            string message = string.Format("Created Config for {0}", Specifier.View.GetType());

            return MakeTimeSpanEvent(Specifier.View.SystemId, "Create Config", "Create", Specifier.Context.GetTraceIds(), message, Elapsed.StartTime, Elapsed.GetEndTime(), "FDI.Config");
        }

        public override SystemId GetId()
        {
            return Specifier.View.SystemId;
        }
    }
}
