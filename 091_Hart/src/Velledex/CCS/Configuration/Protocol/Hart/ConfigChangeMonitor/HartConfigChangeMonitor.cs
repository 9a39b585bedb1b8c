/*
 * Watches the configuration change counter of a HART device and reports when its value changes.
 * Each batch passed to HandleValueChanged is scanned for the counter; the first entry with usable
 * data is wrapped with its symbol name, type, size and class from the EDD service, then published
 * as a ConfigChangeCounterChangedEvent. The first time the counter item is found in the EDD, the
 * same call registers the counter for polling with the dynamic variable scheduler. Initialize must
 * run before HandleValueChanged, because the EDD service, scheduler and view it uses are only set
 * there.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Fdi.Core;
using ItemType = Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum;

namespace Velledex.CCS.Configuration.Protocol.Hart.ConfigChangeMonitor
{
    public class HartConfigChangeMonitor : IConfigChangeMonitor, IDataNotification
    {
        /// <summary>
        /// Set once the counter is registered for polling and never reset, so each instance adds
        /// the poll item at most once.
        /// </summary>
        private bool _subscribed = false;
        /// <summary>
        /// Identifier we are monitoring to check if a value has changed.
        /// </summary>
        private readonly IdedValueItemReferenceIdentifier _watchedIdentifier = new IdedValueItemReferenceIdentifier(
            ConfigConstants.ConfigChangeCounterReferenceId, ItemType.Variable);

        private readonly ILogger _logger;
        private readonly IConfigurationSettings _configurationSettings;

        /// <summary>
        /// These three are null until Initialize assigns them; HandleValueChanged dereferences the
        /// EDD service and the view without checking.
        /// </summary>
        private IDynamicVariableScheduler _dynVarScheduler;
        private IEddService _eddService;
        private IView _view;

        public HartConfigChangeMonitor(ILogger logger, IConfigurationSettings configurationSettings)
        {
            _logger = logger;
            _configurationSettings = configurationSettings;
            var logEntry = new LogEntry("HartConfigChangeMonitor created", new List<string> { "General", "LifetimeManagement" });
            _logger.Log(logEntry);
        }

        /// <summary>
        /// Runs when the instance is collected and logs the deletion under the same categories as
        /// the constructor, so the two entries can be paired.
        /// </summary>
        ~HartConfigChangeMonitor()
        {
            var logEntry = new LogEntry("HartConfigChangeMonitor deleted", new List<string> { "General", "LifetimeManagement" });
            _logger.Log(logEntry);
        }

        public void Initialize(IDynamicVariableScheduler dynamicVarScheduler, IEddService eddService, IView view)
        {
            _dynVarScheduler = dynamicVarScheduler;
            _eddService = eddService;
            _view = view;
        }

        /// <summary>
        /// Does nothing; all monitoring happens inside HandleValueChanged.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Implementation of isValueChanged event. From the valueChangedEvent argument database must determine if the any of 
        /// attached parameter has changed (only the parameters used for key).
        /// </summary>
        public List<ReferenceIdentifier> HandleValueChanged(ValueChangedEventArgs valueChangedEvent, INotificationService notificationService, IDeviceWorkspace deviceWorkspace, CallHandleContext context)
        {
            // Ends up empty, or holding exactly one entry when a usable counter value was
            // reported.
            var changedReferences = new List<ReferenceIdentifier>();

            foreach (var item in valueChangedEvent.ValueList)
            {
                // Items are matched on their value access key, not on the whole identifier.
                if (_watchedIdentifier.ValueAccessKeyEquals(item.ReferenceIdentifier))
                {
                    SourceValue sourceValue = item.Value;
                    // A null value or unusable quality is skipped and the loop goes on, so a later
                    // duplicate entry for the counter with good quality can still be reported.
                    if (sourceValue != null && sourceValue.Quality.IsUsable)
                    {
                        string symbolName;
                        ParameterTypeAndSize parTypeandSize;
                        ClassEnum @class;
                        // The symbol name, type and size, class and characteristic-record
                        // membership are all looked up for the changed item so that the event
                        // carries a full ParameterValue.
                        symbolName = _eddService.GetSymbolNameFromItemId(new ItemId(item.ReferenceIdentifier.GetVariableItemId()), context);
                        parTypeandSize = _eddService.GetParameterTypeAndSize(item.ReferenceIdentifier, context);
                        @class = _eddService.GetParameterClass(item.ReferenceIdentifier, context);

                        var deviceParameterValue = new ParameterValue(item.ReferenceIdentifier, sourceValue.Data, symbolName, parTypeandSize, @class, _eddService.IsMemberOfCharacteristicRecord(item.ReferenceIdentifier, context));

                        var counterChangedEvent = new ConfigChangeCounterChangedEvent(_view, deviceParameterValue, context.Context);
                        notificationService.ReportNotification(counterChangedEvent);
                        // The result gets a plain ConfigurationReferenceIdentifier rather than the
                        // counter's own identifier.
                        changedReferences.Add(new ConfigurationReferenceIdentifier());
                        break;//We have found the key change, no need to look further.
                    }
                }
            }

            // Poll the config change counter once it is known to be present on the device.
            if (!_subscribed &&
                _eddService.GetItemById(new IdedNonValueItemReferenceIdentifier(ConfigConstants.ConfigChangeCounterReferenceId, ItemType.Variable), context) != null)
            {
                // The lookup above uses a non-value identifier for the counter, while polling uses
                // the watched value identifier. The maximum age and priority come from the
                // configuration settings. This check runs on every call until the counter exists
                // in the EDD.
                _dynVarScheduler.AddPollItem(_watchedIdentifier, _configurationSettings.ConfigurationChangeMaxAge, true, _configurationSettings.ConfigurationChangeCounterCommPriority);
                _subscribed = true;
            }

            return changedReferences;
        }

        public event Action<ValueChangedEventArgs> NotifyValueChanged;
        public event Action<ValueChangedEventArgs> NotifyValueWritten;

        protected virtual void RaiseValueChanged(ValueChangedEventArgs e)
        {
            // With no subscribers the null-conditional call does nothing.
            NotifyValueChanged?.Invoke(e);
        }

        protected virtual void RaiseValueChangedSecondary(ValueChangedEventArgs e)
        {
            // Raises NotifyValueWritten, not NotifyValueChanged, despite the method name.
            NotifyValueWritten?.Invoke(e);
        }
    }
}
