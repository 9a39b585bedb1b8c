using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.TemplateServices.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace DeviceHost
{
    /// <summary>The information model's settings: its private thread pool as the configuration settings say.</summary>
    public class InformationModelSettings : IInformationModelSettings
    {
        private readonly ConfigurationSettings _configurationSettings;

        public InformationModelSettings(ConfigurationSettings configurationSettings)
        {
            _configurationSettings = configurationSettings;
        }

        public bool UsePrivateThreadPool => _configurationSettings.UsePrivateThreadPool;
    }

    /// <summary>The host's devices: the system ids of the settings' Device elements.</summary>
    public class DeviceCollectionService : IDeviceCollectionService
    {
        private readonly DeviceHostSettings _settings;

        public DeviceCollectionService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public IEnumerable<SystemId> GetAllSystemIds() => _settings.Devices.Select(d => new SystemId(d.Id)).ToList();
    }

    /// <summary>The host's device templates: the system ids of the settings' Template elements.</summary>
    public class TemplateCollectionService : ITemplateCollectionService
    {
        private readonly DeviceHostSettings _settings;

        public TemplateCollectionService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public IEnumerable<SystemId> GetAllTemplates() => _settings.Templates.Select(t => new SystemId(t.Id)).ToList();
    }

    /// <summary>
    /// Which UID types are sub-UIDs (the settings' InformationModel SubUids): the UID holding one writes it as a reference to a
    /// UID node of its own; any other type is written inline with its items.
    /// </summary>
    public class SubUidRules : ISubUidRules
    {
        private readonly HashSet<UidType> _subUidTypes;

        public SubUidRules(IEnumerable<UidType> subUidTypes)
        {
            _subUidTypes = new HashSet<UidType>(subUidTypes);
        }

        public bool IsSubUid(UidType uidType) => _subUidTypes.Contains(uidType);
    }

    /// <summary>Whether items the description marks invalid are still added to the model (the settings' InformationModel AddInvalidItems).</summary>
    public class ValidityRule : IValidityRule
    {
        private readonly bool _addInvalidItems;

        public ValidityRule(bool addInvalidItems)
        {
            _addInvalidItems = addInvalidItems;
        }

        public bool ShouldAddInvalidItems(DdItem ddItem) => _addInvalidItems;
    }

    /// <summary>
    /// The menu shown for one purpose (Configure, ProcessVariables, Diagnostics): the menu the host names for it when the
    /// device has a top-level menu of that name, otherwise the device's first top-level menu.
    /// </summary>
    public class MenuMappingStrategy : IMenuMappingStrategy
    {
        private readonly string _menu;

        public MenuMappingStrategy(string purpose, string menu)
        {
            Purpose = purpose;
            _menu = menu;
        }

        public string Purpose { get; private set; }

        public string GetOverridingMenu(SystemId systemId, ReferenceIdentifier referenceIdentifier, IEnumerable<string> menuNames) =>
            menuNames.Contains(_menu) ? _menu : menuNames.FirstOrDefault();
    }

    /// <summary>
    /// The host's resource files: a device's is the file its Device element names (ResourceFile), read as it is; a device
    /// without one answers NotFound. The host keeps no resource images or device icons.
    /// </summary>
    public class ResourceFileService : IResourceFileService
    {
        private readonly DeviceHostSettings _settings;

        public ResourceFileService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public GetResourceFileResult GetResourceFile(SystemId systemId)
        {
            string path = DeviceInformationService.Device(_settings, systemId)?.ResourceFile;
            return path != null && System.IO.File.Exists(path) ? new GetResourceFileResult(HostStatus.Ok, System.IO.File.ReadAllText(path)) : new GetResourceFileResult(HostStatus.NotFound, null);
        }

        public GetResourceImageResult GetResourceImageData(SystemId systemId, string path) => new GetResourceImageResult(HostStatus.NotFound, null);

        public bool TryGetDeviceIconImagePath(SystemId systemId, out string imagePath)
        {
            imagePath = null;
            return false;
        }
    }

    /// <summary>The bulk-edit data source: which parameters of a device were set through a bulk edit, kept in memory.</summary>
    public class BulkEditDataSourceAccess : IBulkEditDataSourceAccess
    {
        private readonly ConcurrentDictionary<SystemId, ConcurrentDictionary<string, TransferParameterContainer>> _values =
            new ConcurrentDictionary<SystemId, ConcurrentDictionary<string, TransferParameterContainer>>();

        public bool GetValue(SystemId systemId, Reference reference, string symbolName) =>
            _values.TryGetValue(systemId, out var device) && device.ContainsKey(symbolName);

        public Dictionary<string, bool> SetValues(SystemId systemId, Dictionary<string, TransferParameterContainer> parameters)
        {
            var device = _values.GetOrAdd(systemId, _ => new ConcurrentDictionary<string, TransferParameterContainer>());
            var results = new Dictionary<string, bool>();
            foreach (var parameter in parameters)
            {
                device[parameter.Key] = parameter.Value;
                results[parameter.Key] = true;
            }
            return results;
        }
    }

    /// <summary>
    /// The host's unsolicited UI: a device method's state changes and prompts, queued in arrival order for whoever answers
    /// them (each prompt's specifier carries its response callback).
    /// </summary>
    public class ActionRequestCallbackFactory : IActionRequestCallbackFactory
    {
        public BlockingCollection<object> Requests { get; } = new BlockingCollection<object>();

        public IActionRequestCallback CreateUnsolicitedActionRequestCallback() => new QueueingCallback(Requests);

        private sealed class QueueingCallback : IActionRequestCallback
        {
            private readonly BlockingCollection<object> _requests;

            public QueueingCallback(BlockingCollection<object> requests)
            {
                _requests = requests;
            }

            public void UpdateState(UpdateStateSpecifer specifier) => _requests.Add(specifier);

            public void InfoRequest(InfoRequestSpecifier specifier) => _requests.Add(specifier);

            public void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier) => _requests.Add(specifier);

            public void DelayRequest(DelayRequestSpecifier specifier) => _requests.Add(specifier);

            public void SelectionRequest(SelectionRequestSpecifier specifier) => _requests.Add(specifier);

            public void InputParameterRequest(InputParameterRequestSpecifier specifier) => _requests.Add(specifier);

            public void InputLocalRequest(InputLocalRequestSpecifier specifier) => _requests.Add(specifier);

            public void UidRequest(UidRequestSpecifier specifier) => _requests.Add(specifier);
        }
    }
}
