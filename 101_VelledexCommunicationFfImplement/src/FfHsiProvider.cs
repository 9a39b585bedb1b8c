/*
 * Builds the HSI communication object for an FF link and announces each new one through an event.
 * Create wires a request builder, a response validator, a host comm and a private thread pool into
 * a request dispatcher, then wraps the dispatcher in an initialized HSI object. The FF library
 * instance is static, so it is built from the configuration passed to the first Create call and
 * reused by every later call on any provider.
 */
using System;
using System.Threading;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.CdbServices.FfLib.Implementation;
using Velledex.CdbServices.FfLib.Interfaces;
using Velledex.Communication.CommonImplementationXP;
using Velledex.Communication.CommonInterfacesXP;
using IHostComm = Velledex.CCS.Communication.Hsi.Interfaces.IHostComm;

namespace Velledex.Communication.Ff.Implementation
{
    public class FfHsiProvider : IHsiProviderXP
    {
        private readonly IDevicesCommSettings _devicesCommSettings;
        private readonly ILogger _logger;
        private readonly IConfigurationSettings _configurationSettings;
        /// <summary>
        /// This field is shared by all instances and is never replaced once set, so its COM port
        /// and network settings come only from the first Create call.
        /// </summary>
        private static IFfLib _ffLib;

        public event Action HsiCreated;

        /// <summary>
        /// This property is reassigned on every Create call, so it refers to the host comm of the
        /// most recently created HSI.
        /// </summary>
        public IHostComm HostComm { get; private set; }

        public FfHsiProvider(DevicesCommSettings devicesCommSettings,
                             ILogger logger,
                             IConfigurationSettings configurationSettings)
        {
            _devicesCommSettings = devicesCommSettings;
            _logger = logger;
            _configurationSettings = configurationSettings;
        }

        public Velledex.CCS.Communication.Hsi.Interfaces.IHsiComm Create(IHsiConfiguration hsiConfig)
        {
            if (hsiConfig == null)
            {
                throw new ArgumentNullException("hsiConfig");
            }

           var messageBuilder = new FfRequestBuilder(_devicesCommSettings);
            IResponseValidator responseValidator = new FfResponseValidator();

            if (_ffLib == null)
            {
                var netMgmtParams = new NetManagementParams();

                netMgmtParams.FirstUnpolledNodeId = hsiConfig.Get<byte>(TrexFfHostComm.FirstUnpolledNodeId, 36);
                netMgmtParams.NumConsecUnpolledNodeId = hsiConfig.Get<byte>(TrexFfHostComm.NumConsecUnpolledNodeId, 196);

                var ffLibConfiguration = new FfLibConfigurationData();
                var comPort = hsiConfig.Get(TrexFfHostComm.SerialComPort, 1);

                ffLibConfiguration.Add(FfLibConfig.ComPort, comPort);
                ffLibConfiguration.Add(FfLibConfig.NetManagement, netMgmtParams);

                _ffLib = new FfLibImplementation(ffLibConfiguration);
            }

            HostComm = new TrexFfHostComm(_ffLib, _logger);

            var requestProcessor = new FfRequestProcessor(messageBuilder, responseValidator, HostComm as CCS.Communication.Hsi.Interfaces.IFfHostComm, _logger);
            var privateThreadPool = new PrivateThreadPool(_logger);
           
            privateThreadPool.ThreadPoolName = hsiConfig.Get("HsiName", String.Empty);
            // The u suffix makes Get infer uint for this value.
            privateThreadPool.MaxPrivatePoolSize = hsiConfig.Get(TrexFfHostComm.MaxOutstandingRequests, 10u);

            var hsiRequestDispatcher = new HsiRequestDispatcher(requestProcessor, privateThreadPool, new HsiRequestQueueFactory(), _logger, _configurationSettings);

            TrexFfHsi hsiComm = new TrexFfHsi(hsiRequestDispatcher, hsiConfig, HostComm);
            // The HSI is initialized before the event is raised, so subscribers are notified only
            // after Initialize returns.
            hsiComm.Initialize();
            OnHsiCreated();
            return hsiComm;
        }

        protected virtual void OnHsiCreated()
        {
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the invocation cannot cause a null reference.
            Action handler = HsiCreated;

            // Handlers run on a thread-pool thread, so Create returns without waiting for them,
            // and their exceptions do not reach Create's caller.
            if (handler != null) ThreadPool.QueueUserWorkItem(obj => handler.Invoke());
        }
    }
}
