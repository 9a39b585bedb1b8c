namespace Velledex.DeviceUI.UidRenderer.Common.LayoutRules
{
    #region Using Directives

    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.ViewModels;

    #endregion

    /// <summary>
    /// Defines the <see cref="LayoutRule" />.
    /// </summary>
    public class LayoutRule : BaseViewModel, ILayoutRule
    {
        #region Fields

        /// <summary>
        /// Defines the _maximumNumberOfColumnsPerRow.
        /// </summary>
        private int _maximumNumberOfColumnsPerRow;

        /// <summary>
        /// Defines the _columnWidthMinimumSpan.
        /// </summary>
        private int _columnWidthMinimumSpan;

        /// <summary>
        /// Defines the _columnWidthMaximumSpan.
        /// </summary>
        private int _columnWidthMaximumSpan;

        /// <summary>
        /// Defines the _columnWidthSpan.
        /// </summary>
        private int _columnWidthSpan;

        /// <summary>
        /// Defines the _minimumImageColumnWidthSpan.
        /// </summary>
        private int _minimumImageColumnWidthSpan;

        /// <summary>
        /// Defines the _minimumGroupColumnWidthSpan.
        /// </summary>
        private int _minimumGroupColumnWidthSpan;

        /// <summary>
        /// Defines the _minimumCanvasColumnWidthSpan.
        /// </summary>
        private int _minimumCanvasColumnWidthSpan;

        /// <summary>
        /// Defines the _minimumGroupWithinGroupColumnWidthSpan.
        /// </summary>
        private int _minimumGroupWithinGroupColumnWidthSpan;

        /// <summary>
        /// Defines the _minimumFieldHeight.
        /// </summary>
        private int _minimumFieldHeight;

        /// <summary>
        /// Defines the _maximumSpanMultiplier.
        /// </summary>
        private double _maximumSpanMultiplier;

        /// <summary>
        /// Defines the _minimumNumberOfColumnsVisible.
        /// </summary>
        private ushort _minimumNumberOfColumnsVisible;

        /// <summary>
        /// Defines the _minimumNumberOfFieldsVisible.
        /// </summary>
        private ushort _minimumNumberOfFieldsVisible;

        /// <summary>
        /// Defines the _cellMargin.
        /// </summary>
        private double _cellMargin;

        /// <summary>
        /// Defines the _cellGutter.
        /// </summary>
        private double _cellGutter;

        /// <summary>
        /// Defines the _canLayoutStretch.
        /// </summary>
        private bool _canLayoutStretch;

        /// <summary>
        /// Defines the _rowbreakOnNonInlineImages.
        /// </summary>
        private bool _rowbreakOnNonInlineImages;

        /// <summary>
        /// Defines the _isLayoutCentered.
        /// </summary>
        private bool _isLayoutCentered;

        /// <summary>
        /// Defines the _columnRowBreaks.
        /// </summary>
        private bool _columnRowBreaks;

        /// <summary>
        /// Defines the _columnsRowRule.
        /// </summary>
        private bool _columnsRowRule;

        /// <summary>
        /// Defines the _percentagePerColumnGridLayout.
        /// </summary>
        private int _percentagePerColumnGridLayout;

        /// <summary>
        /// Defines the _complexItemVerticalMargin.
        /// </summary>
        private int _complexItemVerticalMargin;

        /// <summary>
        /// Defines the _layoutFormatRule.
        /// </summary>
        private LayoutFormat _layoutFormatRule;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutRule"/> class.
        /// </summary>
        public LayoutRule()
        {
            // Every setting is assigned here, and each preset's constructor runs after this one
            // and overwrites whatever it assigns again. A setting a preset leaves out keeps the
            // value set here. 9999 puts no practical cap on the number of columns per row.
            this.MaximumNumberOfColumnsPerRow = 9999;
            // The preferred width sits inside the 250 to 450 range set below. The upper bound is
            // 1.5 times the preferred width, which matches MaximumSpanMultiplier.
            this.ColumnWidthSpan = 300;
            this.MinimumColumnWidthSpan = 250;
            this.MaximumColumnWidthSpan = 450;
            // Canvas, group, nested-group and image columns each get their own minimum width. The
            // canvas minimum of 316 is above the general minimum of 250, and the image minimum of
            // 220 is below it.
            this.MinimumCanvasColumnWidthSpan = 316;
            this.MinimumGroupColumnWidthSpan = 293;
            this.MinimumGroupWithinGroupColumnWidthSpan = 276;
            this.MinimumImageColumnWidthSpan = 220;
            this.MinimumFieldHeight = 51;
            this.MaximumSpanMultiplier = 1.5;
            this.MinimumNumberOfColumnsVisible = 3;
            this.MinimumNumberOfFieldsVisible = 15;
            // Together the margin and gutter add 5 units of space around each cell (2.5 + 2.5).
            this.ComplexItemVerticalMargin = 12;
            this.CellMargin = 2.5;
            this.CellGutter = 2.5;
            this.IsColumnRowBreaksEnabled = true;
            this.IsColumnRowRuleEnabled = false;
            this.CanLayoutStretch = true;
            this.IsLayoutCentered = true;
            this.PercentagePerColumnGridLayout = 20;
            // This is the only setter that raises change notification through
            // RaiseAndSetIfChanged. It is also the only public setter, so the format is the only
            // setting that can change after construction and be seen by bound views.
            this.LayoutFormatRule = LayoutFormat.Default;
            this.RowbreakOnNonInlineImages = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the MaximumNumberOfColumnsPerRow.
        /// </summary>
        public int MaximumNumberOfColumnsPerRow
        {
            get => this._maximumNumberOfColumnsPerRow;
            // Every setter except LayoutFormatRule is protected and raises no notification, so
            // these values stay fixed once the constructor finishes.
            protected set => this._maximumNumberOfColumnsPerRow = value;
        }

        /// <summary>
        /// Gets the ColumnWidthMinimumSpan.
        /// </summary>
        public int MinimumColumnWidthSpan
        {
            get => this._columnWidthMinimumSpan;
            protected set => this._columnWidthMinimumSpan = value;
        }

        /// <summary>
        /// Gets the ColumnWidthMaximumSpan.
        /// </summary>
        public int MaximumColumnWidthSpan
        {
            get => this._columnWidthMaximumSpan;
            protected set => this._columnWidthMaximumSpan = value;
        }

        /// <summary>
        /// Gets or sets the ColumnWidthSpan.
        /// </summary>
        public int ColumnWidthSpan
        {
            get => this._columnWidthSpan;
            protected set => this._columnWidthSpan = value;
        }

        /// <summary>
        /// Gets the MinimumImageColumnWidthSpan.
        /// </summary>
        public int MinimumImageColumnWidthSpan
        {
            get => this._minimumImageColumnWidthSpan;
            protected set => this._minimumImageColumnWidthSpan = value;
        }

        /// <summary>
        /// Gets the MinimumGroupColumnWidthSpan.
        /// </summary>
        public int MinimumGroupColumnWidthSpan
        {
            get => this._minimumGroupColumnWidthSpan;
            protected set => this._minimumGroupColumnWidthSpan = value;
        }

        /// <summary>
        /// Gets the MinimumCanvasColumnWidthSpan.
        /// </summary>
        public int MinimumCanvasColumnWidthSpan
        {
            get => this._minimumCanvasColumnWidthSpan;
            protected set => this._minimumCanvasColumnWidthSpan = value;
        }

        /// <summary>
        /// Gets the MinimumGroupWithinGroupColumnWidthSpan.
        /// </summary>
        public int MinimumGroupWithinGroupColumnWidthSpan
        {
            get => this._minimumGroupWithinGroupColumnWidthSpan;
            protected set => this._minimumGroupWithinGroupColumnWidthSpan = value;
        }

        /// <summary>
        /// Gets the MinimumFieldHeight.
        /// </summary>
        public int MinimumFieldHeight
        {
            get => this._minimumFieldHeight;
            protected set => this._minimumFieldHeight = value;
        }

        /// <summary>
        /// Gets the MaximumSpanMultiplier.
        /// </summary>
        public double MaximumSpanMultiplier
        {
            get => this._maximumSpanMultiplier;
            // This multiplier is a ratio, not a width. With the default preferred width of 300, a
            // factor of 1.5 gives 450.
            protected set => this._maximumSpanMultiplier = value;
        }

        /// <summary>
        /// Gets the MinimumNumberOfColumnsVisible.
        /// </summary>
        public ushort MinimumNumberOfColumnsVisible
        {
            get => this._minimumNumberOfColumnsVisible;
            // The unsigned type rules out negative counts.
            protected set => this._minimumNumberOfColumnsVisible = value;
        }

        /// <summary>
        /// Gets the MinimumNumberOfFieldsVisible.
        /// </summary>
        public ushort MinimumNumberOfFieldsVisible
        {
            get => this._minimumNumberOfFieldsVisible;
            protected set => this._minimumNumberOfFieldsVisible = value;
        }

        /// <summary>
        /// Gets or sets the CellMargin.
        /// </summary>
        public double CellMargin
        {
            get => this._cellMargin;
            protected set => this._cellMargin = value;
        }

        /// <summary>
        /// Gets or sets the CellGutter.
        /// </summary>
        public double CellGutter
        {
            get => this._cellGutter;
            protected set => this._cellGutter = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether CanLayoutStretch.
        /// </summary>
        public bool CanLayoutStretch
        {
            get => this._canLayoutStretch;
            protected set => this._canLayoutStretch = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether RowbreakOnNonInlineImages.
        /// </summary>
        public bool RowbreakOnNonInlineImages
        {
            get => this._rowbreakOnNonInlineImages;
            protected set => this._rowbreakOnNonInlineImages = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsLayoutCentered.
        /// </summary>
        public bool IsLayoutCentered
        {
            get => this._isLayoutCentered;
            protected set => this._isLayoutCentered = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsColumnRowBreaksEnabled.
        /// </summary>
        public bool IsColumnRowBreaksEnabled
        {
            get => this._columnRowBreaks;
            protected set => this._columnRowBreaks = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsColumnRowRuleEnabled.
        /// </summary>
        public bool IsColumnRowRuleEnabled
        {
            get => this._columnsRowRule;
            protected set => this._columnsRowRule = value;
        }

        /// <summary>
        /// Gets or sets the PercentagePerColumnGridLayout.
        /// </summary>
        public int PercentagePerColumnGridLayout
        {
            // With 20 percent per column, a full row holds 5 columns (100 / 20).
            get => this._percentagePerColumnGridLayout;
            protected set => this._percentagePerColumnGridLayout = value;
        }

        /// <summary>
        /// Gets or sets the ComplexItemVerticalMargin.
        /// </summary>
        public int ComplexItemVerticalMargin
        {
            get => this._complexItemVerticalMargin;
            protected set => this._complexItemVerticalMargin = value;
        }

        /// <summary>
        /// Gets or sets the LayoutFormatRule.
        /// </summary>
        public LayoutFormat LayoutFormatRule
        {
            get => this._layoutFormatRule;
            // Assigning the value the property already holds raises no notification.
            set => this.RaiseAndSetIfChanged(ref this._layoutFormatRule, value);
        }
        #endregion
    }
}
