/*
 * A device screen view model with no content: both handler getters return null, closing always
 * succeeds, and the node-selection, time-control and copy-button calls are accepted and ignored.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreenTypes
{
    public class EmptyDeviceScreenViewModel : DeviceScreenViewModel
    {
        public EmptyDeviceScreenViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler) : base(logger, errorHandler)
        {
        }

        public override INodeModelHandler GetNodeModelHandler()
        {
            // For an interface return type, default is null, so callers receive no handler here or
            // from the device node getter.
            return default;
        }

        public override IDeviceNodeModelHandler GetDeviceNodeModelHandler()
        {
            return default;
        }

        protected override bool HandleClosingDeviceScreen()
        {
            // No state is checked; the close request is answered true every time.
            return true;
        }

        public override void RevertToLastSelectedNodeForNodeSelection()
        {
            
        }

        public override void SetNodeForTimeControl(string selectedLabel, SystemId sysId)
        {
            
        }

        public override void ActivateCopyAllButtons(bool isEnabled)
        {
            
        }
    }
}
