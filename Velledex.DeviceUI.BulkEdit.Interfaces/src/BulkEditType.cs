namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// The kind of bulk edit a renderer is built for (BulkEditBootstrapper.Bootstrap).
    /// </summary>
    public enum BulkEditType
    {
        /// <summary>The "other parameters" tab: the parameters the list provider gives by GetOtherParameters.</summary>
        OtherParameters,

        /// <summary>The "for transfer" tab: the parameters marked for transfer (GetForTransferParameters).</summary>
        TransferParameters,

        // Other spellings of the members above.
        Other = OtherParameters,
        ForTransfer = TransferParameters,
    }
}
