using System;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the abstract base class for StatusResult.
    /// </summary>
    public abstract class StatusResult
    {
        #region public members

        /// <summary>
        /// The Status class contains the following attributes:
        /// 1. InnerStatuses - One or more InnerStatus objects to indicate the most inner layer status. 
        /// If Status is from a Failed service call, there will always be at least one InnerStatus.
        /// Status.StatusData (for top Level status is type ClientStatus for here) normally indicates what method call it was.
        /// </summary>
        public Status Status { get; private set; }
        #endregion

        #region protected facing methods

        /// <summary>
        /// Overloaded constructor for the StatusResult
        /// </summary>
        protected StatusResult()
        {
            // A fresh result reads as successful: ClientStatus.Success with the success flag set
            // to true, even though the StatusType is Failure.
            Status = new Status(ClientStatus.Success, StatusType.Failure, true);
        }

        /// <summary>
        /// Overloaded constructor for StatusResult
        /// </summary>
        /// <param name="innerStatus">
        /// The inner status
        /// </param>
        /// <param name="statusData">
        /// statusData requestType for Status
        /// </param>
        protected StatusResult(Status innerStatus, object statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException(nameof(statusData), "statusData must be valid");
            }

            // This virtual call runs before any derived constructor body, so an override sees
            // derived fields that have not been set yet.
            SetStatusFailure(innerStatus, statusData);
        }

        /// <summary>
        /// Sets a failure status when a complete failure is detected during the service request
        /// </summary>
        /// <param name="innerStatus">
        /// The inner status.
        /// </param>
        /// <param name="statusData">
        /// The client status
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when statusData is null
        /// </exception>
        public virtual void SetStatusFailure(Status innerStatus, object statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException(nameof(statusData), "statusData must be valid");
            }

            // With no inner status, the failure is built from statusData alone.
            if (innerStatus == null)
            {
                Status = new Status(statusData, StatusType.Failure, false);
                return;
            }

            // InvalidParameters is passed up unchanged instead of being wrapped, so callers see
            // the original status.
            if (innerStatus.StatusData is CommonStatus commonStatus && commonStatus == CommonStatus.InvalidParameters)
            {
                Status = innerStatus;
                return;
            }

            if (innerStatus.StatusData is ClientStatus innerClientStatus)
            {
                // An inner ClientStatus.Success that has no inner statuses carries no detail, so
                // it is dropped and a plain failure is built from statusData.
                if (innerClientStatus == ClientStatus.Success && innerStatus.InnerStatuses == null)
                {
                    Status = new Status(statusData, StatusType.Failure, false);
                    return;
                }

                // An inner failure with the same ClientStatus is reused as it is, so a retried or
                // re-forwarded failure does not gain an extra wrapping layer.
                if (statusData is ClientStatus clientStatus
                    && innerClientStatus == clientStatus
                    && innerStatus.StatusType == StatusType.Failure
                    && !innerStatus.IsSuccessful)
                {
                    Status = innerStatus;
                    return;
                }
            }

            if (innerStatus.StatusData is InformationModelStatus informationModelStatus
                && informationModelStatus == InformationModelStatus.InformationModelCallFailed)
            {
                Status = innerStatus;
                return;
            }

            // Any other inner status is kept as the child of a new failure status for statusData.
            Status = new Status(statusData, StatusType.Failure, innerStatus, false);
        }

        #endregion
    }
}
