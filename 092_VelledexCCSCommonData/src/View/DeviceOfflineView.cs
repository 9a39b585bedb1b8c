/*
 * Offline view of a device, identified by its SystemId and always reporting ViewEnum.Offline.
 */
namespace Velledex.CCS.Common.Data.View
    {
    public class DeviceOfflineView : IDeviceOfflineView
        {
        public SystemId SystemId { get; private set; }

        public ViewEnum ViewEnum => ViewEnum.Offline;

        public DeviceOfflineView(SystemId systemId)
            {
            this.SystemId = systemId;
            }
        }
    }
