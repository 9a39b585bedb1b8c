/*
 * Declares plain enums with no logic: messenger names, message kinds, save/cancel operations and
 * display types. In each enum, only the first member has an explicit value, apart from the
 * MessengerName aliases at the end. Every other member counts up by one in declaration order, so
 * moving or inserting a member renumbers everything after it. Because each first member is 0, it
 * is also the default value of a field of that enum type that was never assigned.
 */
namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Values run from DeviceScreenHost at 0 up to UtilityMenu at 45; All, for example, is 20.
    /// </summary>
    public enum MessengerName
    {
        DeviceScreenHost = 0,
        DeviceScreenMainViewModel,
        DeviceScreenNavigationViewModel,
        DeviceScreenViewModel,
        DeviceScreenWindowViewModel,
        NavigationTreeViewModel,
        EmptyTreeViewModel,
        SaveCancelService,
        DeviceScreenErrorHandler,
        SubWindowContentFactory,
        UnsolicitedUiCallbackForwarder,
        DiscreetUiActionViewModel,
        UnsolicitedUiActionViewModel,
        DeviceScreenUserActionViewModel,
        DeviceScreenUidViewModel,
        CompareDeviceScreen,
        HartConfigureForBulkTransfer,
        FfConfigureForBulkTransfer,
        HostServices,
        ActionLauncher,
        All,
        AppWindow,
        ArbitratorMessenger,
        BulkEdit,
        BusyOverlayView,
        ClientMessenger,
        CompareControl,
        Device,
        DeviceItemsContainerViewModel,
        DeviceMessenger,
        DeviceScreenManager,
        DeviceScreenShellWindow,
        DeviceUI,
        DiffView,
        HybridScreenRegion,
        Layout,
        MainMenuMessenger,
        Menu,
        NavigationControl,
        Notification,
        ParameterServices,
        RendererLayout,
        ShellMessenger,
        UINotification,
        UserNotification,
        UtilityMenu,
        // The navigation items send their selection to the shell.
        CurrentSelectionSendMessenger = DeviceScreenMainViewModel,
        // The compare roots and items send their selection to the shell; the compare area's pop-ups go to the screen.
        Renderer = DeviceScreenMainViewModel,
        /// <summary>
        /// Shell, Renderer and CurrentSelectionSendMessenger all equal DeviceScreenMainViewModel,
        /// which is 1. They therefore compare equal, and Enum.ToString on that value may return any
        /// one of these names.
        /// </summary>
        Shell = DeviceScreenMainViewModel,
        /// <summary>
        /// MainWindow is 0, the same as DeviceScreenHost. A member appended after it with no
        /// initializer would get 1 and collide with DeviceScreenMainViewModel.
        /// </summary>
        MainWindow = DeviceScreenHost,
    }

    /// <summary>
    /// The comment lines inside this enum only group members and do not affect numbering. For
    /// example, Error is 1, LaunchWindow is 2 and RefreshRenderer is 6.
    /// </summary>
    public enum MessageType
    {
        PopUpMessage = 0,
        Error,

        // For Menu Item SubWindow Launching
        LaunchWindow,
        LaunchUipWindow,
        ActivateCompareTools,
        ActivateSaveAndCancel,

        // Used to sort device and subwindow menu items based on Label
        RefreshRenderer,
        RearrangeTreeViewItems,
        CopyAllToLeft,
        CopyAllToRight,
        SaveCancelChanges,
        CloseMainWindow,
        CloseAllSubWindows,
        OnSubWindowClose,
        RaiseEditInProgress,
        PreProcessSubwindowViewModel,
        RefreshSubwindowViewModel,
        RevertSubwindowViewModel,
        SetBusyOperation,
        CancelBusyoperation,
        DoneLoadingTopLevel,
        CloseSubWindow,
        HandleError,
        ClearError,
        UpdateErrorBar,
        UpdateDeviceScreenIcon,
        OpenUserAction,
        CreateUnsolicitedView,
        ShowUnsolicitedView,
        HideUnsolicitedView,
        CloseUnsolicitedView,
        CreateDiscreetActionView,
        ShowDiscreetActionView,
        HideDiscreetActionView,
        CloseDiscreetActionView,
        TryCloseSubWindow,
        RefreshBulkEditRenderer,
        RefreshCompareRenderer,
        WindowClosingNotifyHost,
        BulkEditSubMenu,
        BulkEditView,
        BusyIndicator,
        BusyMessage,
        BusyStatusChanged,
        ChangeStatus,
        ChildSelected,
        CloseEddFile,
        ClosePendingViews,
        CompareSubMenu,
        ConnectionLost,
        CurrentSelected,
        DeviceScreenNotReady,
        DeviceUIDialog,
        DisplayMessage,
        Editing,
        ExecuteClientAction,
        FavoritesNodeTreeNodes,
        LaunchScreen,
        LayoutResized,
        LoadingComplete,
        Message,
        NewNavigationContextSelected,
        OfflineEdit,
        OpenBusyWindow,
        ProcessScanCompleted,
        ProcessScanStarted,
        RefreshSelectedUid,
        RemovePopUpWindow,
        RemoveSubWindow,
        SaveCancelInvocation,
        SearchItemTreeNodes,
        SetMenu,
        ShowBusyPopup,
        ShowScreenMessage,
        ShowWindow,
        SubWindowOperationCompleted,
        UnRegisterForCompareNodeSelectionCallback,
        UnRegisterForContentCallbacks,
        UpdateBusyOverlayViewMessage,
        Warning,
        ChangeLowerLevelNodeSelection,
        EnableSaveAndCancel,
        UidClearAllActionData,
        LaunchUidScreenShortCut,
        UidInteractionCompleteResult,
        RefreshDeviceScreenError,
    }

    /// <summary>
    /// An unassigned SaveCancelOperation field reads as SaveChanges, because SaveChanges is 0.
    /// </summary>
    public enum SaveCancelOperation
    {
        SaveChanges = 0,
        CancelChanges,
        SubWindowClosingSaveChanges,
        SubWindowClosingCancelChanges,
        DeviceScreenClosingSaveChanges,
        DeviceScreenClosingCancelChanges,
        AbortAndUnlock,
        AbortUnlockAndClose,
        OnSelectionSaveChange,
        OnSelectionCancelChange,
        SaveAndUnlock,

        /// <summary>
        /// Perform the save below.  (non-standard service call) (Do not use ccs_drSaveService or ccs_drCancelService)
        /// <para />
        /// ccs_fbConfigureForBulkTransfer (Execute (Reply)) – where Execute (Reply) has transferOnClose=true and unlock=false 
        /// <para />
        /// ccs_hConfigureForBulkTransfer (FromDevice= false) (To mark the Device as dirty), also device health tracks config changes through this service.  
        /// </summary>
        SaveTransferConfig,
        /// <summary>
        /// Members from here on follow SaveTransferConfig, which is 11, so ClearAlarm is 12 and
        /// Write is 18.
        /// </summary>
        ClearAlarm,
        Close,
        Download,
        Revert,
        SaveAndExit,
        SingleHandleSave,
        Write,
    }

    /// <summary>
    /// Default is 0, so an unassigned field of this type reads as Default rather than Unknown,
    /// which is 8.
    /// </summary>
    public enum DisplayTypeEnum
    {
        Default = 0,
        WriteAsOne,
        EditDisplay,
        Table,
        CriticalParameters,
        CommonUidScreen,
        Configure,
        UidRenderer,
        Unknown,
    }
}
