namespace Velledex.CCS.Communication.Hsi.Common
{
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Communication.Interfaces;

    /// <summary>
    /// HSI Request wraps the specifier and result object, as well as containing the AsyncResult that is called when done.
    /// </summary>
    public class FfHsiRequest : HsiRequestBase
    {
        #region Public methods

        /// <summary>
        /// Instantiates a new instance of the <see cref="FfHsiRequest"/> class
        /// </summary>
        /// <param name="sendSpec">The send spec.</param>
        /// <param name="sendRequestAsyncResult">The async result completed when the request is done.</param>
        public FfHsiRequest(SendRequestSpecifier sendSpec,
            AsyncResult<SendRequestResult> sendRequestAsyncResult)
            : base(sendSpec, sendRequestAsyncResult)
        {
        }

        #endregion
    }
}
