using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Status is checked only in the constructor; its setter is public, so later code can still
    /// assign null to it.
    /// </summary>
    public class GetDeviceIconResult
    {
        /// <summary>
        /// Constructor taking a status and an icon
        /// </summary>
        /// <param name="status"></param>
        /// <param name="icon"></param>
        public GetDeviceIconResult(Status status, Reference icon)
        {
            // A null status throws before Icon is set; the icon itself may be null.
            if (status == null)
                 throw new ArgumentNullException(@"status");

            Status = status;
            Icon = icon;
        }

        /// <summary>
        /// Status of the request - must not be null
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// The icon
        /// </summary>
        public Reference Icon { get; private set; }
    }
}
