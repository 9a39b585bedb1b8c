/*
 * Closes all renderers as an awaitable task.
 */
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IRendererHandler
    {
        Task CloseAllRenderers();
    }
}
