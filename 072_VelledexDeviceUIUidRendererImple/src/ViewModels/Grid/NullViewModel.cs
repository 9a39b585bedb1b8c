/*
 * Declares an internal item view model with no state or behavior of its own; its constructor just
 * passes the logger to ItemViewModel.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Grid
{
    internal class NullViewModel : ItemViewModel
    {
        public NullViewModel(ILogger logger)
          : base(logger)
        {
        }
    }
}
