using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Encapsulate the Result for a CancelRequest in the Poller module/
    /// </summary>
    public class CancelRequestResult
    {
        /// <summary>
        /// Status is settable after construction, so the value passed to the constructor is only
        /// the initial one.
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelRequestResult"/> class.
        /// </summary>
        /// <param name="status">Define the execution status of the command.</param>
        public CancelRequestResult(Status status)
        {
            // The status is stored as given; a null status is not rejected here.
            Status = status;
        }  
        
    }
}
