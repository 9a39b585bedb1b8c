/*
 * Base class for action responses. Subclasses start the asynchronous call in BeginInvokeResponse
 * and implement Dispose, while the shared EndInvokeResponse finishes the call and turns any
 * failure into an error status. The constructor requires a logger and keeps it in a protected
 * readonly field for subclasses.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Logging.Interfaces;

    [SuppressMessage(
        "Microsoft.Naming",
        "CA1716:IdentifiersShouldNotMatchKeywords",
        MessageId = "Module",
        Justification = "This is a namespace specifier."
    )]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly",
        Justification = "Nothing to release."
    )]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly",
        Justification = "Nothing to release."
    )]
    public abstract class ActionResponse : IActionResponse
    {
        #region Abstract definitions.

        public abstract IAsyncResult BeginInvokeResponse(IActionResponseInfo actionResponseInfo, AsyncCallback callback, object state);

        /// <summary>
        /// Casts ar to AsyncResult&lt;Status&gt; and calls EndInvoke. A wrong result type, a null
        /// ar, or an exception from EndInvoke all end in the catch, which returns a new
        /// StatusType.Error status instead of throwing.
        /// </summary>
        public virtual Status EndInvokeResponse(IAsyncResult ar)
        {
            Status status = null;
            
            try
            {
                var res = (AsyncResult<Status>)ar;
                status = res.EndInvoke();
            }
            catch (Exception)
            {
                return new Status(null, StatusType.Error, false);
            }

            return status;
        }
        #endregion

        #region Constructors & destructors.
        protected ActionResponse(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.Logger = logger;
        }

        public abstract void Dispose();
        #endregion

        #region IActionResponse property

        protected readonly ILogger Logger;
        #endregion
    }
}
