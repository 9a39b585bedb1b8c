namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Encapsulate the Response for a Generic Access operation in Communication protocol
    /// </summary>
    public class GpeResponseData : ResponseBase
    {
        /// <summary>
        /// Both fields are readonly, so status and response code are fixed at construction; the
        /// parameterless constructor leaves them 0.
        /// </summary>
        private readonly int _status;
        private readonly uint _responseCode;

        /// <summary>
        /// Gets the device first level info
        /// </summary>
        public int Status => _status;

        /// <summary>
        /// Gets the device Response code requested
        /// </summary>
        public uint ResponseCode => _responseCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpeResponseData"/> class by default.
        /// </summary>
        public GpeResponseData() : base()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GpeResponseData"/> class.
        /// </summary>
        /// <param name="status">Status code from the device</param>
        /// <param name="responseCode">Response Code from the device</param>
        /// <param name="responsedata">Response data from the device</param>
        public GpeResponseData(int status, uint responseCode, byte[] responsedata) : base(responsedata)
        {
            // The response data passed in is copied by the base, so the caller's array can be
            // reused.
            _status = status;
            _responseCode = responseCode;
        }
    }
}
