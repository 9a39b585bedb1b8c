using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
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
