/*
 * Named device node that also carries the DeviceInformation for a device whose identity is known.
 */
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public class IdentifiedDeviceHierarchyItem : DeviceHierarchyItem
    {
        public DeviceInformation DeviceInformation { get; set; }        
    }
}
