/*
 * Builds FDI Comm Server HSI communication objects from a per-connection configuration. Each
 * Create call makes a fresh comm-server connection, wraps it in a request processor, and hands
 * that processor to a dispatcher named from the configuration. The returned HSI comm holds the
 * dispatcher, the configuration and the same connection. Settings and logger go to every object
 * built, while one diagnostic collector is made on first use and shared by later calls.
 */
namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{
    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.DotNet.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Diagnostics;
    using Velledex.CCS.Hsi.Async;
    using Velledex.CCS.HsiServices.Interfaces;

    using System;


    public class CommServerHsiProvider : IHsiProvider
    {
        private readonly IDevicesCommSettings _settings;
        private readonly ILogger _logger;
        private readonly object _syncMessageQueue = new object();
        /// <summary>
        /// Provides the application configuration settings
        /// </summary>
        private readonly IConfigurationSettings _configurationSettings;

        private readonly IDotNetWrapper _dotNetWrapper;
        /// <summary>
        /// Stays null until the first Create call, then is reused so every dispatcher from this
        /// provider reports into the same collector.
        /// </summary>
        private IDiagnosticCollector _diagnosticCollector;
        /// <summary>
        /// Rejects each null dependency up front, so Create never has to check them.
        /// </summary>
        public CommServerHsiProvider(
            IDevicesCommSettings settings,
            ILogger logger,
            IConfigurationSettings configurationSettings,
            IDotNetWrapper dotNetWrapper)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (configurationSettings == null)
            {
                throw new ArgumentNullException("configurationSettings");
            }

            if (dotNetWrapper == null)
            {
                throw new ArgumentNullException("dotNetWrapper");
            }
            _settings = settings;
            _logger = logger;
            _configurationSettings = configurationSettings;
            _dotNetWrapper = dotNetWrapper;
        }

        public IHsiComm Create(IHsiConfiguration hsiConfig)
        {
            IHsiComm serverComm;
            try
            {
                // A missing Name entry yields an empty string, so the dispatcher is still built,
                // only with an empty name.
                var name = hsiConfig.Get("Name", string.Empty);

                // Lazy Object Creation Accessing the DiagnosticCollector
                lock (_syncMessageQueue)
                {
                    // The lock on _syncMessageQueue keeps concurrent Create calls from each
                    // building their own collector.
                    if (_diagnosticCollector == null)
                    {
                        _diagnosticCollector = new DiagnosticCollector();
                    }
                }

                var taskBasedCommServerComm = new TaskBasedCommServerComm(_logger, _settings);
                var taskBasedCommServerHsiRequestProcessor = new TaskBasedCommServerHsiRequestProcessor(taskBasedCommServerComm, _settings, _logger);
                var taskBasedHsiRequestDispatcher = new TaskBasedHsiRequestDispatcher(name, taskBasedCommServerHsiRequestProcessor, _logger, _diagnosticCollector);

                // The connection given to the processor is passed here too, so both work on one
                // connection instance.
                serverComm = new TaskBasedCommServerHsiComm(taskBasedHsiRequestDispatcher, hsiConfig, taskBasedCommServerComm, _logger);
            }
            catch (Exception ex)
            {
                // The original exception's message becomes a fatal status, and the exception
                // itself is kept as the inner exception.
                var status = new Status(ex.Message, StatusType.Fatal, false);
                _logger.Log(new LogEntry("Exception while creating the FDI Comm Server HSI"));
                throw new StatusException(status, ex.Message, ex);
            }

            return serverComm;
        }
    }
}
