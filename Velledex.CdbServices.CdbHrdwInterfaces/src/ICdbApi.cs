namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Receives the outcome of an asynchronous request.
    /// </summary>
    public delegate void DelegateWaitForConfirmation(EStatus status);

    /// <summary>
    /// Receives the outcome of an asynchronous hardware configuration, with the configuration
    /// object whose terminal status list it filled.
    /// </summary>
    public delegate void DelegateWaitForHardwareConfigConfirmation(EStatus status, IHrdwCfg.IHardwareCfg hardwareCfg);

    /// <summary>
    /// One request to the CDB board. Send without a delegate blocks until the confirmation (or the
    /// timeout) and returns its status; with a delegate it returns at once and the status goes to
    /// the delegate.
    /// </summary>
    public interface ICdbApi
    {
        EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null);
    }

    /// <summary>
    /// The hardware configuration request, which reports through its own delegate type.
    /// </summary>
    public interface ICdbHardwareConfigurationApi
    {
        EStatus Send(DelegateWaitForHardwareConfigConfirmation delWaitForConfirmation = null);
    }
}
