/*
 * Builds InProcUipHandler instances from a fixed set of shared services captured at construction
 * plus per-launch arguments supplied by the launcher. The constructor rejects any null service.
 * The UipLauncherFactory property is set afterwards, so it is the one dependency that can still be
 * null when Create runs. The bootstrapper assigns it right after building the launcher factory,
 * which itself needs this handler factory.
 */
using System;
using System.Windows.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;

namespace Velledex.CCS.UipHosting.InProc.Handler
{
    public class InProcUipHandlerFactory : IUipHandlerFactory
    {
        /// <summary>
        /// Settable rather than a constructor argument because the launcher factory is built from
        /// this handler factory; its value is handed to every handler created afterwards, and a
        /// handler created before it is assigned receives null.
        /// </summary>
        public IUipLauncherFactory UipLauncherFactory { get; set; }
        private readonly IUipWindowViewModelFactory _uipWindowViewModelFactory;
        private readonly INotificationService _notificationService;
        private readonly IUipInformationProvider _informationProvider;
        private readonly Dispatcher _dispatcher;
        private readonly ILogger _logger;

        //Constructor
        public InProcUipHandlerFactory(IUipWindowViewModelFactory uipWindowViewModelFactory, INotificationService notificationService, IUipInformationProvider uipInformationProvider, Dispatcher dispatcher, ILogger logger)
        {
            if (uipWindowViewModelFactory == null)
            {
                throw new ArgumentNullException("uipWindowViewModelFactory");
            }
            if (notificationService == null)
            {
                throw new ArgumentNullException("notificationService");
            }
            if (uipInformationProvider == null)
            {
                throw new ArgumentNullException("uipInformationProvider");
            }
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _dispatcher = dispatcher;
            _notificationService = notificationService;
            _informationProvider = uipInformationProvider;
            _logger = logger;
            _uipWindowViewModelFactory = uipWindowViewModelFactory;
        }

        /// <summary>
        /// Combines per-launch values with the shared services; the lock manager and launcher are
        /// whatever the caller passes, so handlers share one lock manager whenever a caller reuses
        /// it.
        /// </summary>
        public IUipHandler Create(SystemId systemId, Guid uipId, UipContext context, CallContext callContext, string label, LaunchSource launchSource, ILockManager internalLockManager, IUipLauncher uipLauncher)
        {
            return new InProcUipHandler(systemId, uipId, context, callContext, _uipWindowViewModelFactory, UipLauncherFactory, _notificationService,
                 _informationProvider, _dispatcher, _logger, label, launchSource, internalLockManager, uipLauncher);
        }
    }
}
