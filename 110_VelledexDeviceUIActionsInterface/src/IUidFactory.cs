/*
 * Creates an IUidRenderer view model for a given IUid.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public interface IUidFactory
    {
        IUidRenderer CreateUidViewModel(IUid uid);
    }
}
