using System;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Event args for the Clear Configuration Change Bit requested event.
    /// </summary>
    public class ClearConfigChangeFlagRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ClearConfigChangeFlagRequestedEventArgs(SystemId systemId)
        {
            // The system ID is stored as given, with no null check, and is fixed after
            // construction because the setter is private.
            this.SystemId = systemId;
        }

        /// <summary>
        /// Gets the system ID.
        /// </summary>
        public SystemId SystemId { get; private set; }
    }
}
