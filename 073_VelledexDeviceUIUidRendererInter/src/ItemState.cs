namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This enum defines the baseline for the item states.
    /// </summary>
    public enum ItemState
    {
        /// <summary>
        /// This state is set in the beginning of the item.
        /// </summary>
        Uninitialized,
        /// <summary>
        /// This state is indicating that the item is being initialized.  
        /// </summary>
        Initializing,
        /// <summary>
        /// This is used as a busy flag for any other operations performed by the item.
        /// </summary>
        BusyOperation,
        /// <summary>
        /// This state is indicating that the item is ready to be subscribed.
        /// This is to allow the value proxy to be created and setup as required before
        /// any data subscription is initiated. Applicable for parameters.
        /// </summary>
        ReadyForSubscription,
        /// <summary>
        /// This state is indicating that the item data has been populated on the item.
        /// This can be used afterwards in the initialization status notification to present
        /// the data.
        /// </summary>
        Ready,
        /// <summary>
        /// This state is indicating that there is an user edit ongoing.
        /// </summary>
        Editing,
        /// <summary>
        /// This state is indicating that the data is being fetched to be applied and saved.
        /// </summary>
        Saving,
        /// <summary>
        /// This state is indicating that the item is being subscribbed to
        /// </summary>
        Subscribing,
        /// <summary>
        /// This is a special state used internally by the renderer. As the data comes in certain
        /// case to the same item, it might need to be refreshed again due to certain configuration changes.
        /// </summary>
        ReInitializing,
        /// <summary>
        /// Indicates that the item cannot move forward / has an error.
        /// </summary>
        Error,
        /// <summary>
        /// Any item view model can use this state to indicate that there is no item to display. Specifically this
        /// is used by the image view model to have an item to display.
        /// </summary>
        NoItemToDisplay,
        /// <summary>
        /// This indicates wirte as one compare operation is inprogress. Specifically this
        /// is used by the write as one view model.
        /// </summary>
        ComparingValues,
        /// <summary>
        /// This indicates wirte as one copy operation is inprogress. Specifically this
        /// is used by the write as one view model.
        /// </summary>
        CopyingValues,
        /// <summary>
        /// This indicates X-Y wave form is reading waveform data. Specifically this
        /// is used by the renderer view model (uid graph and primary view models viz., Vector and Uid Graph).
        /// </summary>
        ReadingWaveformData,
        /// <summary>
        /// This indicates X-Y wave form is updating waveform data. Specifically this
        /// is used by the renderer view model (uid graph and primary view models viz., Vector and Uid Graph).
        /// </summary>
        UpdatingWaveformData,
        Resubscribe,
        AmsRead,
        Composed,
        Active,
        Running,
        Refreshing,
        Refreshed,
        Terminating,
        Inactive,
        Terminated,
        Updating,
        Broken,
        DataUnavailable,
        Enabled,
        Disabled,
        DisableVisible,
        Static,
        Removed,
        Stopped,
        New,
        OverwriteCancellation,
        Invalid,
        ReadOnly,
        Equal,
        Unequal,
    }
}
