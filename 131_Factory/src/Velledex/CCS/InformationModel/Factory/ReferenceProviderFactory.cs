/*
 * Builds reference providers on demand from a table that maps each provider type to a delegate
 * creating a new instance of it. The constructor fills that table, and each delegate captures
 * whichever of the injected services its provider needs. RegisterProvider adds further types after
 * construction. CreateReferenceProviders turns a sequence of types into fresh provider objects.
 * Both methods lock the same dictionary, so registration and creation do not touch it at the same
 * time.
 */
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.TemplateServices.Interfaces;
using Velledex.CCS.InformationModel.Aliasing;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Implementation.Actions;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;

namespace Velledex.CCS.InformationModel.Factory
{
    /// <summary>
    /// Hands out a new provider object on every request rather than cached ones, so two callers
    /// asking for the same type never share an instance.
    /// </summary>
    public class ReferenceProviderFactory : IReferenceProviderFactory
    {
        /// <summary>
        /// Keeps the wrapper given to the constructor; the delegates below capture the constructor
        /// parameter directly rather than reading this field.
        /// </summary>
        private readonly IDotNetWrapper dotNetWrapper;
        /// <summary>
        /// Keyed by the concrete provider type; the value is invoked once per requested instance,
        /// so holding a delegate here costs nothing until a provider is actually asked for.
        /// </summary>
        private readonly Dictionary<Type, System.Func<IReferenceProvider>> providerFactories;

        /// <summary>
        /// Nothing is created here: the services are only captured by the lambdas, and the provider
        /// constructors run later inside CreateReferenceProviders. No argument is checked for null
        /// at this point.
        /// </summary>
        public ReferenceProviderFactory(IReferenceStore referenceStore, IDeviceCollectionService deviceCollectionService,
            ITemplateCollectionService templateCollectionService, 
            IUnsolicitedUiDeviceActionManager unsolicitedUiDeviceActionManager,
            IMenuMappingResolver menuMappingResolver, IParameterBrowsePathBuilder parameterBrowsePathBuilder,
            IDotNetWrapper dotNetWrapper, IResourceFileService resourceFileService, ILogger logger)
        {                       
            // Dictionary.Add throws ArgumentException on a repeated key, so each type below must
            // appear once or construction of the factory fails.
            this.providerFactories = new Dictionary<Type, Func<IReferenceProvider>>();
            // The same referenceStore instance is captured by every delegate that takes it, so all
            // providers built from this factory share one store.
            this.providerFactories.Add(typeof(ConfigurationReferenceProvider), () => new ConfigurationReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(ConfigurationReferenceProvider3), () => new ConfigurationReferenceProvider3(referenceStore));
            this.providerFactories.Add(typeof(ObjectsReferenceProvider), () => new ObjectsReferenceProvider());
            this.providerFactories.Add(typeof(DeviceSetReferenceProvider), () => new DeviceSetReferenceProvider());
            this.providerFactories.Add(typeof(SystemReferenceProvider), () => new SystemReferenceProvider(deviceCollectionService));
            this.providerFactories.Add(typeof(TemplateSetReferenceProvider2), () => new TemplateSetReferenceProvider2());
            this.providerFactories.Add(typeof(EditWorkspaceReferenceProvider), () => new EditWorkspaceReferenceProvider());
            this.providerFactories.Add(typeof(HistoricSetReferenceProvider), () => new HistoricSetReferenceProvider());
            this.providerFactories.Add(typeof(HistoricReferenceProvider), () => new HistoricReferenceProvider());
            this.providerFactories.Add(typeof(TemplateSetReferenceProvider), () => new TemplateSetReferenceProvider());
            this.providerFactories.Add(typeof(NonEditWorkspaceReferenceProvider), () => new NonEditWorkspaceReferenceProvider());
            this.providerFactories.Add(typeof(DdTemplateReferenceProvider), () => new DdTemplateReferenceProvider());
            // The online, offline, current and historic view providers all receive this one action
            // manager instance.
            this.providerFactories.Add(typeof(OnlineViewReferenceProvider), () => new OnlineViewReferenceProvider(unsolicitedUiDeviceActionManager));
            this.providerFactories.Add(typeof(OfflineViewReferenceProvider), () => new OfflineViewReferenceProvider(unsolicitedUiDeviceActionManager));
            this.providerFactories.Add(typeof(TopLevelMenuReferenceProvider), () => new TopLevelMenuReferenceProvider());
            this.providerFactories.Add(typeof(ReferenceProvider), () => new ReferenceProvider());
            this.providerFactories.Add(typeof(ReferenceArrayReferenceProvider), () => new ReferenceArrayReferenceProvider());
            this.providerFactories.Add(typeof(UnitRelationReferenceProvider), () => new UnitRelationReferenceProvider());
            this.providerFactories.Add(typeof(ConfigurationReferenceProvider5), () => new ConfigurationReferenceProvider5(referenceStore));
            this.providerFactories.Add(typeof(TopLevelFgAliasReferenceProvider), () => new TopLevelFgAliasReferenceProvider(menuMappingResolver));
            this.providerFactories.Add(typeof(RefreshRelationReferenceProvider), () => new RefreshRelationReferenceProvider());
            this.providerFactories.Add(typeof(GraphReferenceProvider), () => new GraphReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(ActionRequestReferenceProvider), () => new ActionRequestReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(ImageReferenceProvider), () => new ImageReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(DdItemReferenceProvider), () => new DdItemReferenceProvider());
            // The configuration provider here and the variable alias provider below are the only
            // entries that take the .NET wrapper.
            this.providerFactories.Add(typeof(ConfigurationReferenceProvider4), () => new ConfigurationReferenceProvider4(dotNetWrapper));
            this.providerFactories.Add(typeof(VariableAliasReferenceProvider), () => new VariableAliasReferenceProvider(parameterBrowsePathBuilder, dotNetWrapper));
            this.providerFactories.Add(typeof(NodeReferenceProvider), () => new NodeReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(CurrentViewReferenceProvider), () => new CurrentViewReferenceProvider(unsolicitedUiDeviceActionManager));
            this.providerFactories.Add(typeof(TemplateReferenceProvider), () => new TemplateReferenceProvider(templateCollectionService));
            this.providerFactories.Add(typeof(ActionReferenceProvider2), () => new ActionReferenceProvider2());
            this.providerFactories.Add(typeof(SubUidReferenceProvider), () => new SubUidReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(VariableReferenceProvider), () => new VariableReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(VariableReferenceProvider2), () => new VariableReferenceProvider2(referenceStore));
            this.providerFactories.Add(typeof(BlockReferenceProvider), () => new BlockReferenceProvider());
            this.providerFactories.Add(typeof(DefaultBlockMenuReferenceProvider), () => new DefaultBlockMenuReferenceProvider());
            this.providerFactories.Add(typeof(DefaultBlockMenuUidReferenceProvider), () => new DefaultBlockMenuUidReferenceProvider());
            this.providerFactories.Add(typeof(ActionReferenceProvider), () => new ActionReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(UidReferenceProvider), () => new UidReferenceProvider());
            this.providerFactories.Add(typeof(UidReferenceProvider2), () => new UidReferenceProvider2());
            this.providerFactories.Add(typeof(OfflineLinkReferenceProvider), () => new OfflineLinkReferenceProvider());
            this.providerFactories.Add(typeof(ConfigurationReferenceProvider2), () => new ConfigurationReferenceProvider2());
            this.providerFactories.Add(typeof(ConfigurationReferenceProvider6), () => new ConfigurationReferenceProvider6());
            this.providerFactories.Add(typeof(DdItemReferenceProvider2), () => new DdItemReferenceProvider2());
            this.providerFactories.Add(typeof(ActionSetReferenceProvider), () => new ActionSetReferenceProvider());
            this.providerFactories.Add(typeof(ParameterSetReferenceProvider), () => new ParameterSetReferenceProvider());
            this.providerFactories.Add(typeof(UnsolicitedUiActionReferenceProvider), () => new UnsolicitedUiActionReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(UnitRelationSetReferenceProvider), () => new UnitRelationSetReferenceProvider());
            this.providerFactories.Add(typeof(RefreshRelationSetReferenceProvider), () => new RefreshRelationSetReferenceProvider());
            this.providerFactories.Add(typeof(CriticalParameterSetReferenceProvider), () => new CriticalParameterSetReferenceProvider());
            // Both resource providers get the logger as well as the resource file service.
            // DeviceIconReferenceProvider2 gets only the service.
            this.providerFactories.Add(typeof(ResourceMenuReferenceProvider), () => new ResourceMenuReferenceProvider(resourceFileService, logger));
            this.providerFactories.Add(typeof(ResourceTopologyProcessor), () => new ResourceTopologyProcessor(resourceFileService, logger));
            this.providerFactories.Add(typeof(DeviceIconReferenceProvider2), () => new DeviceIconReferenceProvider2(resourceFileService));
            this.providerFactories.Add(typeof(BlocksReferenceProvider), () => new BlocksReferenceProvider());
            this.providerFactories.Add(typeof(ResourceAxisReferenceProvider), () => new ResourceAxisReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(ResourceImageReferenceProvider), () => new ResourceImageReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(ResourceSubUidReferenceProvider), () => new ResourceSubUidReferenceProvider(referenceStore));
            this.providerFactories.Add(typeof(BookmarkSetReferenceProvider), () => new BookmarkSetReferenceProvider());
            this.providerFactories.Add(typeof(DeviceIconReferenceProvider), () => new DeviceIconReferenceProvider());
            this.providerFactories.Add(typeof(HistoricViewReferenceProvider), () => new HistoricViewReferenceProvider(unsolicitedUiDeviceActionManager));
            // Assigned after the table is built; the delegates above do not depend on this field.
            this.dotNetWrapper = dotNetWrapper;
        }

