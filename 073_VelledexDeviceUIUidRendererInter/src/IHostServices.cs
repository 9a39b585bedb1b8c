namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The services the device screen host gives a renderer: invoking actions, launching sub
    /// windows, write-as-one windows and UIPs, and bulk-edit transfer marking.
    /// </summary>
    public interface IHostServices :
        IActionNotificationService,
        ISubWindowLaunchNotificationCallback,
        IUipLaunchNotificationCallback,
        IIsMarkedForTransferParameterHostCallback,
        IBulkEditHostNotificationCallback
    {
    }
}
