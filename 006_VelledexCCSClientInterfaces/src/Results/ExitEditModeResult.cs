using Velledex.CCS.Common.Status;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// Returned by ExitEditMode.
    /// </summary>
    public class ExitEditModeResult
    {
        /// <summary>
        /// List of ViewErrorDetail. Valid when <see cref="Status"/> indicates
        /// <see cref="GeneralEnum.NonCriticalDeviceError"/> or <see cref="GeneralEnum.CriticalDeviceError"/> giving ViewErrorDetails.
        /// </summary>
        public List<ViewErrorDetail> ViewErrorDetails { get; private set; }

        /// <summary>
        /// An indication of success or failure.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Constructor used to make an ExitEditModeResult
        /// </summary>
        public ExitEditModeResult(Status status, List<ViewErrorDetail> errorDetailsList)
        {
            // Both arguments are required even on success; pass an empty list, not null, when
            // there are no view errors.
            if (status == null)
                throw new ArgumentNullException("status", "status must be valid");
            if (errorDetailsList == null)
                throw new ArgumentNullException("errorDetailsList", "errorDetailsList must be valid");

            // The list is stored by reference, not copied, so the caller and this result share it.
            Status = status;
            ViewErrorDetails = errorDetailsList;
        }
    }
}
