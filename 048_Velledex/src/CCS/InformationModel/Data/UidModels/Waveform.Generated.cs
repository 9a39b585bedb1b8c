namespace Velledex.CCS.InformationModel.Data.UidModels
{
    /// <summary>
    /// Each attribute is held as an AttributeResult rather than a bare value, so a caller must
    /// inspect the wrapper before using the value. All setters are private, so no property can be
    /// reassigned after the constructor runs.
    /// </summary>
    public class Waveform
    {
        private AttributeResult<bool> validity;
        private AttributeResult<string> label;
        private AttributeResult<string> help;
        private AttributeResult<Common.Data.AttributeHandlingEnum> handling;
        private AttributeResult<bool> emphasis;
        private AttributeResult<Common.Data.LineTypeEnum> lineType;
        private AttributeResult<Common.Data.WaveFormTypeEnum> waveformType;
        private AttributeResult<uint> lineColor;
        private AttributeResult<uint> numberOfPoints;
        private AttributeResult<uint> itemId;
        private AttributeResult<object> xIncrement;
        private AttributeResult<object> xInitial;
        private AttributeResult<string> memberName;
        private AttributeResult<string> memberHelp;
        private AttributeResult<string> memberDescription;
        private AttributeResult<bool> visibility;
        private AttributeResult<NodeId> verticalAxis;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> dataPointsXValues;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> dataPointsYValues;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> keyPointsXValues;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> keyPointsYValues;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> initActions;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> refreshActions;
        private AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> exitActions;

        /// <summary>
        /// The constructor takes xInitial before xIncrement, which is the reverse of the field
        /// order. Both are typed as object, so positional callers that swap them still compile and
        /// silently exchange the two values. No argument is checked for null, so a null wrapper
        /// reaches the property unchanged.
        /// </summary>
        public Waveform(
            AttributeResult<bool> validity,
            AttributeResult<string> label,
            AttributeResult<string> help,
            AttributeResult<Common.Data.AttributeHandlingEnum> handling,
            AttributeResult<bool> emphasis,
            AttributeResult<Common.Data.LineTypeEnum> lineType,
            AttributeResult<Common.Data.WaveFormTypeEnum> waveformType,
            AttributeResult<uint> lineColor,
            AttributeResult<uint> numberOfPoints,
            AttributeResult<uint> itemId,
            AttributeResult<object> xInitial,
            AttributeResult<object> xIncrement,
            AttributeResult<string> memberName,
            AttributeResult<string> memberHelp,
            AttributeResult<string> memberDescription,
            AttributeResult<bool> visibility,
            AttributeResult<NodeId> verticalAxis,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> dataPointsXValues,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> dataPointsYValues,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> keyPointsXValues,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> keyPointsYValues,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> initActions,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> refreshActions,
            AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> exitActions)
        {
            // This is a plain assignment of every argument, in the same order as the parameters.
            // Nothing is validated, converted or defaulted here, so any consistency between
            // attributes has to be ensured by whoever builds the object.
            this.Validity = validity;
            this.Label = label;
            this.Help = help;
            this.Handling = handling;
            this.Emphasis = emphasis;
            this.LineType = lineType;
            this.WaveformType = waveformType;
            this.LineColor = lineColor;
            // NumberOfPoints is stored independently of the point sequences. Nothing here makes it
            // equal to the count of DataPointsXValues or DataPointsYValues.
            this.NumberOfPoints = numberOfPoints;
            this.ItemId = itemId;
            // XInitial and XIncrement are untyped objects. The unit and numeric type are decided
            // by the producer, and nothing here checks that the two share a type.
            this.XInitial = xInitial;
            this.XIncrement = xIncrement;
            this.MemberName = memberName;
            this.MemberHelp = memberHelp;
            this.MemberDescription = memberDescription;
            this.Visibility = visibility;
            this.VerticalAxis = verticalAxis;
            // The sequences are stored as the references passed in, and no copy is taken here. A
            // lazily evaluated or mutable source will therefore be enumerated or changed on each
            // read, despite the private setters.
            this.DataPointsXValues = dataPointsXValues;
            // X and Y values are kept in separate sequences. Pairing them by position relies on
            // the producer supplying equal lengths, because nothing here enforces that.
            this.DataPointsYValues = dataPointsYValues;
            this.KeyPointsXValues = keyPointsXValues;
            this.KeyPointsYValues = keyPointsYValues;
            // The action lists hold node references only. Each element has its own
            // AttributeResult, so one unreadable entry can fail on its own while the rest of the
            // list is still valid.
            this.InitActions = initActions;
            this.RefreshActions = refreshActions;
            this.ExitActions = exitActions;
        }

        /// <summary>
        /// Gets the value for the <b>Validity</b> attribute of the <see cref="Waveform"/> object.
        /// </summary>

        public AttributeResult<bool> Validity
        {
            get => this.validity;

            private set => this.validity = value;
        }

        /// <summary>
        /// Text output for display of object associated with this attribute
        /// </summary>

        public AttributeResult<string> Label
        {
            get => this.label;

            private set => this.label = value;
        }

        /// <summary>
        /// Help, in addition to <b>Label</b>, to describe the object associated with this attribute
        /// </summary>

        public AttributeResult<string> Help
        {
            get => this.help;

            private set => this.help = value;
        }

        /// <summary>
        /// Gets the <see cref="Common.Data.AttributeHandlingEnum"/> value for the <b>Handling</b> attribute of the <see cref="Waveform"/> object.
        /// </summary>

        public AttributeResult<Common.Data.AttributeHandlingEnum> Handling
        {
            get => this.handling;

            private set => this.handling = value;
        }

        /// <summary>
        /// Gets the value for the <b>Emphasis</b> attribute of the <see cref="Waveform"/> object.
        /// </summary>

        public AttributeResult<bool> Emphasis
        {
            get => this.emphasis;

            private set => this.emphasis = value;
        }

        /// <summary>
        /// Gets the <see cref="Common.Data.LineTypeEnum"/> value for the <b>Line Type</b> attribute of the <see cref="Waveform"/> object.
        /// </summary>

        public AttributeResult<Common.Data.LineTypeEnum> LineType
        {
            get => this.lineType;

            private set => this.lineType = value;
        }

        /// <summary>
        /// Gets the <see cref="Common.Data.WaveFormTypeEnum"/> value for the <b>Waveform Type</b> attribute of the <see cref="Waveform"/> object.
        /// </summary>

        public AttributeResult<Common.Data.WaveFormTypeEnum> WaveformType
        {
            get => this.waveformType;

            private set => this.waveformType = value;
        }

        /// <summary>
        /// Color value for the waveform line
        /// </summary>

        public AttributeResult<uint> LineColor
        {
            get => this.lineColor;

            private set => this.lineColor = value;
        }

        /// <summary>
        /// Number of points
        /// </summary>

        public AttributeResult<uint> NumberOfPoints
        {
            get => this.numberOfPoints;

            private set => this.numberOfPoints = value;
        }

        /// <summary>
        /// Unique Identifier for this waveform
        /// </summary>

        public AttributeResult<uint> ItemId
        {
            get => this.itemId;

            private set => this.itemId = value;
        }

        /// <summary>
        /// Time between data points
        /// </summary>

        public AttributeResult<object> XIncrement
        {
            get => this.xIncrement;

            private set => this.xIncrement = value;
        }

        /// <summary>
        /// Initial (first) data point on the X Axis
        /// </summary>

        public AttributeResult<object> XInitial
        {
            get => this.xInitial;

            private set => this.xInitial = value;
        }

        /// <summary>
        /// The variable name for the waveform data provider
        /// </summary>

        public AttributeResult<string> MemberName
        {
            get => this.memberName;

            private set => this.memberName = value;
        }

        /// <summary>
        /// The variable help for the waveform data, intended for online/dynamic help.
        /// </summary>

        public AttributeResult<string> MemberHelp
        {
            get => this.memberHelp;

            private set => this.memberHelp = value;
        }

        /// <summary>
        /// The variable description for the waveform data, intended for commissioning/service descriptions.
        /// </summary>

        public AttributeResult<string> MemberDescription
        {
            get => this.memberDescription;

            private set => this.memberDescription = value;
        }

        /// <summary>
        /// True/False for display/don't display
        /// </summary>

        public AttributeResult<bool> Visibility
        {
            get => this.visibility;

            private set => this.visibility = value;
        }

        /// <summary>
        /// Node id of the vertical axis to be used
        /// </summary>

        public AttributeResult<NodeId> VerticalAxis
        {
            get => this.verticalAxis;

            private set => this.verticalAxis = value;
        }

        /// <summary>
        /// Data Points, X Values
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> DataPointsXValues
        {
            get => this.dataPointsXValues;

            private set => this.dataPointsXValues = value;
        }

        /// <summary>
        /// Data Points, Y Values
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> DataPointsYValues
        {
            get => this.dataPointsYValues;

            private set => this.dataPointsYValues = value;
        }

        /// <summary>
        /// Key Points, X Values
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> KeyPointsXValues
        {
            get => this.keyPointsXValues;

            private set => this.keyPointsXValues = value;
        }

        /// <summary>
        /// Key Points, Y Values
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<IXyValue>>> KeyPointsYValues
        {
            get => this.keyPointsYValues;

            private set => this.keyPointsYValues = value;
        }

        /// <summary>
        /// Actions for when the waveform is initialized
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> InitActions
        {
            get => this.initActions;

            private set => this.initActions = value;
        }

        /// <summary>
        /// Refresh actions for the waveform
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> RefreshActions
        {
            get => this.refreshActions;

            private set => this.refreshActions = value;
        }

        /// <summary>
        /// Actions to take when the waveform is exited
        /// </summary>

        public AttributeResult<System.Collections.Generic.IEnumerable<AttributeResult<NodeId>>> ExitActions
        {
            get => this.exitActions;

            private set => this.exitActions = value;
        }

    }
}
