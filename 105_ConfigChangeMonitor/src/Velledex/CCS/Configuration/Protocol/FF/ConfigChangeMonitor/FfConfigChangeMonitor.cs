/*
 * Reacts to value change events by keeping a config change counter reference under polling for
 * each changed item and by reporting counter changes. Initialize supplies the scheduler, EDD
 * service and view that HandleValueChanged depends on. For each change whose key ends in the
 * counter item id and whose value is usable, the monitor builds a described parameter value,
 * publishes a counter changed notification and returns the reference RetrieveBlockRefId derives
 * from it. Every change then registers its derived counter reference with the scheduler once,
 * tracked in a list shared across calls under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

using System.Threading;
using Velledex.CCS.Common.Async;


namespace Velledex.CCS.Configuration.Protocol.FF.ConfigChangeMonitor
{
    public class FfConfigChangeMonitor : IConfigChangeMonitor, IDataNotification
    {
        #region Fields

        private IDynamicVariableScheduler _dynamicVarScheduler;
        /// <summary>
        /// Counter references already handed to the scheduler, kept across calls and locked on
        /// itself so the same counter is never added twice.
        /// </summary>
        private readonly List<IdedValueItemReferenceIdentifier> _pollerRIList;
        private readonly IConfigurationSettings _configurationSettings;

        private IEddService _eddService;
        private IView _view;

        #endregion
        #region Constructor

        public FfConfigChangeMonitor(IConfigurationSettings configurationSettings)
        {
            _configurationSettings = configurationSettings;

            _pollerRIList = new List<IdedValueItemReferenceIdentifier>();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Must run before HandleValueChanged, which dereferences the EDD service and scheduler set
        /// here; the constructor leaves them null.
        /// </summary>
        public void Initialize(IDynamicVariableScheduler dynamicVarScheduler, IEddService eddService, IView view)
        {
            _dynamicVarScheduler = dynamicVarScheduler;
            _eddService = eddService;
            _view = view;
        }

        public void Update()
        { }

        public void Dispose()
        { }

        /// <summary>
        /// Returns one block reference per counter change with a usable value in this event, or an
        /// empty list when there is none; every change, counter or not, also reaches the polling
        /// step.
        /// </summary>
        public List<ReferenceIdentifier> HandleValueChanged(ValueChangedEventArgs valueChangedEvent,
            INotificationService notificationService, IDeviceWorkspace deviceWorkspace, CallHandleContext context)
        {
            var polledParameters = new List<ReferenceIdentifier>();
            var appendIDReferenceIdentifierBuilder = new ReferenceIdentifierBuilder();

            foreach (var valueChange in valueChangedEvent.ValueList)
            {
                //last item is value appended item
                if (valueChange.ReferenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId == ConfigConstants.CONFIG_CHANGE_COUNTER_ITEM_ID)
                {
                    SourceValue value = valueChange.Value;

                    // Null or unusable values are neither reported nor returned, but the change
                    // still falls through to the polling registration below.
                    if (value != null && value.Quality.IsUsable)
                    {//handle config change counter change

                        // Symbol name, type and size, class and characteristic record membership
                        // are looked up so the notification carries a fully described parameter
                        // value.
                        var variableName = _eddService.GetSymbolNameFromItemId(new ItemId(valueChange.ReferenceIdentifier.GetVariableItemId()), context);
                        var typeSize = _eddService.GetParameterTypeAndSize(valueChange.ReferenceIdentifier, context);
                        var paramClass = _eddService.GetParameterClass(valueChange.ReferenceIdentifier, context);
                        var memberOfCharRecord = _eddService.IsMemberOfCharacteristicRecord(valueChange.ReferenceIdentifier, context);

                        var deviceParameterValue = new ParameterValue(valueChange.ReferenceIdentifier, value.Data, variableName, typeSize, paramClass, memberOfCharRecord);

                        notificationService.ReportNotification(new ConfigChangeCounterChangedEvent(_view, deviceParameterValue, context.Context));

                        polledParameters.Add(appendIDReferenceIdentifierBuilder.RetrieveBlockRefId((IdedItemReferenceIdentifier)valueChange.ReferenceIdentifier));
                    }
                }

                // The cast throws InvalidCastException for any reference that is not a
                // DdItemReferenceIdentifier.
                var changedReference = (DdItemReferenceIdentifier)valueChange.ReferenceIdentifier;

                // The counter reference is the changed item's reference with the counter item id
                // appended as a variable.
                var counterReference = appendIDReferenceIdentifierBuilder.CreateValueAppendedReferenceIdentifier(changedReference, ItemTypeEnum.Variable, ConfigConstants.CONFIG_CHANGE_COUNTER_ITEM_ID);

                IList<IdedValueItemReferenceIdentifier> pollerRIListHandle = _pollerRIList;

                var lockTaken = false;

                try
                {

                    // Passing lockTaken lets the finally block release the monitor only when it
                    // was actually acquired.
                    Monitor.Enter(pollerRIListHandle, ref lockTaken);

                    // Check and add happen under one lock, so concurrent callers cannot both
                    // register the same counter; matching is by value access key, not object
                    // identity.
                    if (!_pollerRIList.Any(r => r.ValueAccessKeyEquals(counterReference)))
                    {
                        //poll for configChangeCounter
                        _pollerRIList.Add(counterReference);
                        // Max age and communication priority come from the settings given at
                        // construction.
                        _dynamicVarScheduler.AddPollItem(counterReference, _configurationSettings.ConfigurationChangeMaxAge, false, _configurationSettings.ConfigurationChangeCounterCommPriority);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(pollerRIListHandle);
                    }
                }
            }
            return polledParameters;
        }

        public event Action<ValueChangedEventArgs> NotifyValueChanged;
        public event Action<ValueChangedEventArgs> NotifyValueWritten;

        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // Copying the delegate first keeps a handler removed after the null check from causing
            // a null reference on invoke.
            var handler = NotifyValueChanged;

            handler?.Invoke(e);
        }

        protected virtual void OnConfigValueChanged(ValueChangedEventArgs e)
        {
            // Raises NotifyValueWritten, not NotifyValueChanged, using the same copy-then-invoke
            // pattern.
            var handler = NotifyValueWritten;

            handler?.Invoke(e);
        }
        #endregion
    }
}
