namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Names the service gives the engine's result and error codes (EddWrapperErCode).
    /// </summary>
    public static class EddWrapperConstants
    {
        /// <summary>
        /// Error codes of the error structure: none, a reference (item spec) the engine can't
        /// resolve, and a block it can't find.
        /// </summary>
        public enum WrapperErrcode
        {
            NONE = EddWrapperErCode.Er_Success,
            NODE = EddWrapperErCode.InvalidItemSpec,
            BLOCK = EddWrapperErCode.Er_UnableToGetBlockDir
        }

        /// <summary>
        /// Return values of an engine call.
        /// </summary>
        public enum WrapperFunctionalResults
        {
            SUCCESS = EddWrapperErCode.Er_Success
        }
    }

    /// <summary>
    /// Return value of an engine call that succeeded.
    /// </summary>
    public enum EddWrapperReturnCode
    {
        STATUS_OK = EddWrapperErCode.Er_Success
    }
}
