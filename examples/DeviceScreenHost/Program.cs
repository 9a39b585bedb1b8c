using System;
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
    /// screens with the host services, and PT-301's online screen, open until its window closes.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var settings = DeviceHostSettings.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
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
                    DeviceScreenType = DeviceScreenType.Online,
                    DeviceProtocol = Protocol.Hart,
                    ModelContext = context,
                    ModelFactory = stack.Client.ModelFactory,
                    CallContext = new CallContext(context.UserContext, context.LanguageName, 0, context.GetTraceIds()),
                    DeviceScreenNotifierCallback = new ScreenNotifier(),
                    Toolbar = new ScreenToolbar()
                };
                information.DeviceNodes.Add(new NodeDetails
                {
                    NodeSystemId = new SystemId("PT-301"), NodeViewDataSource = ViewDataSource.Online, DeviceProtocol = Protocol.Hart, DeviceTag = "PT-301"
                });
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
