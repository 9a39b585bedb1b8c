/*
 * Builds an online data source for a view by assembling write handlers, a request manager, a
 * parameter scanner, an operation router and local workspace storage around the services given at
 * construction. A thread pool must be supplied through SetThreadPool before CreateDataSource is
 * called, or that call throws. The circular dependency checker and the injected services are
 * shared by every data source this provider creates, while the handlers, scanner and storage are
 * built anew on each call. DataSourceType reports DeviceOnlineView as the view type this provider
 * serves.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Configuration.Bootstrapper.Factories;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Protocol.Hart;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Bootstrapper.Providers
{
    public class OnlineDataSourceProvider : IDataSourceProvider
    {
        private readonly ICircularDependencyChecker _circularDependencyChecker;
        private readonly ILogger _logger;
        private readonly IConfigurationSettings _settings;
        private readonly ICommunicationManager _communicationManager;
        private readonly IDdParamValueProvider _ddParamValueProvider;
        private readonly ICommunicationLockingManager _communicationLockingManager;
        private readonly IClearConfigChangeFlagService _clearConfigChangeFlagService;
        private readonly IWorkspaceStorageFactory _workspaceStorageFactory;
        private readonly IUserContextFactory _userContextFactory;
        /// <summary>
        /// Set to typeof(DeviceOnlineView) in the constructor and never changed; DataSourceType
        /// exposes it.
        /// </summary>
        private readonly Type _supportedDataView;
        /// <summary>
        /// Not readonly because SetThreadPool fills it after construction; it stays null until
        /// then, and CreateDataSource rejects that state.
        /// </summary>
        private IPrivateThreadPool2 _threadPool;

        public OnlineDataSourceProvider(ILogger logger, IConfigurationSettings settings, ICommunicationManager communicationManager, ICommunicationLockingManager communicationLockingManager, IDdParamValueProvider ddParamValueProvider, IClearConfigChangeFlagService   clearConfigChangeFlag, IWorkspaceStorageFactory workspaceStorageFactory,
		IUserContextFactory userContextFactory)
        {
            _logger = logger;
            _settings = settings;
            _communicationManager = communicationManager;
            _communicationLockingManager = communicationLockingManager;
            _ddParamValueProvider = ddParamValueProvider;
            _supportedDataView = typeof(DeviceOnlineView);
            _clearConfigChangeFlagService = clearConfigChangeFlag;
            _workspaceStorageFactory = workspaceStorageFactory;
            _userContextFactory = userContextFactory;
            // One checker per provider, created here rather than injected; the same instance goes
            // to HartCommandService, GpeRequestHandler and each OnlineDataSource built by this
            // provider.
            _circularDependencyChecker = new CircularDependencyChecker2(logger);
        }

        /// <summary>
        /// A later call replaces the pool used by any following CreateDataSource calls.
        /// </summary>
        public void SetThreadPool(IPrivateThreadPool2 threadpool)
        {
            _threadPool = threadpool;
        }

        public IDataSource CreateDataSource(IView view, IWorkspaceDirector workspaceDirector, IEddService eddService,
            IDefaultValueResolver defaultValueResolver, IActionHandler actionHandler,
            IDeviceInformationService deviceInformationService, ICommitActions commitActions, ISyncService syncService,
            IBitEnumValueModificationRule bitEnumValueModificationRule, IAttributeResolverLocator attributeResolverLocator, IReferenceListBuilder referenceListBuilder, IConfigChangeCounterService configChangeCounterService)
        {
            // Checked first, so no handlers or storage are created when the pool is missing; the
            // pool later goes to both ParameterScanner and OnlineDataSource.
            if (_threadPool == null)
            {
                throw new NullReferenceException("ThreadPool was not set");
            }
            var writeHandlers = new List<IWriteHandler>();
            var hartCommandHandler = new HartCommandHandler(eddService, actionHandler, _logger);
            var writeCommandHandler = new WriteCommandHandler(eddService, actionHandler, _logger);
            var operationService = new OperationService(eddService, actionHandler, _logger);

            // itemSourcesForCommit lists HartRequestFilter, built from deviceInformationService,
            // before PriorityCommandSelector and feeds HartCommandService.
            // itemSourcesForDefaultValue holds only a PriorityCommandSelector and feeds
            // GpeRequestHandler.
            var itemSourcesForCommit = new List<ICommandListBuilder>{new HartRequestFilter(deviceInformationService), new PriorityCommandSelector()};
            var itemSourcesForDefaultValue = new List<ICommandListBuilder>{new PriorityCommandSelector()};

            // The three write handlers are added in this order, and OperationRouter receives the
            // whole list.
            writeHandlers.Add(new HartCommandService(new CompositeCommandSelector(itemSourcesForCommit), workspaceDirector, eddService, hartCommandHandler, _logger, _settings, _circularDependencyChecker));
            writeHandlers.Add(new FfCommunicationHandler(workspaceDirector, eddService, operationService, _logger, _settings));
            writeHandlers.Add(new GpeRequestHandler(new CompositeCommandSelector(itemSourcesForDefaultValue), workspaceDirector, eddService, writeCommandHandler, _logger, _settings, _circularDependencyChecker));

            var requestManager = new RequestManager(new RequestContextFactory(), _logger);
            var parameterScanner = new ParameterScanner(workspaceDirector, _logger, _settings, _threadPool);
            // The router gets every write handler together with deviceInformationService.
            // GetHandlerFor(view.SystemId) is called on it twice below: once for the data source
            // and once for the scanner.
            var operationRouter = new OperationRouter(writeHandlers, deviceInformationService);
            // Storage is created on each call from the injected factory, with a fresh
            // DataItemFactory that carries the bit-enum rule and the default value resolver.
            var workspaceStorage = _workspaceStorageFactory.CreateLocalWorkspaceStorage(new DataItemFactory(_logger, _settings,
                bitEnumValueModificationRule, defaultValueResolver), eddService, _logger, syncService);

            // The data source and its scanner need each other, so the data source is built
            // with the scanner and then passed back to it below.
            var onlineDataSource = new OnlineDataSource( _logger, _settings, workspaceDirector, eddService, requestManager,
                operationRouter.GetHandlerFor(view.SystemId), 
                _communicationManager, _communicationLockingManager, workspaceStorage, _circularDependencyChecker, _ddParamValueProvider, 
                configChangeCounterService, _clearConfigChangeFlagService, defaultValueResolver, commitActions,
                attributeResolverLocator, parameterScanner, _userContextFactory, 
                _threadPool);

            // Initialization runs only after the data source is fully constructed, so the
            // scanner never sees a partly built instance.
            parameterScanner.SetDataSource(onlineDataSource, operationRouter.GetHandlerFor(view.SystemId));
            
            // Each call returns a new instance; the provider keeps no reference to it.
            return onlineDataSource;
        }

        public Type DataSourceType => _supportedDataView;
    }
}
