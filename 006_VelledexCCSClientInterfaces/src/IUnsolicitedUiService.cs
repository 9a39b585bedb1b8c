namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data.DeviceViewIdentifier;
    using Results;

    /// <summary>
    /// Used to register for UI requests that the device sends without being asked.
    /// </summary>
    public interface IUnsolicitedUiService
    {
        /// <summary>
        /// Registers a callback for the given device view identifier.
        /// </summary>
        /// <param name="deviceViewIdentifier">The device view identifier.</param>
        /// <returns></returns>
        SingleResult<string> RegisterCallback(IActionRequestCallback actionRequestCallback, DeviceViewIdentifier deviceViewIdentifier, object hostState, IModelContext modelContext);        
    }
}
