using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data
{
    /// <summary>
    /// A derived message used for the response messages
    /// </summary>
    public class HartMessageResponse : HartMessage
    {
        private Status status;

        /// <summary>
        /// Return code
        /// </summary>
        public Status Status { get => this.status; private set => this.status = value; }

        /// <summary>
        /// Constructor
        /// </summary>
        public HartMessageResponse(Guid id, Status status, byte[] data) : base(data)
        {
            // Status is required, but data may be null and then gives Size zero.
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            // The generated id from the base is replaced with the one passed in, which ties this
            // response to its command id.
            this.Id = id;
            this.Status = status;
        }
    }
}
