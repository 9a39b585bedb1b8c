using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Bootstrapper.Factories;
using Velledex.CCS.Configuration.Common.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Protocol.FF.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Protocol.Hart.ConfigChangeMonitor;
using Velledex.CCS.Fdi.Core;

namespace DeviceHost
{
    using BlockInfo = Velledex.CCS.Common.Data.BlockInfoManager.BlockInfo;

    /// <summary>Statuses the host's services answer with.</summary>
    internal static class HostStatus
    {
        public static Status Ok => new Status(CommonStatus.Success, StatusType.External, true);

        public static Status NotFound => new Status(CommonStatus.NotFound, StatusType.External, false);
    }

    /// <summary>
    /// The host's device information: each device's protocol (HART, FF or GPE) and manufacturer id, from the settings'
    /// Device elements; a conventional device's protocol is the conventional marker protocol.
    /// </summary>
    public class DeviceInformationService : IDeviceInformationService
    {
        private readonly DeviceHostSettings _settings;

        public DeviceInformationService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public GetProtocolResult GetProtocol(SystemId systemId)
        {
            if (_settings.ConventionalDevices.Contains(systemId.ToString()))
            {
                return new GetProtocolResult(HostStatus.Ok, new Velledex.CCS.Conventional.Core.Data.ConventionalProtocol());
            }
            switch (Device(_settings, systemId)?.Protocol)
            {
                case "HART":
                    return new GetProtocolResult(HostStatus.Ok, new HartProtocol(7));
                case "FF":
                    return new GetProtocolResult(HostStatus.Ok, new FieldbusProtocol());
                case "GPE":
                    return new GetProtocolResult(HostStatus.Ok, new GpeProtocol());
                default:
                    return new GetProtocolResult(HostStatus.NotFound, null);
            }
        }

        public GetDeviceTypeInformationResult GetDeviceTypeInformation(SystemId systemId)
        {
            var device = Device(_settings, systemId);
            return device == null
                ? new GetDeviceTypeInformationResult(HostStatus.NotFound, null)
                : new GetDeviceTypeInformationResult(HostStatus.Ok, new DeviceTypeInformation(device.ManufacturerId));
        }

        internal static DeviceSettings Device(DeviceHostSettings settings, SystemId systemId) =>
            settings.Devices.Concat(settings.Templates).FirstOrDefault(d => d.Id == systemId.ToString());
    }

    /// <summary>
    /// The host's package service: a device's description is the file its Device element names (the EDD engine
    /// stand-in's description); the engine gets no configuration of its own; no device is FDI compliant.
    /// </summary>
    public class PackageService : IPackageService
    {
        private readonly DeviceHostSettings _settings;

        public PackageService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public GetDdPathResult GetDdPath(SystemId systemId)
        {
            var path = DeviceInformationService.Device(_settings, systemId)?.Description;
            return path != null && File.Exists(path) ? new GetDdPathResult(HostStatus.Ok, path) : new GetDdPathResult(HostStatus.NotFound, null);
        }

        public GetDdPathResult GetShortDdPath(SystemId systemId) => GetDdPath(systemId);

        public string GetEngineConfigurationInformation() => "<EddEngine/>";

        public GetNonDdSpecMenusResult GetNonDdSpecMenus(SystemId systemId) => new GetNonDdSpecMenusResult(HostStatus.Ok, new string[0]);

        public GetIsFdiCompliantResult GetIsFdiCompliant(SystemId systemId) => new GetIsFdiCompliantResult(HostStatus.Ok, false);
    }

    /// <summary>The host's block list of each device: an FF device's Block elements of the settings (HART and GPE devices have none).</summary>
    public class BlockManagement : IBlockManagement
    {
        private readonly DeviceHostSettings _settings;

        public BlockManagement(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public IEnumerable<BlockInfo> GetBlocks(SystemId systemId) => DeviceInformationService.Device(_settings, systemId)?.Blocks ?? new List<BlockInfo>();

        /// <summary>A block's default menu: one table, labelled by the block's type, of the block's parameters and actions as the menu support gives them.</summary>
        public Menu GetDefaultMenu(BlockTypeEnum blockType, uint profileNumber, CallContext context, IDefaultMenuSupport defaultMenuSupport)
        {
            var menu = new Menu { Label = blockType + " block" };
            menu.Items.AddRange(defaultMenuSupport.GetParameterSet(context));
            menu.Items.AddRange(defaultMenuSupport.GetActionSet(context));
            return menu;
        }
    }

