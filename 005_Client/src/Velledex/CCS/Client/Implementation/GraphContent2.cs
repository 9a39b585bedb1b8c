/*
 * Adapts a Graph from the information model to the client's graph content interface, turning each
 * attribute result into a SingleResult or ResultList that carries either the value or the failed
 * status. Plain attributes go through the Single helper. The horizontal axis and each waveform are
 * built on demand by their factories with the stored model context and system id, so every call to
 * GetHorizontalAxis or GetWaveformList creates new objects.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// The content of a graph as the information model reads it: its values, its horizontal axis
    /// and its waveforms, each waveform built by the waveform factory.
    /// </summary>
    public class GraphContent2 : IUidGraphContent
    {
        private readonly Graph graph;
        private readonly IUidWaveformFactory waveformFactory;
        private readonly IUidAxisFactory axisFactory;
        private readonly SystemId systemId;

        public GraphContent2(Graph graph, IModelContext modelContext, IUidWaveformFactory waveformFactory, IUidAxisFactory axisFactory, SystemId systemId)
        {
            this.graph = graph;
            ModelContext = modelContext;
            this.waveformFactory = waveformFactory;
            this.axisFactory = axisFactory;
            this.systemId = systemId;
        }

        /// <inheritdoc />
        public IModelContext ModelContext { get; }

        /// <summary>
        /// Each getter reads the graph attribute at call time; nothing is cached in this class.
        /// </summary>
        public SingleResult<string> GetLabel() => Single(graph.Label);

        public SingleResult<string> GetHelp() => Single(graph.Help);

        public SingleResult<uint> GetCycleTime() => Single(graph.CycleTime);

        public SingleResult<HeightAndWidthEnum> GetHeight() => Single(graph.Height);

        public SingleResult<HeightAndWidthEnum> GetWidth() => Single(graph.Width);

        public SingleResult<bool> GetValidity() => Single(graph.Validity);

        public SingleResult<bool> GetVisibility() => Single(graph.Visibility);

        public SingleResult<IUidAxis> GetHorizontalAxis()
        {
            // A failed axis attribute is reported with AttributeNotAccessible, and the axis
            // factory is not called.
            if (!graph.HorizontalAxis.Status.IsSuccessful)
            {
                return new SingleResult<IUidAxis>(graph.HorizontalAxis.Status, ClientStatus.AttributeNotAccessible);
            }
            return new SingleResult<IUidAxis>(axisFactory.CreateUidAxis(graph.HorizontalAxis.AttributeValue, ModelContext, systemId));
        }

        public ResultList<IUidBaseWaveform> GetWaveformList()
        {
            var list = new ResultList<IUidBaseWaveform>();
            // If the whole waveform list failed, the returned list carries only that failure, with
            // AttributeListNotAccessible, and no entries.
            if (!graph.Waveforms.Status.IsSuccessful)
            {
                list.SetStatusFailure(graph.Waveforms.Status, ClientStatus.AttributeListNotAccessible);
                return list;
            }
            // A successful list whose value is null is treated as empty, so no entries are added.
            foreach (AttributeResult<Waveform> waveform in graph.Waveforms.AttributeValue ?? new List<AttributeResult<Waveform>>())
            {
                // Each failed waveform still adds one entry, so the result keeps the count and
                // order of the model's list; for example, three waveforms with the second failed
                // give a value, a failure and a value.
                if (!waveform.Status.IsSuccessful)
                {
                    list.AddSingleResult(new SingleResult<IUidBaseWaveform>(waveform.Status, ClientStatus.AttributeNotAccessible));
                    continue;
                }
                try
                {
                    list.AddSingleResult(new SingleResult<IUidBaseWaveform>(waveformFactory.CreateUidBaseWaveform(waveform.AttributeValue, ModelContext, systemId)));
                }
                catch (StatusException e)
                {
                    list.AddSingleResult(new SingleResult<IUidBaseWaveform>(e.Status, ClientStatus.AttributeNotAccessible));
                }
            }
            return list;
        }

        private static SingleResult<T> Single<T>(AttributeResult<T> value)
        {
            // Success yields the attribute's value, and failure keeps the attribute's status with
            // AttributeNotAccessible added.
            return value.Status.IsSuccessful
                ? new SingleResult<T>(value.AttributeValue)
                : new SingleResult<T>(value.Status, ClientStatus.AttributeNotAccessible);
        }
    }
}
