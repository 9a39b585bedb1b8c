/*
 * Creates XY waveform view models, relying on the base constructor to have rejected a null data
 * point factory, notification service or logger.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms
{
    public class XyWaveformViewModelFactory<TModel> : WaveformViewModelFactory<TModel>
    {


        public XyWaveformViewModelFactory(IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger)
            : base(parameterDataPointFactory, hostActionNotificationService, logger)
        {
        }
        public override IItemViewModel CreateItemViewModel(TModel uidBaseNode)
        {
            // The as cast returns null for a model that is not an IUidXyWaveform, and the view
            // model then receives null.
            return new XyWaveFormViewModel(uidBaseNode as IUidXyWaveform, ParameterDataPointFactory, HostActionNotificationService, Logger);
        }
    }
}