    /// <summary>The host keeps no device files: a sync service that holds no values and accepts every write.</summary>
    public class SyncServiceFactory : ISyncServiceFactory
    {
        public ISyncService CreateSyncService(IView view) => new SyncService();

        private sealed class SyncService : ISyncService
        {
            public event Action<SyncServiceEventArg> SyncServiceEvent { add { } remove { } }

            public object ReadParameterValue(IdedValueItemReferenceIdentifier parameterRid) => null;

            public Status WriteParameterValues(IEnumerable<FileElement> fileElementValueList) => HostStatus.Ok;

            public void SyncStarted()
            {
            }

            public void SyncCompleted()
            {
            }

            public uint GetListElementCount(IdedNonValueItemReferenceIdentifier listRid) => 0;

            public bool ReadListElementValues(IdedNonValueItemReferenceIdentifier listRid, out IEnumerable<FileElement> fileElementValueList)
            {
                fileElementValueList = new FileElement[0];
                return false;
            }

            public void DeleteListElementValues(IdedNonValueItemReferenceIdentifier listRid)
            {
            }
        }
    }

    /// <summary>The host gives no default values of its own (the description's defaults apply).</summary>
    public class ExternalDefaultValueResolver : IExternalDefaultValueResolver
    {
        public DefaultValue GetDefaultValue(SystemId systemId, IdedValueItemReferenceIdentifier paramRid, string memberName, uint index, ParameterTypeAndSize paramTypeSize) => null;
    }

    /// <summary>The configuration-change monitor of the device's protocol: 091's for HART, 105's for FF, none otherwise.</summary>
    public class ConfigChangeMonitorFactory : IConfigChangeMonitorFactory
    {
        private readonly ILogger _logger;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IDeviceInformationService _deviceInformation;

        public ConfigChangeMonitorFactory(ILogger logger, IConfigurationSettings configurationSettings, IDeviceInformationService deviceInformation)
        {
            _logger = logger;
            _configurationSettings = configurationSettings;
            _deviceInformation = deviceInformation;
        }

        public IConfigChangeMonitor Create(IView view, IWorkspaceDirector workspaceDirector)
        {
            switch (_deviceInformation.GetProtocol(view.SystemId).Protocol)
            {
                case HartProtocol _:
                    return new HartConfigChangeMonitor(_logger, _configurationSettings);
                case FieldbusProtocol _:
                    return new FfConfigChangeMonitor(_configurationSettings);
                default:
                    return new NoOpConfigChangeMonitor();
            }
        }
    }

    /// <summary>Every call context of the configuration engine runs as the host's user.</summary>
    public class UserContextFactory : IUserContextFactory
    {
        public IUserContext CreateUserContext() => new UserContext("DeviceHost");
    }

    /// <summary>The host leaves methods as their description defines them.</summary>
    public class ActionModifierFactory : IActionModifierFactory
    {
        public IActionModifier CreateActionModifier(IDeviceInformationService devInfoService, IPackageService packageService, SystemId systemId) => new ActionModifier();

        private sealed class ActionModifier : IActionModifier
        {
            public string Modify(DdItemReferenceIdentifier actionRefId, CallContext callContext, string definition) => definition;
        }
    }

    /// <summary>
    /// The host keeps no history of configuration-change counters: it doesn't ask to monitor them and has no last values.
    /// </summary>
    public class ConfigChangeCounterServiceFactory : IConfigChangeCounterServiceFactory
    {
        public IConfigChangeCounterService CreateConfigChangeCounterService(IView view, IWorkspaceDirector workspaceDirector, IEddService eddService) => new ConfigChangeCounterService();

        private sealed class ConfigChangeCounterService : IConfigChangeCounterService
        {
            public bool HostWantsToMonitorCcc => false;

            public ParamValueByConfigChangeCounterResult GetParameterLastValue(ParamValueByConfigChangeCounterSpecifier specifier) =>
                new ParamValueByConfigChangeCounterResult(HostStatus.NotFound, null);

            public void NotifyThatCccChanged()
            {
            }
        }
    }

