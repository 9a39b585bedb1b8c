namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Encapsulate the Response for a Read or Write operation in Communication.FF protocol
    /// </summary>
    public class FfResponseData : ResponseBase
    {
        /// <summary>
        /// Device first level error info
        /// </summary>
        public byte ErrorClass { get; set; }

        /// <summary>
        /// Device first level error info
        /// </summary>
        public byte ErrorCode { get; set; }

        /// <summary>
        /// Device first level error info
        /// </summary>
        public byte AddCode { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FfResponseData"/> class by default.
        /// </summary>
        public FfResponseData() : base ()
        {
            // All three codes start at 0 and ResponseData at null, matching the parameterless
            // base.
            ErrorClass = 0;
            ErrorCode = 0;
            AddCode = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FfResponseData"/> class.
        /// </summary>
        /// <param name="errorClass">Error Class code from the device</param>
        /// <param name="errorCode">Error code from the device</param>
        /// <param name="addCode">Additional error code from the device</param>
        /// <param name="responsedata">Data response from the device</param>
        public FfResponseData(byte errorClass, byte errorCode, byte addCode, byte[] responsedata) : base(responsedata)
        {
            // The three error bytes are stored as received without interpretation; the response
            // data is copied by the base.
            ErrorClass = errorClass;
            ErrorCode = errorCode;
            AddCode = addCode;
        }
    }
}
