/*
 * Builds a complete HART HSI stack for one configuration and returns it initialized. Each Create
 * call makes a new message builder, response validator and Avenger comm object wrapped in an
 * AvengerHartHostComm, plus a request processor, a private thread pool sized from configuration, a
 * dispatcher and the HSI. The same host comm instance goes to both the request processor and the
 * HSI. The constructor's dependencies are shared by every stack created. The HostComm property
 * holds only the host comm from the latest Create, and HsiCreated subscribers are notified
 * asynchronously after each successful build.
 */
using System;
using System.Threading;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.Communication.CommonInterfacesXP;
using Velledex.Communication.HartInterfaces.AvengerXP;

namespace Velledex.Communication.HartImplementation.AvengerXP
{
    /// <summary>
    /// Provides concrete instance of AvengerHartHSIProvider
    /// </summary>
    public class AvengerHartHsiProvider : IHsiProviderXP
    {
        
        /// <summary>
        /// Raised when HSI is created by the Provider.
        /// </summary>
        public event Action HsiCreated;

        protected readonly IDevicesCommSettings DevicesCommSettings;
        protected readonly ILogger Logger;
        protected readonly IConfigurationSettings ConfigurationSettings;

        /// <summary>
        /// Provide access to private HSI host communications for unit tests.
        /// </summary>
        public IHostComm HostComm { get; protected set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AvengerHartHsiProvider(IDevicesCommSettings devicesCommSettings, ILogger logger, IConfigurationSettings configurationSettings, IDotNetWrapper dotnetwrapper, CallContext callContext)
        {
            // Stored without null checks; they are first used when Create builds a stack.
            DevicesCommSettings = devicesCommSettings;
            Logger = logger;
            ConfigurationSettings = configurationSettings;
            DotNetWrapper = dotnetwrapper;
            CallContext = callContext;
        }

        protected readonly IDotNetWrapper DotNetWrapper;
        protected readonly CallContext CallContext;

        /// <summary>
        /// Returns an instance of AvengerHartHsi
        /// </summary>
        public IHsiComm Create(IHsiConfiguration hsiConfig)
        {
            if (hsiConfig == null)
            {
                throw new ArgumentNullException("hsiConfig");
            }

            var messageBuilder = new AvengerHartMessageBuilder(DevicesCommSettings, ConfigurationSettings, CallContext);

            var responseValidator = new HartResponseValidator(DotNetWrapper, Logger);

            IAvengerHartComm avengerHartComm = new AvengerHartComm(DotNetWrapper, Logger);

            // Replaced on every Create call, so after several calls only the newest stack's host
            // comm is reachable here.
            HostComm = new AvengerHartHostComm(avengerHartComm); 

            // The processor and the HSI below get the same HostComm instance, so configuration
            // updates from the HSI reach the same object the processor was given.
            var requestProcessor = new HartRequestProcessor(messageBuilder, responseValidator, HostComm, Logger);
            var threadPool = new PrivateThreadPool(Logger);
            // An absent Name key gives an empty pool name.
            threadPool.ThreadPoolName = hsiConfig.Get<string>(AvengerHartHostComm.Name, String.Empty);
            // Caps the private pool at MaxOutstandingRequests threads, or 10 when the key is
            // absent.
            threadPool.MaxPrivatePoolSize = hsiConfig.Get<uint>(AvengerHartHostComm.MaxOutstandingRequests, 10);
            var requestDispatcher = new HsiRequestDispatcher(requestProcessor,
                                                             threadPool,
                                                             new HsiRequestQueueFactory(),
                                                             Logger, ConfigurationSettings);
            // The dispatcher is passed as the HSI's incoming request queue, so requests the HSI
            // queues go to the dispatcher.
            var hsi = new AvengerHartHsi(requestDispatcher, hsiConfig, HostComm);
            // If Initialize throws, the event below is not raised and no HSI is returned.
            hsi.Initialize();
            OnHsiCreated();
            return hsi;
        }

        /// <summary>
        /// Notifies subscribers when an HSI is created on a separate thread in case they do blocking or lengthy tasks.
        /// </summary>
        protected virtual void OnHsiCreated()
        {
            // The delegate is copied to a local, so a subscriber removing itself between the null
            // check and the call cannot cause a null invocation.
            Action handler = HsiCreated;
            if (handler != null)
            {
                // The handler runs on the .NET thread pool, so Create returns without waiting, and
                // any exception from a subscriber is raised on a pool thread rather than to the
                // caller of Create.
                ThreadPool.QueueUserWorkItem(obj => handler(), null);
            }
        }
    }
}
