namespace Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine
{
    /// <summary>
    /// CellAnalyzer Event enumerations.
    /// </summary>
    public enum CellAnalyzerFsmEventsEnum
    {
        /// <summary>
        /// No More Item to Process
        /// </summary>
        NoMoreItemToProcess,

        /// <summary>
        /// UiItem
        /// </summary>
        Item,

        /// <summary>
        /// UiRowBreak
        /// </summary>
        Rowbreak,

        /// <summary>
        /// UiColumnBreak
        /// </summary>
        Columnbreak
    }

    /// <summary>
    /// CellAnalyzer State enumerations.
    /// </summary>
    public enum CellAnalyzerStateEnum
    {
        /// <summary>
        /// End State
        /// </summary>
        EndState,

        /// <summary>
        /// Row Is Empty
        /// </summary>
        RowIsEmptyState,

        /// <summary>
        /// Item Received State
        /// </summary>
        ItemReceivedState,

        /// <summary>
        /// Column Break from Item State
        /// </summary>
        CbFromItemState,

        /// <summary>
        /// Columnbreak from Columnbreak State
        /// </summary>
        CbFromCbState,

        /// <summary>
        /// Columnbreak from Rowbreak State
        /// </summary>
        CbFromRbState
    };
}
