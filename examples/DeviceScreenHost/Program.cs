using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DeviceHost;
using Fdi;
using Fdi.Frame;
using Fdi.Frame.ImportExport;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.InProc.Handler;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Velledex.CCS.UipHosting.UipRenderer.FdiClientServices;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Bootstrapping;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeInformation;
using Velledex.Utilities.Common;

namespace DeviceScreenHost
{
    /// <summary>
    /// The host program's part for the device screens: DeviceHost's stack from its settings, 053's UIP launcher, 089's
    /// screens with the host services, and the screen its command line names, open until its window closes.
    /// Usage: DeviceScreenHost [settings file (*.xml), default DeviceHost.settings.xml beside the program]
    ///        [screen type, default Online] [device, default PT-301]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The screen types 089 registers a node-model handler for, each with the data source of the node it opens:
        /// a device of the settings, a template (Template elements) or a conventional device (ConventionalDevice elements).
        /// </summary>
        private static readonly Dictionary<DeviceScreenType, ViewDataSource> Sources = new Dictionary<DeviceScreenType, ViewDataSource>
        {
            { DeviceScreenType.Online, ViewDataSource.Online }, { DeviceScreenType.Offline, ViewDataSource.Offline },
            { DeviceScreenType.Historic, ViewDataSource.Historic }, { DeviceScreenType.OfflineHistoric, ViewDataSource.Historic },
            { DeviceScreenType.Conventional, ViewDataSource.ConventionalDevice }, { DeviceScreenType.Template, ViewDataSource.Template },
            { DeviceScreenType.OfflineTemplate, ViewDataSource.OfflineTemplate }, { DeviceScreenType.Compare, ViewDataSource.Online },
            { DeviceScreenType.BulkEdit, ViewDataSource.Online }
        };

        [STAThread]
        public static int Main(string[] args)
        {
            var hasSettings = args.Length > 0 && args[0].EndsWith(".xml", StringComparison.OrdinalIgnoreCase);
            var settings = DeviceHostSettings.Load(hasSettings ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            var screen = hasSettings ? args.Skip(1).ToArray() : args;
            var typeName = screen.Length > 0 ? screen[0] : nameof(DeviceScreenType.Online);
            var id = screen.Length > 1 ? screen[1] : "PT-301";
            var type = Sources.Keys.Cast<DeviceScreenType?>().FirstOrDefault(t => t.ToString() == typeName);
            if (type == null)
            {
                Console.WriteLine("{0}: refused, not a screen type the host opens ({1})", typeName, string.Join(", ", Sources.Keys));
                return 1;
            }

            // the node's protocol as the settings give it; a conventional device has none (nor a description): its screen gets
            // HART's menu rules, which find no menus in it
            var source = Sources[type.Value];
            var templates = source == ViewDataSource.Template || source == ViewDataSource.OfflineTemplate;
            var protocol = source == ViewDataSource.ConventionalDevice
                ? settings.ConventionalDevices.Contains(id) ? Protocol.Hart : (Protocol?)null
                : ProtocolOf((templates ? settings.Templates : settings.Devices).FirstOrDefault(d => d.Id == id)?.Protocol);
            if (protocol == null)
            {
                Console.WriteLine("{0}: refused, not a {1} of the settings", id,
                    source == ViewDataSource.ConventionalDevice ? "conventional device" : templates ? "template with a protocol" : "device with a protocol");
                return 1;
            }

            var stack = new DeviceStack(settings);
            stack.Start();
            try
            {
                var app = new Application();
                var logger = stack.Logger;
                var uipInformation = new UipInformationProvider();
                var uipLaunchers = new InProcUipLauncherBootstrapper(logger).Bootstrap(stack.Notifications, new UserSettingsFactory(), new Trace(logger),
                    TraceEventTypes.Warning, uipInformation, new OpenDefaultApplication(), new FileExport(), new UipFileImporterService(), new HostingProperties(),
                    stack.InformationModel.ActivityManager, stack.InformationModel.SubscriptionActivityManager, new UipErrorCodeMessageService(logger), "DeviceScreenHost");
                var context = new ModelContext();
                var screens = new DeviceScreenBootstrapper().Bootstrap(logger, stack.Client.ModelFactory, stack.Client.Bootstrapper.UnsolicitedUiService,
                    stack.InformationModel.ActivityManager, stack.InformationModel.SubscriptionActivityManager, stack.SerializationBootstrapper.DataSerializationService,
                    stack.Notifications, new NodeInformationProvider(), new DeviceAccessServices(), new ContainerDefaultLabelProvider(), context, new DeviceTypeInfoProvider(),
                    uipLaunchers, uipInformation, new DeviceConnectionStatus(settings.Devices.Select(d => d.Id)), new PrePostCommitActions(), new EventAggregator());

                var information = new DeviceScreenInformation
                {
                    DeviceScreenType = type.Value,
                    DeviceProtocol = protocol.Value,
                    ModelContext = context,
                    ModelFactory = stack.Client.ModelFactory,
                    CallContext = new CallContext(context.UserContext, context.LanguageName, 0, context.GetTraceIds()),
                    DeviceScreenNotifierCallback = new ScreenNotifier(),
                    Toolbar = new ScreenToolbar()
                };
                information.DeviceNodes.Add(new NodeDetails { NodeSystemId = new SystemId(id), NodeViewDataSource = source, DeviceProtocol = protocol.Value, DeviceTag = id });
                if (type == DeviceScreenType.Compare)
                {
                    // the device against its saved (offline) configuration
                    information.DeviceNodes.Add(new NodeDetails { NodeSystemId = new SystemId(id), NodeViewDataSource = ViewDataSource.Offline, DeviceProtocol = protocol.Value, DeviceTag = id });
                }

                if (screens.OpenDeviceScreen(information, new DeviceModelProvider(information, logger), null) == null)
                {
                    return 1;
                }

                return app.Run();
            }
            finally
            {
                stack.Shutdown();
            }
        }

        /// <summary>A protocol as the settings name it (HART, FF or GPE); null for none.</summary>
        private static Protocol? ProtocolOf(string name) =>
            name == "FF" ? Protocol.FoundationFieldbus : Enum.TryParse(name, out Protocol protocol) ? protocol : (Protocol?)null;
    }

    /// <summary>The host is told nothing back from its screens.</summary>
    public class ScreenNotifier : IDeviceScreenNotifierCallback
    {
        public void UpdateHighLatencyNotifier(bool dontShowWarningDialog)
        {
        }

        public void DeviceScreenHasClosed(IDeviceScreenCallback closedDeviceScreen, object message = null)
        {
        }
    }

    /// <summary>A UIP's user settings: the host keeps none.</summary>
    public class UserSettingsFactory : IUserSettingsFactory, IUserSettings
    {
        public IUserSettings CreateUserSettings(CallContext userCallContext, Guid uipId) => this;
    }

    /// <summary>The properties the host gives its UIPs, as they are added.</summary>
    public class HostingProperties : IUipHostingPropertiesService
    {
        private readonly FdiList<HostProperty> _properties = new FdiList<HostProperty>();

        public void Add(HostProperty hostProperty) => _properties.Add(hostProperty);

        public FdiList<HostProperty> GetHostProperties() => _properties;
    }

    /// <summary>A file a UIP opens with its default application is written to the temp folder.</summary>
    public class OpenDefaultApplication : UipOpenDefaultApplicationService
    {
        protected override string GetFilePath(string suggestedFileName) => Path.Combine(Path.GetTempPath(), suggestedFileName);
    }

    /// <summary>The host exports no files for its UIPs.</summary>
    public class FileExport : IFileExport
    {
    }
}
