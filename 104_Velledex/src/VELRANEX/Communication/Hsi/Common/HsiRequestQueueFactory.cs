using Velledex.VELRANEX.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.VELRANEX.Common.Logging.Interfaces;
using Velledex.VELRANEX.Common.Threading.Interfaces;
using Velledex.VELRANEX.Communication.Hsi.Interfaces;

namespace Velledex.VELRANEX.Communication.Hsi.Common
{
    /// <summary>
    /// Factory responsible for creating the instances of <see cref="IHsiRequestQueue"/>
    /// </summary>
    public class HsiRequestQueueFactory : IHsiRequestQueueFactory
    {
        /// <summary>
        /// Creates a instance of hsi request queue
        /// </summary>
        /// <param name="requestProcessor">Specifies the HSI request processor that will process the request.</param>
        /// <param name="workerThreadPool">The worker thread pool</param>
        /// <param name="logger">The logger.</param>
        /// <param name="configurationSettings">Configuration settings.</param>
        /// <returns>New instance of <see cref="IHsiRequestQueue"/></returns>
        public IHsiRequestQueue CreateHsiRequestQueue(IHsiRequestProcessor requestProcessor,
            IPrivateThreadPool workerThreadPool, ILogger logger, IConfigurationSettings configurationSettings) => new HsiRequestQueue(requestProcessor, workerThreadPool, logger, configurationSettings);
    }
}
