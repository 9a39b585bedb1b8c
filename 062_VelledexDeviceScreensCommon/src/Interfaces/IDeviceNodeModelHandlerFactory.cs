using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create INodeModelHandler
    /// </summary>
    public interface IDeviceNodeModelHandlerFactory
    {
        /// <summary>
        /// Create NodeModelHandler.
        /// </summary>
        /// <param name="nodeDetail">INodeDetails</param>
        /// <param name="deviceScreenType">DeviceScreenType</param>
        /// <returns>INodeModelHandler</returns>
        INodeModelHandler CreateNodeModelHandler(INodeDetails nodeDetail, DeviceScreenType deviceScreenType);
    }
}
