using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Bootstrapping;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;
using Velledex.CCS.Common.Logging.Common;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Logging.Simple;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Communication.Bootstrapping;
using Velledex.CCS.Communication.Common.Implementation;
using Velledex.CCS.Communication.Hsi.FDICommServer.CommServer;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.GenericHsiCOMM;
using Velledex.CCS.Communication.Hsi.HartModem.Bootstrapper;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Hsi.UsbFfInterface;
using Velledex.CCS.Configuration.Bootstrapper;
using Velledex.CCS.Configuration.Bootstrapper.Factories;
using Velledex.CCS.Configuration.Bootstrapper.Providers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.CCS.InformationModel.Bootstrapping;
using Velledex.Communication.CommonImplementationXP;
using Velledex.Communication.Ff.Implementation;
using Velledex.Communication.HartImplementation.AvengerXP;
using Constants = Velledex.CCS.InformationModel.Aliasing.Constants;

namespace DeviceHost
{
    /// <summary>
    /// The host's part for the device stack: creates the host services from the settings and the layers'
    /// bootstrappers in the host's order (logger, status, serialization, communication with the HSI providers: the
    /// handheld's FF channel, its HART master, the PC's HART modem channels, the PC's USB FF channel, the GPE (Modbus) channel, the FDI comm-server channel and any given to Start), then the HSI configurations of the settings, then the
    /// configuration engine (ConfigurationBootStrapper, with the host's services, the online data source provider and the host's
    /// device repository for the offline view, its store of templates' values for the template view and its history of device configurations for the history view), then the information model on that engine (InformationModelBootstrapper, with
    /// the host's information-model services); Shutdown stops the
    /// HSIs and the logger.
    /// </summary>
    public class DeviceStack
    {
        public DeviceStack(DeviceHostSettings settings)
        {
            Settings = settings;
        }

        public DeviceHostSettings Settings { get; private set; }
        public SimpleLogger Logger { get; private set; }
        public StatusBootstrapper StatusBootstrapper { get; private set; }
        public SerializationBootstrapper SerializationBootstrapper { get; private set; }
        public CommunicationManagerBootstrapper CommunicationBootstrapper { get; private set; }
        public HsiResolver Resolver { get; private set; }
        public ConfigurationSettings ConfigurationSettings { get; private set; }
        public NotificationService Notifications { get; private set; }
        public DevicesCommSettings DevicesCommSettings { get; private set; }
        public ConfigurationBootStrapper ConfigurationBootstrapper { get; private set; }
        public DeviceInformationService DeviceInformation { get; private set; }
        public PackageService Packages { get; private set; }

        /// <summary>The information model on the configuration engine; its ActivityManager serves the host's devices.</summary>
        public InformationModelBootstrapper InformationModel { get; private set; }

        /// <summary>The client on the information model (ClientBootstrapper, ConventionalDeviceBootstrapper).</summary>
        public DeviceClient Client { get; private set; }

        /// <summary>The host's unsolicited UI (method prompts), handed to the information model.</summary>
        public ActionRequestCallbackFactory ActionRequests { get; private set; }

        /// <summary>The host's device repository, the configuration engine's offline view.</summary>
        public OfflineDataSourceProvider OfflineDevices { get; private set; }

        /// <summary>The host's device templates' values, the configuration engine's template view (TemplatesCurrentView).</summary>
        public OfflineDataSourceProvider Templates { get; private set; }

        /// <summary>The host's history of device configurations, the configuration engine's history view (HistoryView).</summary>
        public OfflineDataSourceProvider History { get; private set; }

        /// <summary>The configuration engine's factory (ConfigurationBootStrapper's), which creates a device's configuration.</summary>
        public Velledex.CCS.Configuration.Interfaces.IConfigurationFactory ConfigurationFactory => ConfigurationBootstrapper.ConfigurationFactory;

        /// <summary>
        /// The host's logger: a SimpleLogger writing trace_&lt;date&gt;.log into the folder, each entry at once.
        /// </summary>
        public static SimpleLogger CreateLogger(string folder)
        {
            Directory.CreateDirectory(folder);
            return new SimpleLogger(folder, true, true, false, false, new Formatter(), true);
        }

