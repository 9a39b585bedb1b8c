using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Toolbar;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace DeviceScreenHost
{
    /// <summary>The host's permissions: its user may read and write every device.</summary>
    public class DeviceAccessServices : IDeviceAccessServices
    {
        public IDevicePermissionResult CanWriteOnDevice(SystemId systemId, ViewDataSource viewDataSource) =>
            new DevicePermissionResult { Permission = DevicePermission.HasPermission };

        public IDevicePermissionResult CanReadFromDevice(INodeSpecifier nodeSpecifier) =>
            new DevicePermissionResult { Permission = DevicePermission.HasPermission };

        public List<IDevicePermissionResult> CanReadFromDevices(List<INodeSpecifier> nodes) => nodes.Select(CanReadFromDevice).ToList();
    }

    /// <summary>The host keeps no history of device configurations.</summary>
    public class NodeInformationProvider : INodeInformationProvider
    {
        public ICollection<IHistoricNodeInformation> GetRelatedHistoricList(SystemId nodeId) => new List<IHistoricNodeInformation>();
    }

    /// <summary>Containers without a label of their own get none.</summary>
    public class ContainerDefaultLabelProvider : IContainerDefaultLabelProvider
    {
        public string GetDefaultLabel() => string.Empty;
    }

    /// <summary>The host overrides nothing of a device type's menus and layout.</summary>
    public class DeviceTypeInfoProvider : IDeviceTypeInfoProvider
    {
        public string GetLabelOverride(DeviceMenu sNavigationRootMenu) => string.Empty;

        public DeviceMenu GetLandingZoneOverride() => DeviceMenu.NotDefined;

        public bool ShouldShowVerticalParameters() => false;

        public bool RowbreakAfterNonInlineImage() => true;

        public bool GetChartHeightOverride() => false;

        public int GetNumScaleTicks() => 0;

        public MenuSourceType GetLayoutSourceOverride(DeviceMenu sLayoutMenu) => MenuSourceType.NotDefined;

        public string GetLayoutMenuSourceOverride(DeviceMenu sLayoutMenuSource) => string.Empty;

        public bool IsOptimizedEDDLDevice() => false;
    }

    /// <summary>The devices of the host's settings are connected (its stack serves them); others are not.</summary>
    public class DeviceConnectionStatus : IDeviceConnectionStatusServiceAdministrator
    {
        private readonly HashSet<string> _devices;

        public DeviceConnectionStatus(IEnumerable<string> deviceIds)
        {
            _devices = new HashSet<string>(deviceIds);
        }

        public Task<AmsDeviceConnectionStatus> GetDeviceConnectionStatus(SystemId systemId, bool forceGetStatus = false) =>
            Task.FromResult(_devices.Contains(systemId.ToString()) ? AmsDeviceConnectionStatus.Connected : AmsDeviceConnectionStatus.NotConnected);
    }

    /// <summary>The host runs no actions before or after a commit.</summary>
    public class PrePostCommitActions : IPrePostCommitActionService
    {
        public Task<List<string>> GetPreCommitActions(List<string> parameterName, SystemId systemId) => Task.FromResult(new List<string>());

        public Task<List<string>> GetPostCommitActions(List<string> parameterName, SystemId systemId) => Task.FromResult(new List<string>());
    }

    /// <summary>
    /// The UIPs the host has installed: the level detector's proof-test UIP (083), built beside the program, which LT-2140's
    /// description (level_detector.desc) names by its UUID in the Configure menu. Any other UIP is unknown to the host (null).
    /// </summary>
    public class UipInformationProvider : IUipInformationProvider
    {
        /// <summary>The UUID level_detector.desc gives the proof-test UIP.</summary>
        private static readonly Guid ProofTestUipId = new Guid("a6fe7d3a-9b44-4397-a6df-ca6d0f366bd5");

        public IUipInformation GetUipInformation(SystemId deviceId, Guid uipId) => uipId == ProofTestUipId
            ? new UipInformation(uipId, "Proof test", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fdi.LevelDetector2140HUip.dll"))
            : null;
    }

    /// <summary>An installed UIP: a .NET (CLR 4) assembly for workstations, opened in a window of its own.</summary>
    public class UipInformation : IUipInformation
    {
        public UipInformation(Guid id, string name, string path)
        {
            Id = id;
            Name = name;
            Path = path;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Path { get; }

        public Version Version { get; } = new Version(1, 0, 0, 0);

        public Version FdiVersionSupported { get; } = new Version(1, 0);

        public UipStyle Style => UipStyle.WINDOW;

        public UipPlatform Platform => UipPlatform.Workstation;

        public UipRuntimeId RuntimeId => UipRuntimeId.dotNetFrameworkCLR4;
    }

    /// <summary>The screen the host asks the device screens to open.</summary>
    public class DeviceScreenInformation : IDeviceScreenInformation
    {
        public List<INodeDetails> DeviceNodes { get; } = new List<INodeDetails>();

        public Page SelectedPage { get; set; } = Page.Primary;

        public bool ShowFunctionBlocks { get; set; }

        public bool IsHighLatencyDevice { get; set; }

        public bool ShouldShowHighLatencyWarning { get; set; }

        public MenuSourceType DefaultMenuSource { get; set; }

        public IModelContext ModelContext { get; set; }

        public DeviceScreenTraceLevel TraceLevel { get; set; }

        public CallContext CallContext { get; set; }

        public IDeviceScreenNotifierCallback DeviceScreenNotifierCallback { get; set; }

        public IModelFactory ModelFactory { get; set; }

        public Protocol DeviceProtocol { get; set; }

        public DeviceScreenType DeviceScreenType { get; set; }

        public IDeviceScreenToolbar Toolbar { get; set; }

        public bool IsSnapOnsEnabled { get; set; }
    }

    /// <summary>The host's toolbar adds no items of its own to a screen.</summary>
    public class ScreenToolbar : DeviceScreenToolbar
    {
    }
}
