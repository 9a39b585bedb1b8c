/*
 * A diagnostic event that records one timed step. It stores an id, a node context, a UI element
 * and a latency item. MakeRootObject turns these into a time-span record labelled "Gen SubUid"
 * under "FDI.IM". Trace ids come from the context's call context and the element is serialised
 * with ToString, so Specifier and UiElement must be non-null when the record is built.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;

namespace Velledex.CCS.InformationModel.Fdi.Events
{
    public class GenerateSubUidEvent : RootObjectDiagnosticEvent
    {
        private readonly SystemId id;
        private readonly NodeContext specifier;
        private readonly XElement uiElement;
        private readonly LatencyItem elapsed;

        public SystemId Id
        {
            get { return id; }
        }

        public NodeContext Specifier
        {
            get { return specifier; }
        }

        public XElement UiElement
        {
            get { return uiElement; }
        }

        public LatencyItem Elapsed
        {
            get { return elapsed; }
        }

        public GenerateSubUidEvent(SystemId id, NodeContext specifier, XElement uiElement, LatencyItem elapsed)
        {
            this.id = id;
            this.specifier = specifier;
            this.uiElement = uiElement;
            this.elapsed = elapsed;
        }

        public override RootObject MakeRootObject()
        {
            // The end time is requested only when the record is built, not in the constructor.
            return MakeTimeSpanEvent(
                GetId(),
                "Gen SubUid", 
                "SubUid", 
                Specifier.CallContext.GetTraceIds(), 
                UiElement.ToString(), 
                Elapsed.StartTime, 
                Elapsed.GetEndTime(), 
                "FDI.IM"
                );
        }

        /// <summary>
        /// Returns the id given to the constructor, which identifies this event to the base class.
        /// </summary>
        public override SystemId GetId()
        {
            return this.Id;
        }
    }
}
