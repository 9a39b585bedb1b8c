using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Specification for a factory for producing HSI request queues.
    /// </summary>
    public interface IHsiRequestQueueFactory
    {
        /// <summary>
        /// Instantiates a new HSI request queue with the specified parameters.
        /// </summary>
        /// <param name="requestProcessor">
        /// An externally-provided request processor to service the HSI requests.
        /// </param>
        /// <param name="workerThreadPool">
        /// An externally-provided thread pool that the newly-created queue
        /// may utilize for performing itself and its dependent operations.
        /// </param>
        /// <param name="logger">
        /// An externally-provided logger that the newly-created queue may utilize
        /// for recording informational and error messages.
        /// </param>
        /// <param name="configurationSettings">
        /// An externally-provided source of configuration setting values.
        /// </param>
        /// <returns>
        /// A new HSI request queue.
        /// </returns>
        IHsiRequestQueue CreateHsiRequestQueue(IHsiRequestProcessor requestProcessor, IPrivateThreadPool workerThreadPool, ILogger logger, IConfigurationSettings configurationSettings);
    }
}
