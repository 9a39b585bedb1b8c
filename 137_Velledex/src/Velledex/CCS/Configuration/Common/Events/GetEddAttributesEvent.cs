/*
 * Records a single EDD attribute fetch as a diagnostic event. It stores the specifier, the system
 * id, the call context and the latency measurement. MakeRootObject turns these values into one
 * time-span record with trace ids.
 */
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Events
{
    public class GetEddAttributesEvent : RootObjectDiagnosticEvent
    {
        private readonly SystemId id;
        private readonly CallContext ctx;
        private readonly EddAttributesSpecifier specifier;
        private readonly LatencyItem elapsed;

        public CallContext Context
        {
            get
            {
                return ctx;
            }
        }

        public LatencyItem Elapsed
        {
            get
            {
                return elapsed;
            }
        }

        public EddAttributesSpecifier Specifier
        {
            get
            {
                return this.specifier;
            }
        }

        public GetEddAttributesEvent(EddAttributesSpecifier specifier, SystemId id, CallContext context, LatencyItem elapsed)
        {
            this.ctx = context;
            this.elapsed = elapsed;
            this.specifier = specifier;
            this.id = id;
        }

        public override RootObject MakeRootObject()
        {
            // Attribute names are joined with commas: attributes A and B give "A,B". An empty
            // attribute list gives an empty string, so the brackets in the title are empty.
            var attributeNamesList = string.Join(",", Specifier.Attributes.Select(id => id.AttributeName.ToString()));
            var detailsString = $"GetEddAttributes for [{Specifier.DdItemReferenceIdentifier.ToFullString()}], [{attributeNamesList}]";
            // The span runs from the latency start time to its end time, is tagged with the trace
            // ids of the call context, and is labelled "FDI.Config".
            return MakeTimeSpanEvent(GetId(), $"GetEddAttributes [{attributeNamesList}]", "GetEddAttributes", Context.GetTraceIds(),
                detailsString, Elapsed.StartTime, Elapsed.GetEndTime(), "FDI.Config");
        }

        /// <summary>
        /// Returns the id passed to the constructor rather than one taken from the specifier.
        /// </summary>
        public override SystemId GetId() => id;
    }
}
