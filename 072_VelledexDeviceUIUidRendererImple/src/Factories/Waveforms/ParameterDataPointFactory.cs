using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms
{
    /// <summary>
    /// Makes the read-only data points of a waveform: each one a parameter whose value is read
    /// through a <see cref="SimpleValueAttributeViewModel"/>.
    /// </summary>
    public class ParameterDataPointFactory : IParameterDataPointFactory
    {
        private readonly ILogger _logger;

        public ParameterDataPointFactory(ILogger logger, IEventAggregator eventAggregator)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public IParameterDataPoint Create(IUidParameter uidParameter)
        {
            return new ParameterDataPoint(uidParameter, _logger);
        }
    }
}
