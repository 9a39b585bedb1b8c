using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Outcome of a send: the device, an optional response, and a status that is never null.
    /// </summary>
    public class SendRequestResult
    {
        /// <summary>
        /// Gets or sets System Id
        /// </summary>
        public SystemId Device { get; private set; }

        /// <summary>
        /// Gets or sets ResponseBase
        /// </summary>
        public ResponseBase Response { get; private set; }

        /// <summary>
        /// Gets or sets Status
        /// </summary>
        public Velledex.CCS.Common.Status.Status Status { get; private set; }

        /// <summary>
        /// SendRequestResult constructor
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="communicationManagerStatus"></param>
        /// <param name="response"></param>
        public SendRequestResult(SystemId dev, CommunicationManagerStatus communicationManagerStatus, ResponseBase response)
        {
            if (dev == null)
            {
                throw new ArgumentNullException("dev");
            }

            this.Device = dev;

            // A null response leaves Response unset (null), for example when a request failed or
            // was cancelled.
            if (response != null)
            {
                this.Response = response;
            }

            // Any manager status, including success values, is wrapped as StatusType.Error. The
            // final flag is true only for CommunicationManagerStatus.Success and its other spellings.
            this.Status = new Velledex.CCS.Common.Status.Status(communicationManagerStatus, Common.Status.StatusType.Error, communicationManagerStatus == CommunicationManagerStatus.Success);
        }

        /// <summary>
        /// SendRequestResult constructor
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="status"></param>
        /// <param name="response"></param>
        public SendRequestResult(SystemId dev, Velledex.CCS.Common.Status.Status status, ResponseBase response)
        {
            if (dev == null)
            {
                throw new ArgumentNullException("dev");
            }

            this.Device = dev;

            // Unlike the other constructor, this one takes a ready-made Status and requires it to
            // be non-null.
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            this.Status = status;

            if (response != null)
            {
                this.Response = response;
            }
        }
    }
}
