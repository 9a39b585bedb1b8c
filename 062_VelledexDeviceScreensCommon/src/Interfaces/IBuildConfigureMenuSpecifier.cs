using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This is marker interface used to package a set of objects to help build the Configure root menu.
    /// </summary>
    public interface IBuildConfigureMenuSpecifier
    {
        /// <summary>
        /// DeviceView
        /// </summary>
        IView DeviceView { get; }

        /// <summary>
        /// MenuSourceType
        /// </summary>
        MenuSourceType MenuSourceType { get; }

        /// <summary>
        /// To IDeviceMessenger
        /// </summary>
        IDeviceMessenger Messenger { get; }

        /// <summary>
        /// To INodeModelHandler
        /// </summary>
        INodeModelHandler DeviceNodeModelHandler { get; }
    }
}
