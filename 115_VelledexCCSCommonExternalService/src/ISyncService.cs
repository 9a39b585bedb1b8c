using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for a service which will handle synchronization between SDD param value and Device param value.
    /// </summary>
    public interface ISyncService : IFileListInitializer
    {
        /// <summary>
        /// Event that will be triggered by the device object when the parameter is been edited/written in device.
        /// </summary>
        /// <remarks>Does not require a Call Context because effect on caller is the same as <c>NotifyClearConfigChangeFlagRequested</c>: engage the bool param that is the device configuration change indicator.</remarks>
        event Action<SyncServiceEventArg> SyncServiceEvent;

        /// <summary>
        /// Reads the value of a device parameter.
        /// </summary>
        /// <param name="parameterRid">RID of the device parameter.</param>
        /// <returns>The last known value for the parameter. May be read from the device or a local cache.</returns>
        object ReadParameterValue(IdedValueItemReferenceIdentifier parameterRid);

        /// <summary>
        /// Writes the list of provided device file elements.
        /// </summary>
        /// <param name="fileElementValueList">The list of elements to write along with each element's new value.</param>
        /// <returns>Status indicating whether the write succeeded/failed.</returns>
        Status.Status WriteParameterValues(IEnumerable<FileElement> fileElementValueList);

        /// <summary>
        /// To notify the Sync service that the sync has been started.
        /// </summary>
        void SyncStarted();

        /// <summary>
        /// To notify the Sync service that the sync has been completed.
        /// </summary>
        void SyncCompleted();
    }
}
