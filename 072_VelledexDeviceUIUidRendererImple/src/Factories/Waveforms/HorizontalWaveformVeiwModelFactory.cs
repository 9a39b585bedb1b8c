/*
 * Creates horizontal waveform view models from the data point factory, notification service and
 * logger validated by the WaveformViewModelFactory base.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms
{
    public class HorizontalWaveformVeiwModelFactory<TModel> : WaveformViewModelFactory<TModel>
    {
        public HorizontalWaveformVeiwModelFactory(IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger) 
            : base(parameterDataPointFactory, hostActionNotificationService, logger)
        {
        }

        public override IItemViewModel CreateItemViewModel(TModel uidBaseNode)
        {
            // The as cast yields null when the model is not an IUidHorizontalWaveform, and that
            // null is what the view model receives.
            return new HorizontalWaveFormViewModel(uidBaseNode as IUidHorizontalWaveform, ParameterDataPointFactory, HostActionNotificationService, Logger);
        }
    }
}
