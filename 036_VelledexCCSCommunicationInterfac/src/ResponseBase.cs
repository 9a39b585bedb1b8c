namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Abstraction of Responses on Bus from a Target
    /// </summary>
    public abstract class ResponseBase
    {
        /// <summary>
        /// Returns the response data
        /// </summary>
        public byte[] ResponseData { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseBase"/> class by default.
        /// </summary>
        public ResponseBase()
        {
            ResponseData = null;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseBase"/> class.
        /// </summary>
        /// <param name="responsedata"></param>
        protected ResponseBase(byte[] responsedata)
        {
            // A non-null array is copied, so changing the caller's array afterwards does not alter
            // the response; null stays null.
            if (null != responsedata)
            {
                // An empty array yields an empty copy, not null.
                ResponseData = new byte[responsedata.Length];
                responsedata.CopyTo(ResponseData, 0);
            }
            else
            {
                ResponseData = null;
            }
        }
    }
}
