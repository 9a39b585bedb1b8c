namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// A class encoding an For a Selection Animation.
    /// </summary>
    public class SelectionItem
    {
        /// <summary>
        /// Gets or sets the Animation Text.
        /// </summary>
		public string Item { get; set; }

        /// <summary>
        /// Gets or sets Animation Integer representation. This is typically offset for Dictionary.
        /// </summary>
        public uint Index { get; set; }
    }

    /// <summary>
    /// Class encoding the response to a Selection Action.
    /// </summary>
    public class SelectionResponse
    {
        #region Construction
        /// <summary>
        /// Instantiate a Selection Action Response.
        /// </summary>
        /// <param name="abort">Abort types for the action.</param>
        /// <param name="index">Selected Animation Index.</param>
        public SelectionResponse(AbortTypeEnum abort, uint index)
        {
            // The index is kept even when aborting, so readers should check Abort before using it.
            Abort = abort;
            // No range check against the offered SelectionItem entries; the receiver must match it
            // to an item's Index, which need not be a position in a list.
            Index = index;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Abort type.
        /// </summary>
        public AbortTypeEnum Abort { get; private set; }

        /// <summary>
        /// The index for chosen item.
        /// </summary>
        public uint Index { get; private set; }
        #endregion
    }
}
