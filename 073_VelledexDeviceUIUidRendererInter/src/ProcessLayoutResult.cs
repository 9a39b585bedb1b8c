using Velledex.CCS.Common.Status;
using System;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Calls wrapps the result of process layout result
    /// </summary>
    public class ProcessLayoutResult
    {
        /// <summary>
        /// Status of the process layout
        /// </summary>
        public Status Status { get { return _status; } }
        /// <summary>
        /// This is assigned once in the constructor and is never null.
        /// </summary>
        private readonly Status _status;

        /// <summary>
        /// Constructor initializing Status.
        /// </summary>
        /// <param name="status"></param>
        public ProcessLayoutResult(Status status)
        {
            // Status is required, so readers can use it without a null check.
            if (status == null) throw new ArgumentNullException(nameof(status));
            _status = status;
        }
    }
}
