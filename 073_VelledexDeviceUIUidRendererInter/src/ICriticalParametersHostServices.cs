namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The services the host gives the critical parameters renderer: invoking actions and
    /// transfer marking.
    /// </summary>
    public interface ICriticalParametersHostServices :
        IActionNotificationService,
        IIsMarkedForTransferParameterHostCallback
    {
    }
}
