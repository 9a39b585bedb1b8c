namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Customization of the request for a parameter operation on the device
    /// </summary>
    public abstract class FfParamRequest : RequestBase
    {
        /// <summary>
        /// Gets the parameter object index requested for the operation
        /// </summary>
        public uint ObjectIndex { get; private set; }

        /// <summary>
        /// Gets the parameter sub index requested for the operation
        /// </summary>
        public uint SubIndex { get; private set; }

        /// <summary>
        /// Customization constructor of an Ff parameter request
        /// </summary>
        /// <param name="objectIndex">Object index</param>
        /// <param name="subIndex">Sub index</param>
        /// <param name="requestdata">The data to write (null for read request)</param>
        /// <param name="priority">The priority to use (0 is highest)</param>
        /// <param name="timeoutMs">timeout of this request</param>
        protected FfParamRequest(uint objectIndex, uint subIndex, byte[] requestdata, uint priority, uint timeoutMs = 0)
        {
            // Indices are not validated, and unlike responses the request data array is kept by
            // reference rather than copied.
            ObjectIndex = objectIndex;
            SubIndex = subIndex;
            // A null payload marks a read; a write passes its data here.
            RequestData = requestdata;
            // Priority 0 is the highest; larger values mean lower priority.
            Priority = priority;
            TimeoutMs = timeoutMs;
        }       
    }
}