    /// <summary>Values the host was given for description parameters (by device and item id), for the online data source.</summary>
    public class DdParamValueProvider : IDdParamValueProvider
    {
        private readonly ConcurrentDictionary<(string, uint), object> _values = new ConcurrentDictionary<(string, uint), object>();

        public void AddParameter(SystemId systemId, uint itemId, object value) => _values[(systemId.ToString(), itemId)] = value;

        public bool CanRead(SystemId systemId, uint itemId) => _values.ContainsKey((systemId.ToString(), itemId));

        public object ReadParamValue(SystemId systemId, uint itemId) => _values.TryGetValue((systemId.ToString(), itemId), out var value) ? value : null;
    }

    /// <summary>The host lets the configuration engine reset a device's configuration-changed flag whenever it asks.</summary>
    public class ClearConfigChangeFlagService : IClearConfigChangeFlagService
    {
        public event Action<ClearConfigChangeFlagRequestedEventArgs> NotifyClearConfigChangeFlagRequested { add { } remove { } }

        public GetClearConfigChangeBitPermitResult GetClearConfigChangeBitPermit(GetClearConfigChangeBitPermitSpecifier specifier) =>
            new GetClearConfigChangeBitPermitResult(HostStatus.Ok, true);
    }

    /// <summary>
    /// The host's answers to a method's prompts, taken from each prompt's own arguments: an acknowledgement, info or
    /// delay continues; a parameter input keeps the value the method shows; an input takes its starting value; a
    /// selection or UID request takes its first choice. Each prompt is kept (Prompts) and raises Prompted.
    /// </summary>
    public class ActionConfigureCallback : IActionConfigureCallback
    {
        private readonly List<BaseRequestConfigureSpecifier> _prompts = new List<BaseRequestConfigureSpecifier>();

        public event Action<BaseRequestConfigureSpecifier> Prompted;

        /// <summary>The prompts so far, oldest first.</summary>
        public IList<BaseRequestConfigureSpecifier> Prompts
        {
            get
            {
                lock (_prompts)
                {
                    return _prompts.ToArray();
                }
            }
        }

        public void UpdateState(UpdateStateConfigureSpecifer specifier) => Keep(specifier);

        public void InfoRequest(InfoRequestConfigureSpecifier specifier) => Keep(specifier);

        public void AcknowledgementRequest(AcknowledgementRequestConfigureSpecifier specifier)
        {
            Keep(specifier);
            specifier.ResponseCallback.BeginRespondAction(new SimpleActionConfigureResponse(AbortTypeEnum.None), r => specifier.ResponseCallback.EndRespondAction(r), null);
        }

        public void SelectionRequest(SelectionRequestConfigureSpecifier specifier)
        {
            Keep(specifier);
            specifier.ResponseCallback.BeginRespondAction(new SelectionConfigureResponse(AbortTypeEnum.None, 0), r => specifier.ResponseCallback.EndRespondAction(r), null);
        }

        public void UidRequest(UidRequestConfigureSpecifier specifier)
        {
            Keep(specifier);
            specifier.ResponseCallback.BeginRespondAction(new SelectionConfigureResponse(AbortTypeEnum.None, 0), r => specifier.ResponseCallback.EndRespondAction(r), null);
        }

        public void ParameterInputRequest(ParameterInputRequestConfigureSpecifier specifier)
        {
            Keep(specifier);
            specifier.ResponseCallback.BeginRespondAction(new ParameterInputActionConfigureResponse(ParameterInputActionResponseCode.Success), r => specifier.ResponseCallback.EndRespondAction(r), null);
        }

        public void InputRequest(InputRequestConfigureSpecifier specifier)
        {
            Keep(specifier);
            specifier.ResponseCallback.BeginRespondAction(new InputConfigureResponse(AbortTypeEnum.None, specifier.StartingValue), r => specifier.ResponseCallback.EndRespondAction(r), null);
        }

        public void DelayMessageRequest(DelayMessageRequestConfigureSpecifier specifier)
        {
            Keep(specifier);
            specifier.ResponseCallback.BeginRespondAction(new SimpleActionConfigureResponse(AbortTypeEnum.None), r => specifier.ResponseCallback.EndRespondAction(r), null);
        }

        private void Keep(BaseRequestConfigureSpecifier specifier)
        {
            lock (_prompts)
            {
                _prompts.Add(specifier);
            }
            Prompted?.Invoke(specifier);
        }
    }
}
