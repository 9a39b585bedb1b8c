using Velledex.DeviceScreens.Interfaces;

using Protocol = Velledex.Utilities.Common.Protocol;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// Defines a device screen render specification.
    /// </summary>
    public interface IDeviceModelSpecifier
    {
        /// <summary>
        /// Protocol Type (like HART / ROSEMOUNT, etc...)
        /// </summary>
        Protocol ProtocolType { get; }

        /// <summary>
        /// Device Type
        /// </summary>
        DeviceScreenType DeviceType { get; }

        /// <summary>
        /// IsHighLatency refers to a protocol having a unique LBB chain for each variable and menu.
        /// </summary>
        bool IsHighLatency { get; }
    }
}
