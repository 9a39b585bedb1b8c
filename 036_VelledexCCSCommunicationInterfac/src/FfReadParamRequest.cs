namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Customization of the request for reading a parameter from the device
    /// </summary>
    public class FfReadParamRequest : FfParamRequest
    {
        /// <summary>
        /// customization constructor
        /// </summary>
        /// <param name="objectIndex">Parameter object index</param>
        /// <param name="subIndex">Parameter sub index</param>
        /// <param name="priority">priority number</param>
        /// <param name="timeoutMs">timeout of this request</param>
        public FfReadParamRequest(uint objectIndex, uint subIndex, uint priority, uint timeoutMs = 0) :
            base(objectIndex, subIndex, null, priority, timeoutMs)
        {
        }
    }
}
