/*
 * Builds the configuration subsystem by hand rather than through a container.
 * CreateWithoutContainer creates a private thread pool, a scheduler factory and three rule
 * locators, and registers the fixed default-value, bit-enum and protocol rules. It then passes
 * these, with the caller's services, into a ConfigurationFactory. The resulting objects are
 * exposed through properties that stay null until CreateWithoutContainer has run, so
 * OverrideWrapperFactory depends on that call being made first.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Configuration.Bootstrapper.Factories;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.BitEnumValueModificationRule;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Configuration.Common.Interfaces.PublishSubscribe;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Implementation;
using Velledex.CCS.Configuration.Protocol.Gpe;
using Velledex.CCS.Configuration.Protocol.Hart;
using Velledex.CCS.Configuration.Bootstrapper.DefaultValueRules;
using Velledex.CCS.Configuration.Bootstrapper.Events;
using Velledex.CCS.Diagnostics;

namespace Velledex.CCS.Configuration.Bootstrapper
{
    public class ConfigurationBootStrapper
    {
        /// <summary>
        /// This is the same pool instance that is passed to ConfigurationFactory, so work queued
        /// here and work queued by the factory share one queue limit.
        /// </summary>
        public IPrivateThreadPool2 ThreadPool { get; private set; }
        public ProtocolRuleRegistry ProtocolRuleLocator { get; private set; }
        public DefaultValueRuleRegistry DefaultValueRuleLocator { get; private set; }
        public IBitEnumValueModificationRuleLocator BitEnumRuleLocator { get; private set; }
        public IDynamicVariableSchedulerFactory SchedulerFactory { get; private set; }

        /// <summary>
        /// Every caller-supplied service goes unchanged into the ConfigurationFactory constructor,
        /// and eventFacilitator may stay null. Calling this method again builds a new set of
        /// objects and replaces all the properties.
        /// </summary>
        public void CreateWithoutContainer(ILogger logger,
            IDeviceInformationService deviceInformationService,
            IPackageService packageService,
            INotificationService notificationService,
            ISyncServiceFactory syncServiceFactory,
            IConfigurationSettings configurationSettings,
            IBlockManagement blockManagement,
            IEnumerable<IDataSourceProvider> dataSourceProviders,
            IExternalDefaultValueResolver externalDefaultValueResolver,
            IConfigChangeMonitorFactory configChangeMonitorFactory,
            IUserContextFactory userContextFactory,
            IActionModifierFactory actionModifierFactory,
            IConfigChangeCounterServiceFactory changeCounterServiceFactory,
            IEventFacilitator eventFacilitator = null)
        {
            // The queue is capped at 100 entries, and the settings flag passes through to the
            // PrivateThreadPoolWithQueue base under the pool name Config.Threads.
            ThreadPool = new ConfigurationPrivateThreadPool(logger, 100, configurationSettings.UsePrivateThreadPool);
            var schedulerFactory = new DynamicVariableSchedulerFactory();

            var defaultValueRuleLocator = new DefaultValueRuleRegistry();
            // The bit-enum locator built here is BitEnumValueModificationRuleLocator, not
            // BitEnumRuleCollection, and the four rules below go to its RegisterRule.
            var bitEnumValueModificationRuleLocator = new BitEnumValueModificationRuleLocator();

            // There is one default-value rule for each view kind: device offline, device online,
            // historic and templates current.
            defaultValueRuleLocator.RegisterRule(new DeviceOfflineDefaultValueRule());
            defaultValueRuleLocator.RegisterRule(new DeviceOnlineDefaultValueRule());
            defaultValueRuleLocator.RegisterRule(new HistoricDefaultValueRule());
            defaultValueRuleLocator.RegisterRule(new TemplatesCurrentDefaultValueRule());

            // Bit-enum rules cover the same four view kinds: the offline and online rules ask for
            // the input value to be modified, while the history and templates-current rules do
            // not.
            bitEnumValueModificationRuleLocator.RegisterRule(new DeviceOfflineBitEnumRule());
            bitEnumValueModificationRuleLocator.RegisterRule(new DeviceOnlineBitEnumRule());
            bitEnumValueModificationRuleLocator.RegisterRule(new HistoryBitEnumRule());
            bitEnumValueModificationRuleLocator.RegisterRule(new TemplatesCurrentBitEnumRule());

            var protocolRuleLocator = new ProtocolRuleRegistry();

            // Rules are keyed by their Protocol's runtime type, so two rules for the same protocol
            // type would throw here and abort the bootstrap.
            protocolRuleLocator.AddProtocolRule(new HartProtocolRule());
            protocolRuleLocator.AddProtocolRule(new GpeRule());
            protocolRuleLocator.AddProtocolRule(new FieldbusProtocolRule());
            
            // create configuration factory 
            var configurationFactory = new ConfigurationFactory(logger, deviceInformationService, packageService, notificationService, syncServiceFactory, configurationSettings, blockManagement, dataSourceProviders, externalDefaultValueResolver, configChangeMonitorFactory, defaultValueRuleLocator, bitEnumValueModificationRuleLocator, protocolRuleLocator, schedulerFactory, userContextFactory, ThreadPool, actionModifierFactory, changeCounterServiceFactory, eventFacilitator);

            // The properties are assigned only after the factory is built, so an exception in an
            // earlier step leaves them unchanged, except ThreadPool, which is already set by then.
            ConfigurationFactory = configurationFactory;
            SchedulerFactory = schedulerFactory;
            BitEnumRuleLocator = bitEnumValueModificationRuleLocator;
            DefaultValueRuleLocator = defaultValueRuleLocator;
            ProtocolRuleLocator = protocolRuleLocator;
        }

        /// <summary>
        /// The stored factory is cast to the concrete ConfigurationFactory, which always succeeds
        /// after CreateWithoutContainer; before that call the property is null and this line throws
        /// NullReferenceException.
        /// </summary>
        public void OverrideWrapperFactory(IWrapperFactory factory)
        {
            ((ConfigurationFactory)ConfigurationFactory).OverrideWrapperFactory(factory);
        }

        /// <summary>
        /// This property is declared as the interface, yet OverrideWrapperFactory relies on it
        /// holding the concrete ConfigurationFactory that CreateWithoutContainer creates.
        /// </summary>
        public IConfigurationFactory ConfigurationFactory { get; private set; }
    }
}
