/*
 * Abstract base for the waveform view model factories: it validates and holds the logger, data
 * point factory and host notification service, and each subclass turns a model of type T into its
 * own view model using them.
 */
using System;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;


namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms
{
    public abstract class WaveformViewModelFactory<T> : IItemViewModelFactory<T>
    {

        public abstract IItemViewModel CreateItemViewModel(T uidModel);

        protected readonly ILogger Logger;
        protected readonly IParameterDataPointFactory ParameterDataPointFactory;
        protected readonly IActionNotificationService HostActionNotificationService;

        /// <summary>
        /// Checks the logger, then the data point factory, then the notification service; with
        /// several nulls the exception names the first in that order, and on success all three
        /// fields are non-null.
        /// </summary>
        protected WaveformViewModelFactory(IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            if (null == parameterDataPointFactory)
            {
                throw new ArgumentNullException("parameterDataPointFactory");
            }

            if (null == hostActionNotificationService)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }
            Logger = logger;
            ParameterDataPointFactory = parameterDataPointFactory;
            HostActionNotificationService = hostActionNotificationService;
        }
    }
}
