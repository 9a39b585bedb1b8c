/*
 * Initializes items asynchronously and reports the outcome as a Status.
 */
using Velledex.CCS.Common.Status;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationItemViewModelInitializer
    {
        Task<Status> InitializeItemsAsync();
    }
}
