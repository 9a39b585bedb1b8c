/*
 * Combines device and compare handler factories and lets each device screen type register its own
 * handler-creating function.
 */
using System;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeModelHandlerFactory : IDeviceNodeModelHandlerFactory, ICompareNodeModelHandlerFactory
    {
        void RegisterNodeModelHandler(DeviceScreenType deviceType, Func<INodeDetails, INodeModelHandler> nodeModelHandler);
    }
}
