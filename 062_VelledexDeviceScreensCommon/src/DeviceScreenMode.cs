namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Values are stored as numbers; renumbering them changes the meaning of anything that saved or
    /// compared the integers.
    /// </summary>
    public enum DeviceScreenMode
    {
        /// <summary>Displays a title bar with Name, Save and Cancel buttons; Lock. Does not host a UI Renderer.</summary>
        Standalone = 0,
        /// <summary>Developed to host Renderers (Device Editor HostServices and Renderers) without the need of Save, Cancel, or Locking the device.</summary>
        PartiallyHosted = 1,
        /// <summary>Developed to host Renderers (Device Editor HostServices and Renderers).</summary>
        FullHosted = 2,
        Edit,
        NodeDetail,
    }

    /// <summary>
    /// Defines current Device Screen internal state; used mainly to drive Save/Cancel logic
    /// </summary>
    public enum DeviceScreenProcessStatusEnum
    {
        /// <summary>Awaiting Device Screen Initialization</summary>
        Initializing = 0,
        /// <summary>Device Screen is loading UI</summary>
        Loading = 1,
        /// <summary>Device Screen idle, waiting for user input</summary>
        Ready = 2,
        /// <summary>Device Screen has generated an exception and needs to be restarted</summary>
        Error = 3,
        /// <summary>User has pressed Save; modifications are being written to the device</summary>
        Saving = 4,
        /// <summary>The cancel or close operation is in progress.</summary>
        Canceling = 5,
        /// <summary>Device Screen is closing</summary>
        Closing = 6,
        Block,
        DeviceScreenCancelComplete,
        DeviceScreenSaveComplete,
        InProgress,
        IsBusy,
        IsClearing,
        IsWaitingOnSave,
        IsWaitingOnSaveAndClose,
        None,
        Processing,
        RevertingParameters,
        ValidationFailed,
        WaitingToRevert,
        WaitingToSave,
    }

    /// <summary>
    /// Defines current device lock status
    /// </summary>
    public enum DeviceLockState
    {
        /// <summary>Unlocked</summary>
        Unlocked = 0,
        /// <summary>Device is Locked and can be edited – a ccs_acquireService has been called</summary>
        LockedAndReadyForEdit = 1,
        /// <summary>Device is Locked and can not be edited – another session has the device locked</summary>
        LockedNotForEdit = 2,
        /// <summary>We expected to be able to edit but for some reason we are locked out and can not edit the device – another source like RDE can be modifying the device at the time</summary>
        LockedFailedToEdit = 3,
        /// <summary>We do not have permission to lock and edit the device</summary>
        NoPermissionToLock = 4,
        /// <summary>Unknown</summary>
        Unknown = 5,
        Enabled,
        HardwareLockOff,
        UnAvailable,
    }
}
