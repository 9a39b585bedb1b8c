namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Customization of the request for writing a parameter to the device
    /// </summary>
    public class FfWriteParamRequest : FfParamRequest
    {
        /// <summary>
        /// customization constructor
        /// </summary>
        /// <param name="objectIndex">Object index</param>
        /// <param name="subIndex">Sub index</param>
        /// <param name="requestdata">The data to write</param>
        /// <param name="priority">priority number</param>
        /// <param name="timeoutMs">timeout of this request</param>
        public FfWriteParamRequest(uint objectIndex, uint subIndex, byte[] requestdata, uint priority, uint timeoutMs = 0) :
            base(objectIndex, subIndex, requestdata, priority, timeoutMs)
        {
        }
    }
}
