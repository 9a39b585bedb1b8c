using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    /// <summary>
    /// Defines Hart response callback
    /// </summary>
    public interface IHartResponseCallback
    {
        /// <summary>
        /// Called when a response is received
        /// </summary>
        /// <param name="response">Received Response</param>
        /// <param name="state">User Data</param>
        void OnReceivedResponse(HartMessageResponse response, object state);
    }
}
