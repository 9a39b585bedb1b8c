/*
 * Builds transfer, download and upload workspaces from pairs of data sources. The constructor
 * indexes the injected data source providers by the data source type each one reports. It also
 * registers one constructor delegate per workspace type; each delegate captures the shared
 * services and calls CreateWorkspaceStorage again for every workspace it builds. The
 * transfer-config CreateWorkspace resolves a provider for each view's runtime type, builds both
 * data sources and picks the delegate by the TWorkspace type argument. The single-data-source
 * overload instead takes its second source from an existing ITransferConfigWorkspace, and the
 * view/director overload always throws.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class TransferConfigWorkspaceFactory : ITransferConfigWorkspaceFactory, IWorkspaceFactory
    {
        private readonly IDefaultValueResolver _defaultValueResolver;
        private readonly Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService.IConfigChangeCounterService _configChangeCounterService;
        private readonly IBitEnumValueModificationRule _bitEnumValueModificationRule;

        /// <summary>
        /// Keyed by each provider's DataSourceType but looked up with a view's runtime type, so a
        /// provider is found only when that type equals the exact view class; base classes and
        /// interfaces of the view do not match.
        /// </summary>
        private Dictionary<Type, IDataSourceProvider> DataSourceProviders
        {
            get;
        }

        /// <summary>
        /// Maps a workspace type to a delegate taking a first data source, a second data source,
        /// the view, the attribute resolver locator, the edd service and the default value
        /// resolver. Lookups use the indexer, so a TWorkspace with no entry here throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, Func<IDataSource, IDataSource, IView, IAttributeResolverLocator, IEddService, IDefaultValueResolver, IWorkspace>> _workspaces = new Dictionary<Type, Func<IDataSource, IDataSource, IView, IAttributeResolverLocator, IEddService, IDefaultValueResolver, IWorkspace>>();

        public TransferConfigWorkspaceFactory(
            IEnumerable<IDataSourceProvider> datasourceproviders,
            Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage.IDataItemFactory dataItemFactory,
            ILogger logger,
            Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces.IConfigurationSettings configurationSettings,
            ICallContextManager callContextManager,
            ICircularDependencyChecker circularDependencyChecker,
            IDefaultValueResolver defaultValueResolver,
            IWorkspaceStorageFactory workspaceStorageFactory,
            IActionHandler actionHandler,
            IBitEnumValueModificationRule bitEnumValueModificationRule,
            Velledex.CCS.Common.Contexts.IUserContextFactory userContextFactory,
            Velledex.CCS.Common.Threading.Implementation.IPrivateThreadPool2 threadpool,
            Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService.IConfigChangeCounterService configChangeCounterService)
        {
            this.DataSourceProviders = new Dictionary<Type, IDataSourceProvider>();
            this._defaultValueResolver = defaultValueResolver;
            this._configChangeCounterService = configChangeCounterService;
            this._bitEnumValueModificationRule = bitEnumValueModificationRule;

            foreach (var provider in datasourceproviders)
            {
                // Dictionary.Add throws ArgumentException when two providers report the same
                // DataSourceType, so construction fails rather than keeping one of them.
                this.DataSourceProviders.Add(provider.DataSourceType, provider);
            }

            // Keyed by the concrete TransferConfigWorkspace class, not an interface. The second
            // data source is cast to IDataNotification, so a source that does not implement it
            // throws InvalidCastException when the delegate runs.
            this._workspaces.Add(typeof(TransferConfigWorkspace), (source, methodOnlineDataNotification, view, attributeresolverlocator, eddservice, defaultvalueresolver) =>
                    new ParameterCacheSource(source, (IDataNotification)methodOnlineDataNotification, eddservice, view, defaultvalueresolver, workspaceStorageFactory.CreateWorkspaceStorage(dataItemFactory), attributeresolverlocator, logger, configurationSettings, callContextManager, circularDependencyChecker, actionHandler));

            // The download and upload entries pass identical arguments and differ only in the
            // class they construct.
            this._workspaces.Add(typeof(IDownloadWorkspace), (source, destination, view, attributeresolverlocator, eddservice, defaultvalueresolver) =>
                    new DownloadWorkspace(source, destination, eddservice, view, defaultvalueresolver, logger, configurationSettings, workspaceStorageFactory.CreateWorkspaceStorage(dataItemFactory), attributeresolverlocator, callContextManager, circularDependencyChecker, actionHandler));

            this._workspaces.Add(typeof(IUploadWorkspace), (source, destination, view, attributeresolverlocator, eddservice, defaultvalueresolver) =>
                    new DataWorkspace(source, destination, eddservice, view, defaultvalueresolver, logger, configurationSettings, workspaceStorageFactory.CreateWorkspaceStorage(dataItemFactory), attributeresolverlocator, callContextManager, circularDependencyChecker, actionHandler));
        }

        IWorkspace IWorkspaceFactory.CreateWorkspace<TWorkspace>(IView view, IWorkspaceDirector workspaceDirector, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, IEddService eddService, IActionHandler actionHandler, Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces.IDeviceInformationService deviceInformationService, ICommitActions commitActions, Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces.ISyncService syncService, IReferenceListBuilder referenceListBuilder)
        {
            // Callers must go through one of the other two overloads.
            throw new NotSupportedException();
        }

        IWorkspace IWorkspaceFactory.CreateWorkspace<TWorkspace>(IDataSource dataSource, IView view, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, IEddService eddService)
        {
            // A null dataSource also fails this pattern match, so both null and a
            // non-transfer-config source end up throwing here.
            if (!(dataSource is ITransferConfigWorkspace tcWorkspace))
                throw new ArgumentNullException("tcWorkspace");

            // The given data source becomes the first argument, and its OnlineDataSource becomes
            // the second. For TransferConfigWorkspace, that second argument is the one the
            // ParameterCacheSource delegate casts to IDataNotification.
            return this._workspaces[typeof(TWorkspace)](dataSource, tcWorkspace.OnlineDataSource, view, attributeResolverLocator, eddService, defaultValueResolver);
        }

        IWorkspace ITransferConfigWorkspaceFactory.CreateWorkspace<TWorkspace>(IView sourceView, IView destinationView, IWorkspaceDirector workspaceDirector, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, IEddService eddService, IActionHandler actionHandler, Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces.IDeviceInformationService deviceInformationService, ICommitActions commitActions, Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces.ISyncService syncService, IReferenceListBuilder referenceListBuilder)
        {
            IDataSource source;
            IDataSourceProvider provider;

            // The source provider is resolved and its data source created before the destination
            // lookup. A missing destination provider therefore throws after the source data source
            // already exists.
            if (!this.DataSourceProviders.TryGetValue(sourceView.GetType(), out provider))
            {
                throw new KeyNotFoundException($"Type {sourceView.GetType()} not found");
            }

            // Both data sources get the injected _defaultValueResolver, while the
            // defaultValueResolver parameter reaches only the workspace delegate.
            source = provider.CreateDataSource(sourceView, workspaceDirector, eddService, _defaultValueResolver, actionHandler, deviceInformationService, commitActions, syncService, _bitEnumValueModificationRule, attributeResolverLocator, referenceListBuilder, _configChangeCounterService);

            if (!this.DataSourceProviders.TryGetValue(destinationView.GetType(), out provider))
            {
                throw new KeyNotFoundException($"Type {destinationView.GetType()} not found");
            }

            IWorkspace workspace = null;
            IDataSource destination;

            destination = provider.CreateDataSource(destinationView, workspaceDirector, eddService, _defaultValueResolver, actionHandler, deviceInformationService, commitActions, syncService, _bitEnumValueModificationRule, attributeResolverLocator, referenceListBuilder, _configChangeCounterService);

            // If either provider returns null, the method returns null instead of throwing, so
            // callers must check the result.
            if (source != null && destination != null)
            {
                // Only sourceView is handed to the workspace; destinationView is used solely to
                // create the destination data source.
                workspace = this._workspaces[typeof(TWorkspace)](source, destination, sourceView, attributeResolverLocator, eddService, defaultValueResolver);
            }

            return workspace;
        }
    }
}
