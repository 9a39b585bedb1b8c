using System;
using System.Collections.Generic;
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

    /// <summary>The host has no UIP packages installed: no device names a UIP it knows.</summary>
    public class UipInformationProvider : IUipInformationProvider
    {
        public IUipInformation GetUipInformation(SystemId deviceId, Guid uipId) => null;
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
