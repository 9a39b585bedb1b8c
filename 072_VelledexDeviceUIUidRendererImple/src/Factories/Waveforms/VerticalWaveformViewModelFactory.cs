/*
 * Creates vertical waveform view models, using the data point factory, notification service and
 * logger that the base constructor has already checked for null.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms
{
    public class VerticalWaveformViewModelFactory<TModel> : WaveformViewModelFactory<TModel>
    {


        public VerticalWaveformViewModelFactory(IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger)
            : base(parameterDataPointFactory, hostActionNotificationService, logger)
        {
        }
        public override IItemViewModel CreateItemViewModel(TModel uidBaseNode)
        {
            // A model that is not an IUidVerticalWaveform becomes null through the as cast and is
            // passed to the view model as such.
            return new VerticalWaveFormViewModel(uidBaseNode as IUidVerticalWaveform, ParameterDataPointFactory, HostActionNotificationService, Logger);
        }
    }
}
