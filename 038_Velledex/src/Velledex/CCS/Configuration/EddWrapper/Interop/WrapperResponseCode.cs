namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Wrapper type of equivalent of response code.
    /// </summary>
    public struct WrapperResponseCode
    {
        /// <summary>
        /// Indicates the equivalent value of the response.
        /// </summary>
        public byte value;

        /// <summary>
        /// Indicates the equivalent type of the response.
        /// </summary>
        public WrapperResponseCodeType type;
    }
}
