using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the result of transfer config errors.
    /// </summary>
    public class TransferConfigResult
    {
        #region public facing members

        /// <summary>
        /// Error details of the transfer config for the given views
        /// </summary>
        public List<TransferConfigParameterErrorDetail> ViewErrorDetails { get; private set; }

        /// <summary>
        /// Status of the transfer config for the given views
        /// </summary>
        public Status Status { get; private set; }

        #endregion

        #region public facing methods
        /// <summary>
        /// Overloaded constructor for TransferConfigViewErrorDetail class
        /// </summary>
        /// <param name="status">
        /// Status of the transfer config for the given views
        /// </param>
        /// <param name="errorDetailsList">
        /// List of Transfer config error details
        /// </param>
        public TransferConfigResult(Status status, List<TransferConfigParameterErrorDetail> errorDetailsList)
        {
            // Both arguments must be non-null, and status is checked first. An empty
            // errorDetailsList is accepted.
            switch (status)
            {
                case null:
                    throw new ArgumentNullException(nameof(status), "status must be valid");
                default:
                    switch (errorDetailsList)
                    {
                        case null:
                            throw new ArgumentNullException(nameof(errorDetailsList), "errorDetailsList must be valid");
                        default:
                            Status = status;
                            // The list is stored by reference and not copied, so the caller and
                            // this result share one list.
                            ViewErrorDetails = errorDetailsList;
                            break;
                    }

                    break;
            }
        }
        #endregion
    }
}
