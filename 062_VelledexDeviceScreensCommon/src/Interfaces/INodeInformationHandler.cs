/*
 * Exposes a node model handler through a read-only property.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeInformationHandler
    {
        INodeModelHandler NodeModelHandler { get; }
    }
}
