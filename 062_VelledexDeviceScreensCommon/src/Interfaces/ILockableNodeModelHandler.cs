/*
 * Node model handler that also initializes item data and adds an asynchronous exit-lock call that
 * returns a Status.
 */
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ILockableNodeModelHandler : INodeModelHandler, IItemViewModelDataInitialization
    {
        Task<Status> ExitLockAsync();
    }
}