        /// <param name="moreProviders">HSI providers besides the host's own.</param>
        public void Start(params IHsiProvider[] moreProviders)
        {
            Logger = CreateLogger(Settings.LogFolder);
            Logger.Log(new LogEntry("DeviceHost starting", new List<string> { "DeviceHost" }, TraceEventType.Start));
            StatusBootstrapper = new StatusBootstrapper();
            StatusBootstrapper.CreateWithoutContainer();
            SerializationBootstrapper = new SerializationBootstrapper();
            SerializationBootstrapper.CreateWithoutContainer(new DotNetWrapper());

            Resolver = new HsiResolver(Settings);
            ConfigurationSettings = new ConfigurationSettings(Settings.ConfigurationValues);
            Notifications = new NotificationService();
            DevicesCommSettings = new DevicesCommSettings();
            foreach (var device in Settings.Devices)
            {
                DevicesCommSettings.SetCommSetting(new SystemId(device.Id), device.Settings);
            }
            var providers = new List<IHsiProvider>
            {
                new FfHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings),
                new GpeHsiProvider(DevicesCommSettings, Logger),
                new CommServerHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings, new DotNetWrapper()),
                new UsbFfHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings),
                new AvengerHartHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings, new DotNetWrapper(), new CallContext(new UserContext("DeviceHost"), "en", 0, "HART")),
                new HartModemHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings, new DotNetWrapper()),
                new HartModemDriverHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings, new DotNetWrapper()),
                new HartModemNativeHsiProvider(DevicesCommSettings, Logger, ConfigurationSettings, new DotNetWrapper())
            };
            providers.AddRange(moreProviders);
            CommunicationBootstrapper = new CommunicationManagerBootstrapper();
            CommunicationBootstrapper.CreateWithoutContainer(Logger, Resolver, providers, Notifications);
            foreach (var hsi in Settings.Hsis)
            {
                CommunicationBootstrapper.HsiConfigurations.CreateConfig(new HsiInstanceSpecifier(hsi.ProviderType, new HsiSid(hsi.Sid)), hsi.Values);
            }

            DeviceInformation = new DeviceInformationService(Settings);
            Packages = new PackageService(Settings);
            var userContexts = new UserContextFactory();
            var onlineDataSources = new OnlineDataSourceProvider(Logger, ConfigurationSettings, CommunicationBootstrapper.CommunicationManager,
                CommunicationBootstrapper.CommunicationLockManager, new DdParamValueProvider(), new ClearConfigChangeFlagService(), new WorkspaceStorageFactory(), userContexts);
            OfflineDevices = new OfflineDataSourceProvider();
            Templates = new OfflineDataSourceProvider(typeof(Velledex.CCS.Common.Data.View.TemplatesCurrentView));
            History = new OfflineDataSourceProvider(typeof(Velledex.CCS.Common.Data.View.HistoryView));
            var blockManagement = new BlockManagement(Settings);
            ConfigurationBootstrapper = new ConfigurationBootStrapper();
            ConfigurationBootstrapper.CreateWithoutContainer(Logger, DeviceInformation, Packages, Notifications, new SyncServiceFactory(), ConfigurationSettings,
                blockManagement, new IDataSourceProvider[] { onlineDataSources, OfflineDevices, Templates, History }, new ExternalDefaultValueResolver(), new ConfigChangeMonitorFactory(Logger, ConfigurationSettings, DeviceInformation),
                userContexts, new ActionModifierFactory(), new ConfigChangeCounterServiceFactory());
            onlineDataSources.SetThreadPool(ConfigurationBootstrapper.ThreadPool);

            ActionRequests = new ActionRequestCallbackFactory();
            var menuMappings = new IMenuMappingStrategy[]
            {
                new MenuMappingStrategy(Constants.ConfigurePurpose, "device_root_menu"),
                new MenuMappingStrategy(Constants.ProcessVariablesPurpose, "process_variables_root_menu"),
                new MenuMappingStrategy(Constants.DiagnosticsPurpose, "diagnostic_root_menu")
            };
            InformationModel = new InformationModelBootstrapper();
            InformationModel.CreateWithoutContainer(Logger, ConfigurationSettings, SerializationBootstrapper.DataSerializationService, new SubUidRules(Settings.SubUidTypes),
                StatusBootstrapper.StatusSerializer, new ValidityRule(Settings.AddInvalidItems), new DeviceCollectionService(Settings), new TemplateCollectionService(Settings), ConfigurationFactory,
                menuMappings, Notifications, new DotNetWrapper(), blockManagement, CommunicationBootstrapper.CommunicationLockManager,
                CommunicationBootstrapper.CommunicationManager, DeviceInformation, new ResourceFileService(Settings), new BulkEditDataSourceAccess(), ActionRequests, Packages,
                userContexts, new InformationModelSettings(ConfigurationSettings));
            ConventionalDeviceSet.Register(InformationModel, new ConventionalDeviceCollectionService(Settings), Logger, DeviceInformation);
            Client = DeviceClient.Start(InformationModel.ActivityManager, InformationModel.SubscriptionActivityManager, InformationModel.UnsolicitedUiActionManager,
                Logger, StatusBootstrapper.StatusSerializer, SerializationBootstrapper.DataSerializationService, new ClientSettings());
        }

        public void Shutdown()
        {
            ((HsiInstanceFactory)CommunicationBootstrapper.HsiInstanceFactory).Shutdown();
            Logger.Log(new LogEntry("DeviceHost stopped", new List<string> { "DeviceHost" }, TraceEventType.Stop));
            Logger.AllowLogging(false);
        }
    }
}
