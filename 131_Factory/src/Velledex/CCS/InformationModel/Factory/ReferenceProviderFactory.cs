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
    /// Maps each reference provider type to a delegate that creates it, with its dependencies bound
    /// at construction. Instances are created only on request, never when the table is built.
    /// </summary>
    public class ReferenceProviderFactory : IReferenceProviderFactory
    {
        private readonly IDotNetWrapper dotNetWrapper;
        private readonly Dictionary<Type, System.Func<IReferenceProvider>> providerFactories;

        public ReferenceProviderFactory(IReferenceStore dataSource, IDeviceCollectionService deviceCollectionService,
            ITemplateCollectionService templateCollectionService, 
            IUnsolicitedUiDeviceActionManager unsolicitedUiDeviceActionManager,
            IMenuMappingResolver menuMappingResolver, IParameterBrowsePathBuilder parameterBrowsePathBuilder,
            IDotNetWrapper dotNetWrapper, IResourceFileService resourceFileService, ILogger logger)
        {                       
            // Each entry stores a delegate, not an instance, so every CreateReferenceProviders
            // call gets new provider objects. The services passed to this constructor are captured
            // and shared by every instance created later.
            this.providerFactories = new Dictionary<Type, Func<IReferenceProvider>>();
            // Every key here is distinct, so adding a type that is already listed would make the
            // constructor throw. The order of entries has no effect on lookup.
            this.providerFactories.Add(typeof(T4ReferenceProvider), () => new T4ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(UdReferenceProvider), () => new UdReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(S5ReferenceProvider), () => new S5ReferenceProvider());
            this.providerFactories.Add(typeof(S6ReferenceProvider), () => new S6ReferenceProvider());
            this.providerFactories.Add(typeof(DeviceReferenceProvider), () => new DeviceReferenceProvider(deviceCollectionService));
            this.providerFactories.Add(typeof(TfReferenceProvider), () => new TfReferenceProvider());
            this.providerFactories.Add(typeof(EditWorkspaceReferenceProvider), () => new EditWorkspaceReferenceProvider());
            this.providerFactories.Add(typeof(TjReferenceProvider), () => new TjReferenceProvider());
            this.providerFactories.Add(typeof(TkReferenceProvider), () => new TkReferenceProvider());
            this.providerFactories.Add(typeof(TqReferenceProvider), () => new TqReferenceProvider());
            this.providerFactories.Add(typeof(NonEditWorkspaceReferenceProvider), () => new NonEditWorkspaceReferenceProvider());
            this.providerFactories.Add(typeof(TlReferenceProvider), () => new TlReferenceProvider());
            this.providerFactories.Add(typeof(ActionReferenceProvider), () => new ActionReferenceProvider(unsolicitedUiDeviceActionManager));
            this.providerFactories.Add(typeof(ActionListReferenceProvider), () => new ActionListReferenceProvider(unsolicitedUiDeviceActionManager));
            this.providerFactories.Add(typeof(ToReferenceProvider), () => new ToReferenceProvider());
            this.providerFactories.Add(typeof(TpReferenceProvider), () => new TpReferenceProvider());
            this.providerFactories.Add(typeof(ReferenceArrayReferenceProvider), () => new ReferenceArrayReferenceProvider());
            this.providerFactories.Add(typeof(TrReferenceProvider), () => new TrReferenceProvider());
            this.providerFactories.Add(typeof(T0ReferenceProvider), () => new T0ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(TopLevelFgAliasReferenceProvider), () => new TopLevelFgAliasReferenceProvider(menuMappingResolver));
            this.providerFactories.Add(typeof(T3ReferenceProvider), () => new T3ReferenceProvider());
            this.providerFactories.Add(typeof(T7ReferenceProvider), () => new T7ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(T8ReferenceProvider), () => new T8ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(UaReferenceProvider), () => new UaReferenceProvider());
            this.providerFactories.Add(typeof(DotNetReferenceProvider), () => new DotNetReferenceProvider(dotNetWrapper));
            this.providerFactories.Add(typeof(VariableAliasReferenceProvider), () => new VariableAliasReferenceProvider(parameterBrowsePathBuilder, dotNetWrapper));
            this.providerFactories.Add(typeof(SyReferenceProvider), () => new SyReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(S7ReferenceProvider), () => new S7ReferenceProvider(unsolicitedUiDeviceActionManager));
            this.providerFactories.Add(typeof(TemplateReferenceProvider), () => new TemplateReferenceProvider(templateCollectionService));
            this.providerFactories.Add(typeof(T2ReferenceProvider), () => new T2ReferenceProvider());
            this.providerFactories.Add(typeof(SwReferenceProvider), () => new SwReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(T5ReferenceProvider), () => new T5ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(T9ReferenceProvider), () => new T9ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(S2ReferenceProvider), () => new S2ReferenceProvider());
            this.providerFactories.Add(typeof(S0ReferenceProvider), () => new S0ReferenceProvider());
            this.providerFactories.Add(typeof(S4ReferenceProvider), () => new S4ReferenceProvider());
            this.providerFactories.Add(typeof(S3ReferenceProvider), () => new S3ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(TaReferenceProvider), () => new TaReferenceProvider());
            this.providerFactories.Add(typeof(TbReferenceProvider), () => new TbReferenceProvider());
            this.providerFactories.Add(typeof(SxReferenceProvider), () => new SxReferenceProvider());
            this.providerFactories.Add(typeof(UeReferenceProvider), () => new UeReferenceProvider());
            this.providerFactories.Add(typeof(TtReferenceProvider), () => new TtReferenceProvider());
            this.providerFactories.Add(typeof(TsReferenceProvider), () => new TsReferenceProvider());
            this.providerFactories.Add(typeof(UcReferenceProvider), () => new UcReferenceProvider());
            this.providerFactories.Add(typeof(UbReferenceProvider), () => new UbReferenceProvider());
            this.providerFactories.Add(typeof(T6ReferenceProvider), () => new T6ReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(TcReferenceProvider), () => new TcReferenceProvider());
            this.providerFactories.Add(typeof(S9ReferenceProvider), () => new S9ReferenceProvider());
            this.providerFactories.Add(typeof(S8ReferenceProvider), () => new S8ReferenceProvider());
            // Both resource providers get the logger as well as the resource file service.
            // ResourceFileReferenceProvider gets only the service.
            this.providerFactories.Add(typeof(ResourceReferenceProvider), () => new ResourceReferenceProvider(resourceFileService, logger));
            this.providerFactories.Add(typeof(ResourceSetReferenceProvider), () => new ResourceSetReferenceProvider(resourceFileService, logger));
            this.providerFactories.Add(typeof(ResourceFileReferenceProvider), () => new ResourceFileReferenceProvider(resourceFileService));
            this.providerFactories.Add(typeof(TzReferenceProvider), () => new TzReferenceProvider());
            this.providerFactories.Add(typeof(TvReferenceProvider), () => new TvReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(TxReferenceProvider), () => new TxReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(TwReferenceProvider), () => new TwReferenceProvider(dataSource));
            this.providerFactories.Add(typeof(ThReferenceProvider), () => new ThReferenceProvider());
            this.providerFactories.Add(typeof(TgReferenceProvider), () => new TgReferenceProvider());
            this.providerFactories.Add(typeof(LoggerReferenceProvider), () => new LoggerReferenceProvider(unsolicitedUiDeviceActionManager));
            // The constructor does not check any service for null. A null service only shows up
            // when a provider that captured it is created or used.
            this.dotNetWrapper = dotNetWrapper;
        }

        #region IReferenceProviderFactory Members

        /// <summary>
        /// Adds a creation delegate for a provider type. The delegate is called once for each
        /// requested instance, so it should return a new provider each time unless sharing is
        /// intended.
        /// </summary>
        public void RegisterProvider(Type type, Func<IReferenceProvider> provider)
        {
            // Locks on the table itself, the same object CreateReferenceProviders locks, so
            // registration and creation never touch the dictionary at the same time.
            lock (this.providerFactories)
            {
                // Dictionary.Add throws ArgumentException when the type already has an entry, so a
                // registration cannot replace a built-in provider or an earlier registration. A
                // null type throws ArgumentNullException. A null delegate is stored and only fails
                // later, when that type is requested.
                this.providerFactories.Add(type, provider);
            }
        }

        public System.Collections.Generic.IEnumerable<IReferenceProvider> CreateReferenceProviders(System.Collections.Generic.IEnumerable<Type> referenceProviderType)
        {
            // The lock keeps enumeration of the table consistent with concurrent RegisterProvider
            // calls. The caller's sequence is enumerated while the lock is held, so a lazy
            // sequence that calls back into this factory from another thread can deadlock.
            lock (this.providerFactories)
            {
            // The list is built in full before returning, so every factory delegate runs inside
            // the lock and the result keeps the order of the requested types.
            var providers = new List<IReferenceProvider>();
                // A null sequence throws here, and an empty sequence yields an empty list.
                foreach (var type in referenceProviderType)
            {
                // Throws KeyNotFoundException for a type with no entry, so one unregistered type
                // makes the whole call fail and no partial list is returned. A type listed twice
                // yields two separate instances.
                providers.Add(this.providerFactories[type]());
            }
                return providers;
        }
        }

        #endregion
    }
}