        #region IReferenceProviderFactory Members

        /// <summary>
        /// Adds a creation delegate for a type not in the table. Because Add is used, registering a
        /// type that is already present, including any built in by the constructor, throws
        /// ArgumentException instead of replacing it.
        /// </summary>
        public void RegisterProvider(Type type, Func<IReferenceProvider> provider)
        {
            // Dictionary is not safe for concurrent writes and reads, so registration takes the
            // same lock that creation uses.
            lock (this.providerFactories)
            {
                this.providerFactories.Add(type, provider);
            }
        }

        /// <summary>
        /// Resolves each type in order and returns a new list with one fresh provider per entry. An
        /// empty sequence gives an empty list. Repeated types give separate instances: passing
        /// GraphReferenceProvider twice yields two distinct objects that share the one
        /// referenceStore. A null sequence throws when the foreach starts.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IReferenceProvider> CreateReferenceProviders(System.Collections.Generic.IEnumerable<Type> referenceProviderType)
        {
            // The lock is held while every delegate runs, so provider constructors execute under
            // it and a concurrent RegisterProvider waits until the whole batch is built.
            lock (this.providerFactories)
            {
            var providers = new List<IReferenceProvider>();
                foreach (var type in referenceProviderType)
            {
                // The indexer throws KeyNotFoundException for an unregistered type. The exception
                // leaves the method, so the providers already built for earlier entries are never
                // returned.
                providers.Add(this.providerFactories[type]());
            }
                // The list is fully built before returning, so the caller enumerates it outside
                // the lock and later registrations cannot change its contents.
                return providers;
        }
        }

        #endregion
    }
}
