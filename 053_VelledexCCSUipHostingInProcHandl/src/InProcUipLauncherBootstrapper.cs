/*
 * Wires the full object graph behind the in-process UIP host from externally supplied services and
 * returns the launcher factory that starts UIP windows. One dispatcher is chosen once and handed
 * to every UI-bound factory and to the handler factory, so all of them dispatch to the same
 * thread. The handler factory and the launcher factory each need the other. The handler factory is
 * therefore built first, and its UipLauncherFactory property is assigned once the launcher factory
 * exists, letting handlers open further UIP instances. Bootstrap returns only after that
 * assignment.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Velledex.CCS.UipHosting.UipRenderer.Factories;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.UIPHosting;
using Fdi.Frame;
using Fdi.Frame.DefaultApplication;
using Fdi.Frame.ImportExport;
using UipHostingPropertiesService = Velledex.CCS.UipHosting.UipRenderer.Interfaces.IUipHostingPropertiesService;

namespace Velledex.CCS.UipHosting.InProc.Handler
{
    public class InProcUipLauncherBootstrapper
    {
        private readonly ILogger _logger;

        public InProcUipLauncherBootstrapper(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;
        }

        /// <summary>
        /// The label is passed to the window view model factory; uipCommandObserver is optional and
        /// is forwarded as given, possibly null, to the device access factory.
        /// </summary>
        public IUipLauncherFactory Bootstrap(INotificationService notificationService,
            IUserSettingsFactory userSettingsFactory,
            ITrace trace,
            TraceEventTypes traceEventTypes,
            IUipInformationProvider uipInformationProvider,
            IOpenDefaultApplication openDefaultApplicationService,
            IFileExport fileExportService,
            IFileImport fileImportService,
            UipHostingPropertiesService uipHostingPropertiesService,
            IActivityManager activityManager,
            ISubscriptionActivityManager subscriptionActivityManager,
            IUipErrorCodeMessageService uipErrorCodeMessageService,
            string label,
            IUipCommandObserver uipCommandObserver = null)
        {
            Dispatcher dispatcher;
            // Application.Current is non-null when a WPF Application object exists in the process;
            // its dispatcher belongs to that application's UI thread.
            if (Application.Current != null)
            {
                dispatcher = Application.Current.Dispatcher;
            }
            else
            {
                // Without an Application, Dispatcher.CurrentDispatcher returns the dispatcher of
                // the thread calling Bootstrap, creating one if it has none, so that thread
                // becomes the one all the factories dispatch to.
                dispatcher = Dispatcher.CurrentDispatcher;
            }

            //Factory level classes should be created here with external dependencies. 
            UipProgressModelFactory progressModelFactory = new UipProgressModelFactory(_logger);
            UipProgressViewModelFactory progressViewModelFactory = new UipProgressViewModelFactory(dispatcher, _logger);
            // The control service and the renderer factory receive the same dispatcher, and the
            // renderer factory also gets the progress model factory created on the line above.
            UipRendererViewModelFactory rendererViewModelFactory = new UipRendererViewModelFactory(new UipRenderer.Common.UipControlService(dispatcher, _logger), progressModelFactory, dispatcher, traceEventTypes, _logger, uipErrorCodeMessageService);
            UipAuditTrailFactory auditTrailFactory = new UipAuditTrailFactory(notificationService, _logger);
            UipDeviceAccessFactory deviceAccessFactory = new UipDeviceAccessFactory(trace, activityManager, uipCommandObserver);
            SubscribeChildrenHandlerLocator subscribeChildrenHandlerLocator = new SubscribeChildrenHandlerLocator(trace);
            // The children handler locator built just above is used only here.
            UipSubscriptionManagerFactory subscriptionManagerFactory = new UipSubscriptionManagerFactory(activityManager, subscriptionActivityManager, subscribeChildrenHandlerLocator, trace);
            UipActionsModelFactory uipActionsModelFactory = new UipActionsModelFactory(_logger);
            UipFrameModelFactory frameModelFactory = new UipFrameModelFactory(openDefaultApplicationService, fileExportService, fileImportService, uipHostingPropertiesService, userSettingsFactory, trace, _logger);
            // The lock manager factory is not given to the window view model factory; it goes to
            // the launcher factory, which passes it to each launcher it creates.
            LockManagerFactory lockManagerFactory = new LockManagerFactory(activityManager, _logger);

            //Factory level classes should be created here with external dependencies will be passed in the constructor.
            UipWindowViewModelFactory windowFactory = new UipWindowViewModelFactory(uipInformationProvider, frameModelFactory, progressViewModelFactory, rendererViewModelFactory, auditTrailFactory, deviceAccessFactory, subscriptionManagerFactory, uipActionsModelFactory, dispatcher, _logger, uipErrorCodeMessageService, label);

            //Create the UipHandlerFactory that will be used by the host.
            InProcUipHandlerFactory uipHandlerFactory = new InProcUipHandlerFactory(windowFactory, notificationService, uipInformationProvider, dispatcher, _logger);
            //Uip factory that will be used to initialize instance of objects inside window factory and derived classes
            IUipLauncherFactory uipLauncherFactory = new UipLauncherFactory(uipHandlerFactory, _logger, lockManagerFactory);

            //Store the Uip Handler reference in the window UIP so that UIP can create other instance of UIP.
            uipHandlerFactory.UipLauncherFactory = uipLauncherFactory;

            //Return the factory that can later be used to launch the UIP.
            return uipLauncherFactory;
        }
    }
}
