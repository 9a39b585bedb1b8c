/*
 * Builds workspaces for views by pairing a data source with a workspace builder. The constructor
 * indexes the injected data source providers by the view type each serves, and registers three
 * builder delegates keyed by the workspace type a caller asks for. The first CreateWorkspace
 * overload finds the provider for the view's runtime type and has it create a data source. It then
 * hands that source to the second overload, which runs the builder registered for the requested
 * type. The builders capture the constructor's dependencies and reuse them for every workspace,
 * but ask the storage factory for a new storage each time.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class WorkspaceFactory : IWorkspaceFactory
    {
        private readonly IDefaultValueResolver _defaultValueResolver;
        private readonly IBitEnumValueModificationRule _bitEnumValueModificationRule;
        /// <summary>
        /// Keyed by each provider's DataSourceType, which CreateWorkspace matches against the exact
        /// runtime type of a view; the public setter lets the whole map be replaced after
        /// construction.
        /// </summary>
        public Dictionary<Type, IDataSourceProvider> DataSourceProviders { get; set; }
        /// <summary>
        /// Maps the type a caller names as TWorkspace to a builder; the delegate takes the resolver
        /// as its last argument, so the second CreateWorkspace reorders its arguments to fit.
        /// </summary>
        private readonly Dictionary<Type, Func<IDataSource, IView, IAttributeResolverLocator, IEddService, IDefaultValueResolver, IWorkspace>> _workspaces = new Dictionary<Type, Func<IDataSource, IView, IAttributeResolverLocator, IEddService, IDefaultValueResolver, IWorkspace>>();
        private readonly IConfigChangeCounterService _configChangeCounterService;

        public WorkspaceFactory(
            IEnumerable<IDataSourceProvider> datasourceproviders,
            IDataItemFactory dataItemFactory,
            ILogger logger,
            IConfigurationSettings configurationSettings,
            INotificationService notificationService,
            ICallContextManager callContextManager,
            ICircularDependencyChecker circularDependencyChecker,
            IConfigChangeMonitor configChangeMonitor,
            IDefaultValueResolver defaultValueResolver,
            IWorkspaceStorageFactory workspaceStorageFactory,
            IActionHandler actionHandler,
            IBitEnumValueModificationRule bitEnumValueModificationRule,
            IConfigActivityManager configActivityManager,
            IUserContextFactory userContextFactory,
            IPrivateThreadPool2 threadpool,
            IEventFacilitator eventFacilitator,
            bool isFdiCompliant,
            IConfigChangeCounterService configChangeCounterService
            )
        {
            this.DataSourceProviders = new Dictionary<Type, IDataSourceProvider>();
            _defaultValueResolver = defaultValueResolver;
            _bitEnumValueModificationRule = bitEnumValueModificationRule;
            _configChangeCounterService = configChangeCounterService;

            // Dictionary.Add throws ArgumentException if two providers report the same
            // DataSourceType, so construction fails instead of one provider replacing the other.
            foreach (var datasourceprovider in datasourceproviders)
            {
                DataSourceProviders.Add(datasourceprovider.DataSourceType, datasourceprovider);
            }

            // Requests for ICommitWorkspace get a DeviceWorkspace. This is the only builder that
            // receives isFdiCompliant, and it asks for storage on each call instead of once here.
            _workspaces.Add(typeof(ICommitWorkspace), (source, view, attributeresolverlocator, eddservice, defaultvalueresolver) =>
                 new DeviceWorkspace(
                     source,
                     eddservice,
                     view,
                     workspaceStorageFactory.CreateWorkspaceStorage(dataItemFactory),
                     attributeresolverlocator,
                     defaultvalueresolver,
                     logger,
                     configurationSettings,
                     callContextManager,
                     circularDependencyChecker,
                     actionHandler,
                     isFdiCompliant));


            // Keyed by the concrete TransferConfigWorkspace class rather than an interface, so
            // only a request naming that class reaches this DataSourceWorkspace builder.
            _workspaces.Add(typeof(TransferConfigWorkspace), (source, view, attributeresolverlocator, eddservice, defaultvalueresolver) =>
                 new DataSourceWorkspace(
                     source,
                     eddservice,
                     view,
                     defaultvalueresolver,
                     workspaceStorageFactory.CreateWorkspaceStorage(dataItemFactory),
                     attributeresolverlocator,
                     logger,
                     configurationSettings,
                     callContextManager,
                     circularDependencyChecker,
                     actionHandler));

            // Requests for IDeviceWorkspace get a CachedDeviceWorkspace, the only builder wired to
            // the notification service, change monitor, thread pool, event facilitator and
            // change-counter service.
            _workspaces.Add(typeof(IDeviceWorkspace), (source, view, attributeresolverlocator, eddservice, defaultvalueresolver) =>
                                         new CachedDeviceWorkspace(
                                             source,
                                             eddservice,
                                             view,
                                             defaultvalueresolver,
                                             logger,
                                             configurationSettings,
                                             workspaceStorageFactory.CreateWorkspaceStorage(dataItemFactory),
                                             attributeresolverlocator,
                                             notificationService,
                                             callContextManager,
                                             circularDependencyChecker,
                                             configChangeMonitor,
                                             actionHandler,
                                             dataItemFactory,
                                             configActivityManager,
                                             userContextFactory,
                                             threadpool,
                                             eventFacilitator,
                                             configChangeCounterService));

        }

        /// <summary>
        /// Creates the data source and the workspace in one step. TWorkspace must be exactly one of
        /// the three registered keys, or the builder lookup throws KeyNotFoundException after the
        /// data source has already been created.
        /// </summary>
        public IWorkspace CreateWorkspace<TWorkspace>(IView view,
            IWorkspaceDirector workspaceDirector,
            IDefaultValueResolver defaultValueResolver,
            IAttributeResolverLocator attributeResolverLocator,
            IEddService eddService,
            IActionHandler actionHandler,
            IDeviceInformationService deviceInformationService,
            ICommitActions commitActions,
            ISyncService syncService,
            IReferenceListBuilder referenceListBuilder)
            where TWorkspace : IWorkspace
        {
            IDataSourceProvider provider;

            // The lookup uses the exact runtime type, so a view subclass does not match a provider
            // registered for its base type; it throws here, before any data source is built.
            if (!DataSourceProviders.TryGetValue(view.GetType(), out provider))
            {
                throw new KeyNotFoundException(string.Format("Type {0} not found", view.GetType()));
            }
            // The data source gets the resolver and bit-enum rule passed to the constructor, while
            // the workspace below gets this call's defaultValueResolver argument.
            var source = provider.CreateDataSource(view, workspaceDirector, eddService, _defaultValueResolver, actionHandler, deviceInformationService, commitActions, syncService, _bitEnumValueModificationRule, attributeResolverLocator, referenceListBuilder, _configChangeCounterService);

            IWorkspace workspace = CreateWorkspace<TWorkspace>(source, view, defaultValueResolver, attributeResolverLocator, eddService);

            return workspace;
        }

        /// <summary>
        /// Builds a workspace over an existing data source without consulting the providers. Asking
        /// for DeviceWorkspace instead of ICommitWorkspace, for example, throws
        /// KeyNotFoundException because the keys match types exactly.
        /// </summary>
        public IWorkspace CreateWorkspace<TWorkspace>(IDataSource dataSource,
                                                      IView view,
                                                      IDefaultValueResolver defaultValueResolver,
                                                      IAttributeResolverLocator attributeResolverLocator,
                                                      IEddService eddService)
            where TWorkspace : IWorkspace
        {

            return _workspaces[typeof(TWorkspace)](dataSource,
                                                   view,
                                                   attributeResolverLocator,
                                                   eddService,
                                                   defaultValueResolver);

        }
    }
}
