/*
 * Bundles a graph's attributes, each wrapped in an AttributeResult, behind properties with private
 * setters. The constructor stores all nine arguments as given, without null checks, so consumers
 * must handle any of them being null.
 */
namespace Velledex.CCS.InformationModel.Data.UidModels
{
    using System.Collections.Generic;
    using Velledex.CCS.Common.Data;

    public class Graph
    {
        public Graph(AttributeResult<NodeId> horizontalAxis, AttributeResult<bool> validity, AttributeResult<string> label, AttributeResult<string> help, AttributeResult<HeightAndWidthEnum> height, AttributeResult<HeightAndWidthEnum> width, AttributeResult<uint> cycleTime, AttributeResult<bool> visibility, AttributeResult<IEnumerable<AttributeResult<Waveform>>> waveforms)
        {
            this.HorizontalAxis = horizontalAxis;
            this.Validity = validity;
            this.Label = label;
            this.Help = help;
            this.Height = height;
            this.Width = width;
            this.CycleTime = cycleTime;
            this.Visibility = visibility;
            this.Waveforms = waveforms;
        }

        public AttributeResult<NodeId> HorizontalAxis { get; private set; }

        public AttributeResult<bool> Validity { get; private set; }

        public AttributeResult<string> Label { get; private set; }

        public AttributeResult<string> Help { get; private set; }

        public AttributeResult<HeightAndWidthEnum> Height { get; private set; }

        public AttributeResult<HeightAndWidthEnum> Width { get; private set; }

        public AttributeResult<uint> CycleTime { get; private set; }

        public AttributeResult<bool> Visibility { get; private set; }

        /// <summary>
        /// The results are nested: the outer AttributeResult covers the whole waveform sequence,
        /// and each element carries its own AttributeResult for a single waveform.
        /// </summary>
        public AttributeResult<IEnumerable<AttributeResult<Waveform>>> Waveforms { get; private set; }
    }
}
