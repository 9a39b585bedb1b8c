using Velledex.CCS.Common.Data;
using Velledex.Utilities.Common;
using System;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Unique details to openup a device screen
    /// </summary>
    public interface INodeSpecifier : IEquatable<INodeSpecifier>, IDisposable
    {
        /// <summary>
        /// Gets the node system identifier. Uniquely defines a node.
        /// </summary>
        SystemId NodeSystemId { get; }

        /// <summary>
        /// Gets or sets the view data source. ie. a operation executed by a user on the device screen.
        /// Tells if a operation was executed by a user on the device screen or not.
        /// </summary>
        ViewDataSource NodeViewDataSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the node is sis locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is sis locked; otherwise, <c>false</c>.
        /// </value>
        bool IsSisLocked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is high latency.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is high latency; otherwise, <c>false</c>.
        /// </value>
        bool IsHighLatency { get; set; }

        /// <summary>
        /// Gets or sets the device connection status.
        /// </summary>
        IDeviceConnectionStatus DeviceConnectionStatus { get; set; }

        /// <summary>
        /// Gets or sets the audit trail selected date time.
        /// </summary>
        /// <value>
        /// The audit trail selected date time.
        /// </value>
        DateTime AuditTrailSelecteDateTime { get; set; }
    }
}
