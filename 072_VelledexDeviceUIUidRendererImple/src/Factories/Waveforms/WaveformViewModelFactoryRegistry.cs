/*
 * Chooses and runs the waveform view model factory that matches a waveform model's interface. The
 * constructor builds one factory each for vertical, horizontal, XY and YT waveforms, all sharing
 * the same data point factory, notification service and logger. It stores them in a dictionary
 * keyed by interface type, and CreateViewModel tests the model against those interfaces and
 * delegates to the matching entry.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms
{
    public class WaveformViewModelFactoryRegistry : IWaveformViewModelFactoryRegistry
    {
        readonly ILogger _logger;

        /// <summary>
        /// Only the logger is checked here; a null data point factory or notification service is
        /// caught by the first WaveformViewModelFactory constructor, which throws
        /// ArgumentNullException.
        /// </summary>
        public WaveformViewModelFactoryRegistry(IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }
            this._logger = logger;
            _registry.Add(typeof(IUidVerticalWaveform), new VerticalWaveformViewModelFactory<IUidBaseWaveform>(parameterDataPointFactory, hostActionNotificationService, _logger));
            _registry.Add(typeof(IUidHorizontalWaveform), new HorizontalWaveformVeiwModelFactory<IUidBaseWaveform>(parameterDataPointFactory, hostActionNotificationService, _logger));
            _registry.Add(typeof(IUidXyWaveform), new XyWaveformViewModelFactory<IUidBaseWaveform>(parameterDataPointFactory, hostActionNotificationService, _logger));
            _registry.Add(typeof(IUidYtWaveform), new YtWaveformViewModelFactory<IUidBaseWaveform>(parameterDataPointFactory, hostActionNotificationService, _logger));
            
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the dictionary already exists
        /// when the constructor adds to it.
        /// </summary>
        private readonly Dictionary<Type, WaveformViewModelFactory<IUidBaseWaveform>> _registry = new Dictionary<Type, WaveformViewModelFactory<IUidBaseWaveform>>();

        public IItemViewModel CreateViewModel(IUidBaseWaveform uidWaveformModel)
        {
            
            // The tests run in a fixed order, so a model implementing both IUidVerticalWaveform
            // and IUidHorizontalWaveform gets the vertical view model.
            var verticalUidWaveform = uidWaveformModel as IUidVerticalWaveform;
            if (verticalUidWaveform != null)
            {
                return _registry[typeof(IUidVerticalWaveform)].CreateItemViewModel(verticalUidWaveform);
            }
            var horizontalUidWaveform = uidWaveformModel as IUidHorizontalWaveform;
            if (horizontalUidWaveform != null)
            {
                return _registry[typeof(IUidHorizontalWaveform)].CreateItemViewModel(horizontalUidWaveform);
            }
            var xyUidWaveform = uidWaveformModel as IUidXyWaveform;
            if (xyUidWaveform != null)
            {
                return _registry[typeof(IUidXyWaveform)].CreateItemViewModel(xyUidWaveform);
            }
            var ytUidWaveform = uidWaveformModel as IUidYtWaveform;
            if (ytUidWaveform != null)
            {
                return _registry[typeof(IUidYtWaveform)].CreateItemViewModel(ytUidWaveform);
            }
            // Also reached for a null model, since every as cast then yields null.
            throw new Exception("Unknown IUidBaseWaveform type!");
        }
    }
}
