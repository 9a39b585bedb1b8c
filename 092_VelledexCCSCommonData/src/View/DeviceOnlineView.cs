/*
 * Online view of a device, identified by its SystemId and always reporting ViewEnum.Online.
 */
namespace Velledex.CCS.Common.Data.View
    {
    public class DeviceOnlineView : IDeviceOnlineView
        {
        public SystemId SystemId { get; private set; }

        public ViewEnum ViewEnum => ViewEnum.Online;

        public DeviceOnlineView(SystemId systemId)
            {
            this.SystemId = systemId;
            }
        }
    }
