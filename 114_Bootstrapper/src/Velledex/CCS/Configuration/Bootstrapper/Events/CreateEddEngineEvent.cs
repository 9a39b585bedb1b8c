/*
 * Diagnostic event that reports the time spent creating an EDD engine for a view, with the path
 * and engine configuration text in its message. Apart from the title and message, it builds the
 * same kind of time-span root object as the config-creation event, keyed by the view's system id.
 */
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Configuration.Bootstrapper.Events
{
    public class CreateEddEngineEvent : RootObjectDiagnosticEvent
    {
        private readonly LatencyItem _elapsed;
        private readonly string _path;
        private readonly string _engineconfig;
        private readonly CreateConfigurationSpecifier _specifier;

        public LatencyItem Elapsed { get { return _elapsed; } }
        public string Path { get { return _path; } }
        public string EngineConfig { get { return _engineconfig; } }
        public CreateConfigurationSpecifier Specifier { get { return _specifier; } }


        public CreateEddEngineEvent(CreateConfigurationSpecifier specifier, string path, string engineConfig, LatencyItem elapsed)
        {
            _specifier = specifier;
            _path = path;
            _engineconfig = engineConfig;
            _elapsed = elapsed;
        }

        public override RootObject MakeRootObject()
        {
            // The brackets keep empty or null values visible; string.Format turns a null argument
            // into an empty string, so a null path yields "Path [], EngineConfig [x]".
            string message = string.Format("Path [{0}], EngineConfig [{1}]", Path, EngineConfig);

            return MakeTimeSpanEvent(Specifier.View.SystemId, "Create EddEngine", "Create", Specifier.Context.GetTraceIds(), message, Elapsed.StartTime, Elapsed.GetEndTime(), "FDI.Config");
        }

        public override SystemId GetId()
        {
            return Specifier.View.SystemId;
        }
    }
}
