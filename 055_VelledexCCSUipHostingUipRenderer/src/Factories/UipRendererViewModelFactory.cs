/*
 * Creates the main UIP renderer view model. The constructor validates and stores the pieces shared
 * by every renderer: the UIP control service, the progress model factory, the dispatcher, the
 * trace event type setting, the logger and the error-code message service. Create combines these
 * with per-instance inputs such as ids, label, UIP information, message box and progress services,
 * DTM UI service, contexts, device access, and error and closing callbacks. The progress model
 * factory is handed to the renderer rather than used here, so the renderer can build progress
 * models itself.
 */
using System;
using System.Windows.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipRendererViewModelFactory : IUipRendererViewModelFactory
    {
        private readonly IUipControlService _uipControlService;
        private readonly IUipProgressModelFactory _uipProgressModelFactory;
        private readonly IUipErrorCodeMessageService _uipErrorCodeMessageService;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// This value is stored as given. It is the one constructor argument without a null check.
        /// </summary>
        private readonly TraceEventTypes _traceEventTypes;
        private readonly ILogger _logger;


        /// <summary>
        /// Five of the six parameters are checked against null. traceEventTypes is copied into the
        /// field unchecked.
        /// </summary>
        public UipRendererViewModelFactory(IUipControlService uipControlService, IUipProgressModelFactory uipProgressModelFactory, Dispatcher dispatcher, TraceEventTypes traceEventTypes, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
        {
            if (uipControlService == null)
            {
                throw new ArgumentNullException("uipControlService");
            }

            if (uipProgressModelFactory == null)
            {
                throw new ArgumentNullException("uipProgressModelFactory");
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (uipErrorCodeMessageService == null)
            {
                throw new ArgumentNullException("uipErrorCodeMessageService");
            }

            _uipProgressModelFactory = uipProgressModelFactory;
            _traceEventTypes = traceEventTypes;
            _uipControlService = uipControlService;
            _dispatcher = dispatcher;
            _logger = logger;
            _uipErrorCodeMessageService = uipErrorCodeMessageService;
        }

        /// <summary>
        /// The label is the third parameter here but is passed near the end of the constructor
        /// call. The per-call services are forwarded without null checks.
        /// </summary>
        public IUipRendererViewModel Create(SystemId systemId, IUipInstanceId uipInstanceId, string label, IUipInformation uipInformation, IUipMessageBoxService uipMessageBoxService, IUipProgressService uipProgressService, IDtmUiService dtmUiService, Context context, CallContext callContext, IDeviceAccess deviceAccess, IUipErrorCallback uipErrorCallback, IUipClosingCallback uipClosingCallback)
        {
           // Argument order differs from this method's own parameter order, so a change to
           // UipRendererViewModel's constructor needs each position matched by name, not by
           // position here.
           return new UipRendererViewModel(systemId, uipInstanceId, uipInformation, _uipControlService, uipMessageBoxService, uipProgressService, _uipProgressModelFactory, dtmUiService , _logger, context, callContext, _traceEventTypes, deviceAccess, label, uipErrorCallback, uipClosingCallback, _dispatcher, _uipErrorCodeMessageService);
        }
    }
}
