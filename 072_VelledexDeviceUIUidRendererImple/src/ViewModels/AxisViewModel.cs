/*
 * A view model for one axis of a device item. It exposes the axis label, help text, units, scaling
 * and limits as attribute view models. The constructor wraps the axis model in one
 * AggregateAttributeViewModel, and each attribute is a facade over it. The expected order is
 * InitializeDataAsync, then InitiateSubscriptionAsync, then later UnsubscribeAsync or Dispose.
 * Every write to State in this class takes _lockObject. When the minimum or maximum attribute
 * changes, it calls back into this class, which passes the notice on to MinMaxChangeCallback. Two
 * axes are equal when their units text and their label, help, scaling and limit data are equal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    public class AxisViewModel : ItemViewModel, IAxisViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IDisplayAxisViewModel,
        IEquatable<AxisViewModel>, INotifyValueChangeCallback
    {
        #region Fields

        /// <summary>
        /// The nine attribute fields are filled once in the constructor, and all of them read
        /// through the same AxisAggregateAttributeViewModel.
        /// </summary>
        private IAttributeViewModel _label;
        private IAttributeViewModel _help;
        private IAttributeViewModel _units;
        private IAttributeViewModel _maximumValue;
        private IAttributeViewModel _minimumValue;
        private IAttributeViewModel _viewMax;
        private IAttributeViewModel _viewMin;
        private IAttributeViewModel _scaling;
        private IAttributeViewModel _itemId;
        private bool _isValueFilled;
        private string _id;
        /// <summary>
        /// The number of tick marks wanted. While it stays at its default of 0, AddTickMarks leaves
        /// the interval alone.
        /// </summary>
        private double _tickMarks;
        /// <summary>
        /// This default of 10 is used until AddTickMarks computes an interval from the limits and a
        /// non-zero TickMarks.
        /// </summary>
        private double _tickMarkInterval = 10.0;
        /// <summary>
        /// Receives a notice when the minimum or maximum value changes. It may be null, in which
        /// case NotifyValueChange does nothing.
        /// </summary>
        private IMinMaxChangeCallback _minMaxChangeCallback;
        private ILogger _logger;

        #endregion

        public IAttributeViewModel Label
        {
            get => _label;
            set => _label = value;
        }

        public IAttributeViewModel Help
        {
            get => _help;
            set => _help = value;
        }

        public IAttributeViewModel Units
        {
            get => _units;
            set => _units = value;
        }

        public IAttributeViewModel MaximumValue
        {
            get => _maximumValue;
            set => _maximumValue = value;
        }

        public IAttributeViewModel MinimumValue
        {
            get => _minimumValue;
            set => _minimumValue = value;
        }

        public IAttributeViewModel ViewMax
        {
            get => _viewMax;
            set => _viewMax = value;
        }

        public IAttributeViewModel ViewMin
        {
            get => _viewMin;
            set => _viewMin = value;
        }

        public IAttributeViewModel Scaling
        {
            get => _scaling;
            set => _scaling = value;
        }

        public IAttributeViewModel ItemId
        {
            get => _itemId;
            set => _itemId = value;
        }

        public bool IsValueFilled
        {
            get => _isValueFilled;
            set => _isValueFilled = value;
        }

        public string Id
        {
            get => _id;
            set => _id = value;
        }

        public double TickMarks
        {
            get => _tickMarks;
            set => _tickMarks = value;
        }

        /// <summary>
        /// Only this setter goes through the base class RaiseAndSetIfChanged. The other properties
        /// in this class assign their field directly.
        /// </summary>
        public double TickMarkInterval
        {
            get => _tickMarkInterval;
            set => RaiseAndSetIfChanged(nameof(TickMarkInterval), ref _tickMarkInterval, value);
        }

        public IMinMaxChangeCallback MinMaxChangeCallback
        {
            get => _minMaxChangeCallback;
            set => _minMaxChangeCallback = value;
        }

        #region Lock Object

        /// <summary>
        /// Guards every write to State in this class, including the two phases of
        /// InitiateSubscriptionAsync and the attribute disposal in Dispose.
        /// </summary>
        private readonly object _lockObject = new object();

        #endregion

        /// <summary>
        /// Throws ArgumentNullException when the registry, the axis model or the logger is null.
        /// The registry is only checked here and is not kept.
        /// </summary>
        public AxisViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IUidAxis uidAxisModel, ILogger logger, IEventAggregator eventAggregator)
            : base(logger)
        {
            if (attributeViewModelFactoryRegistry == null)
                throw new ArgumentNullException(nameof(attributeViewModelFactoryRegistry));

            if (uidAxisModel == null)
                throw new ArgumentNullException(nameof(uidAxisModel));

            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            _logger = logger;

            // Names of the axis model fields that the aggregate handles. Each facade below is
            // created with one of these names.
            var fields = new List<string>()
            {
                "Label",
                "Help",
                "Scaling",
                "ItemId",
                "MinValue",
                "MaxValue",
                "ViewMin",
                "ViewMax",
                "Units",
                "XInitial",
                "XIncrement"
            };

            // All the facades share this aggregate, so a single GetAllDataAsync or SetDataAsync
            // call on it reaches every field.
            AxisAggregateAttributeViewModel = new AggregateAttributeViewModel(uidAxisModel, fields);

            IAttributeViewModel label = new AttributeViewModelFacade("Label", AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel help = new AttributeViewModelFacade("Help", AxisAggregateAttributeViewModel, logger, eventAggregator);
            // Scaling is the only attribute built as a ScalingAttributeViewModel rather than a
            // named facade. It takes no field name.
            IAttributeViewModel scaling = new ScalingAttributeViewModel(AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel itemId = new AttributeViewModelFacade("ItemId", AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel minValue = new AttributeViewModelFacade("MinValue", AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel maxValue = new AttributeViewModelFacade("MaxValue", AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel viewMin = new AttributeViewModelFacade("ViewMin", AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel viewMax = new AttributeViewModelFacade("ViewMax", AxisAggregateAttributeViewModel, logger, eventAggregator);
            IAttributeViewModel units = new AttributeViewModelFacade("Units", AxisAggregateAttributeViewModel, logger, eventAggregator);

            Label = label;
            Help = help;
            Scaling = scaling;
            ItemId = itemId;
            MinimumValue = minValue;
            MaximumValue = maxValue;
            ViewMin = viewMin;
            ViewMax = viewMax;
            Units = units;

            ((INotifyValueChange)MaximumValue).NotifyValueChangeCallback = this;
            ((INotifyValueChange)MinimumValue).NotifyValueChangeCallback = this;

            // The constructor blocks until the view and value limits have been read. The callbacks
            // set just above are already in place when these reads run.
            ViewMax.GetDataAsync(false).Wait();
            ViewMin.GetDataAsync(false).Wait();
            MaximumValue.GetDataAsync(false).Wait();
            MinimumValue.GetDataAsync(false).Wait();
        }

        #region IAxisViewModel Implementation

        /// <summary>
        /// Set by the constructor. Dispose sets it to null, so it must not be used after disposal.
        /// </summary>
        public AggregateAttributeViewModel AxisAggregateAttributeViewModel { get; set; }

        #endregion

        #region ISubscribable Implementation

        public async Task<Status> InitiateSubscriptionAsync()
        {
            // The decision is made under the lock, but the subscriptions run outside it, so other
            // threads are not held back while they run.
            bool subscribe = false;
            lock (_lockObject)
            {
                // Only a ReadyForSubscription item with a live source subscribes. An offline view
                // is marked Ready without subscribing anything. Any other state skips both
                // branches, yet still ends as Ready below.
                if (State == ItemState.ReadyForSubscription && View != ViewDataSource.Offline)
                {
                    State = ItemState.Subscribing;
                    subscribe = true;
                }
                else if (View == ViewDataSource.Offline)
                {
                    State = ItemState.Ready;
                }
            }

            // The SubscribeAsync calls start when the bag is built, so all eight run at the same
            // time. Task.WhenAll then waits for every one of them. ItemId is not among them.
            if (subscribe)
            {
                await Task.WhenAll(new ConcurrentBag<Task>
                {
                    Label.SubscribeAsync(),
                    Help.SubscribeAsync(),
                    Scaling.SubscribeAsync(),
                    MinimumValue.SubscribeAsync(),
                    MaximumValue.SubscribeAsync(),
                    ViewMin.SubscribeAsync(),
                    ViewMax.SubscribeAsync(),
                    Units.SubscribeAsync()
                });
            }

            // After this point the state is Ready on every path, whether the item subscribed, was
            // offline, or was in some other state.
            lock (_lockObject)
            {
                State = ItemState.Ready;
            }

            // Always reports success. An exception from a SubscribeAsync call propagates instead
            // of being turned into a status.
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>
        /// Runs the same eight attributes as InitiateSubscriptionAsync, all at the same time. It
        /// leaves State unchanged and always returns success.
        /// </summary>
        public async Task<Status> UnsubscribeAsync()
        {
            await Task.WhenAll(new ConcurrentBag<Task>
            {
                Label.UnsubscribeAsync(),
                Help.UnsubscribeAsync(),
                Scaling.UnsubscribeAsync(),
                MinimumValue.UnsubscribeAsync(),
                MaximumValue.UnsubscribeAsync(),
                ViewMin.UnsubscribeAsync(),
                ViewMax.UnsubscribeAsync(),
                Units.UnsubscribeAsync()
            });

            return new Status(null, StatusType.Success, true);
        }

        #endregion

        #region IItemViewModelDataInitialization

        public async Task<Status> InitializeDataAsync()
        {
            // The state moves to Initializing only from Uninitialized. It is set to
            // ReadyForSubscription after the load whatever it was before.
            UpdateStateIf(ItemState.Uninitialized, ItemState.Initializing);
            await AxisAggregateAttributeViewModel.GetAllDataAsync(false);
            UpdateState(ItemState.ReadyForSubscription);
            // The limits were just loaded, so the tick interval is recomputed from them here.
            AddTickMarks();

            return new Status(null, StatusType.Success, true);
        }

        #endregion

        #region State Handling

        /// <summary>
        /// Sets the state unconditionally under the lock.
        /// </summary>
        protected void UpdateState(ItemState stateToSet)
        {
            lock (_lockObject)
            {
                State = stateToSet;
            }
        }

        /// <summary>
        /// A compare-and-set under the lock: the state changes only when it currently equals
        /// stateToCheck.
        /// </summary>
        protected void UpdateStateIf(ItemState stateToCheck, ItemState stateToSet)
        {
            lock (_lockObject)
            {
                if (State == stateToCheck)
                {
                    State = stateToSet;
                }
            }
        }

        #endregion

        #region UpdateViewRange

        /// <summary>
        /// Converts both numbers to the double data type. It writes viewMin into the field named by
        /// MinimumValue, then viewMax into the field named by MaximumValue. The two writes are
        /// awaited one after the other, minimum first.
        /// </summary>
        public async Task UpdateViewRangeAsync(double viewMin, double viewMax)
        {
            // Specify the desired data type
            var dataTypeIdentifier = new DataTypeIdentifier(typeof(double));

            // Convert the value to the desired data type
            object UViewMin = DataTypeConverterPlugin.GetDefaultInstance().Convert(viewMin, dataTypeIdentifier);
            object UViewMax = DataTypeConverterPlugin.GetDefaultInstance().Convert(viewMax, dataTypeIdentifier);

            // Create the AttributeValue objects with the converted values
            var attrValViewMin = new Velledex.CCS.Client.Interfaces.Data.AttributeValue(MinimumValue.Name, UViewMin);
            var attrValViewMax = new Velledex.CCS.Client.Interfaces.Data.AttributeValue(MaximumValue.Name, UViewMax);

            // Update the values asynchronously
            await AxisAggregateAttributeViewModel.SetDataAsync(attrValViewMin);
            await AxisAggregateAttributeViewModel.SetDataAsync(attrValViewMax);
        }

        #endregion

        #region Dispose

        private bool _disposed;

        /// <summary>
        /// Runs only once and only when disposing is true. A second call, or a call with false,
        /// does nothing here and does not call the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                // The teardown runs on a pool thread and is not awaited. _disposed is set and
                // base.Dispose runs straight away, possibly before the attributes below are
                // disposed.
                Task.Run(async () =>
                {
                    await UnsubscribeAsync();
                    lock (_lockObject)
                    {
                        Label?.Dispose();
                        Help?.Dispose();
                        Units.Dispose();
                        MaximumValue?.Dispose();
                        MinimumValue?.Dispose();
                        Scaling?.Dispose();
                        ViewMax?.Dispose();
                        ViewMin?.Dispose();
                    }

                    // The aggregate is disposed after all the facades over it have been disposed.
                    AxisAggregateAttributeViewModel.Dispose();
                    AxisAggregateAttributeViewModel = null;
                }).ConfigureAwait(false);

                _disposed = true;

                base.Dispose(disposing);
            }
        }

        #endregion

        #region Equality Checks

        /// <summary>
        /// Units are compared first through their text form. The result then depends on label,
        /// help, scaling, minimum and maximum data. ViewMin, ViewMax and ItemId play no part.
        /// </summary>
        public bool Equals(AxisViewModel other)
        {
            if (other == null)
                return false;

            bool result;
            // If either side has no Units attribute, the units match only when both sides have
            // none.
            if (Units == null || other.Units == null)
            {
                result = Units == other.Units;
            }
            else
            {
                object unitsText = GetUnitsValueString(Units.Data);
                var otherUnitsText = GetUnitsValueString(other.Units.Data);

                result = unitsText.Equals(otherUnitsText);
            }

            if (!result)
                return false;

            return AttributeDataEquals(Label, other.Label)
                   && AttributeDataEquals(Help, other.Help)
                   && AttributeDataEquals(Scaling, other.Scaling)
                   && AttributeDataEquals(MinimumValue, other.MinimumValue)
                   && AttributeDataEquals(MaximumValue, other.MaximumValue);
        }

        /// <summary>
        /// Returns true when both attributes are null. It returns false when only one is null. For
        /// the data it applies the same null rule, and otherwise it uses the data's own Equals.
        /// </summary>
        private static bool AttributeDataEquals(IAttributeViewModel attribute, IAttributeViewModel otherAttribute)
        {
            if (attribute == null || otherAttribute == null)
                return attribute == otherAttribute;

            if (attribute.Data == null || otherAttribute.Data == null)
                return ReferenceEquals(attribute.Data, otherAttribute.Data);

            return attribute.Data.Equals(otherAttribute.Data);
        }

        /// <summary>
        /// Gets the Value from the three known unit types; the undescribed kind is turned into a
        /// string. Any other type, and null data, gives string.Empty, so two axes whose units are
        /// both unrecognized count as equal units.
        /// </summary>
        private object GetUnitsValueString(object unitsData)
        {
            switch (unitsData)
            {
                case Velledex.CCS.Common.Data.Units.TimeValueUnits TimeUnits:
                    return TimeUnits.Value;
                case Velledex.CCS.Common.Data.Units.ArithmeticUnits ArithmeticValueUnits:
                    return ArithmeticValueUnits.Value;
                case Velledex.CCS.Common.Data.Units.UndescribedUnits UndesUnits:
                    return UndesUnits.Value.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Uses the object's identity hash, so the hash does not depend on the attribute data that
        /// Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override bool Equals(object obj)
        {
            if (obj is AxisViewModel other)
                return Equals(other);
            return false;
        }

        /// <summary>
        /// Same reference, including both null, gives true. Exactly one null gives false. Otherwise
        /// the result comes from the typed Equals.
        /// </summary>
        public static bool operator ==(AxisViewModel axisVm1, AxisViewModel axisVm2)
        {
            if (ReferenceEquals(axisVm1, axisVm2))
                return true;
            if (ReferenceEquals(axisVm1, null) || ReferenceEquals(axisVm2, null))
                return false;
            return axisVm1.Equals(axisVm2);
        }

        /// <summary>
        /// The exact opposite of operator == in every case, built from the same three steps.
        /// </summary>
        public static bool operator !=(AxisViewModel axisVm1, AxisViewModel axisVm2)
        {
            if (ReferenceEquals(axisVm1, axisVm2))
                return false;
            if (ReferenceEquals(axisVm1, null) || ReferenceEquals(axisVm2, null))
                return true;
            return !axisVm1.Equals(axisVm2);
        }

        #endregion

        #region Calcuate Tick Marks

        /// <summary>
        /// Reads the limits (minimum and maximum) of the axis again from the device in the
        /// background; the tick interval follows the new limits.
        /// </summary>
        public void UpdateLimitData()
        {
            // Starts the work and returns at once. The task is not returned, so the caller cannot
            // await it or see its exceptions.
            Task.Run(async () =>
            {
                // Both limits are re-read at the same time, and AddTickMarks runs only after both
                // reads have finished.
                await Task.WhenAll(MinimumValue.GetDataAsync(true), MaximumValue.GetDataAsync(true));
                AddTickMarks();
            });
        }

        /// <summary>
        /// For example, with TickMarks 5, a maximum of 100 and a minimum of 0, the interval becomes
        /// (100 - 0) / 5 = 20. With TickMarks 0, or a limit with null data, the previous interval
        /// stays. A negative TickMarks passes the check and gives a negative interval.
        /// </summary>
        protected void AddTickMarks()
        {
            // Set the interval from Max and Min when a tick mark count is given.
            if (Math.Abs(TickMarks) > 0.001 && MaximumValue.Data != null && MinimumValue.Data != null)
                TickMarkInterval = (Convert.ToDouble(MaximumValue.Data) - Convert.ToDouble(MinimumValue.Data))
                                   / TickMarks;
        }

        #endregion

        #region MinMaxChangeCallback

        /// <summary>
        /// Called by the minimum and maximum attributes, which registered this object as their
        /// callback in the constructor.
        /// </summary>
        public void NotifyValueChange(string propertyName)
        {
            if (MinMaxChangeCallback != null)
            {
                // propertyName is not passed on. The callback receives null whichever of the two
                // limits changed.
                MinMaxChangeCallback.MinMaxValueUpdateNotify(null);
            }
        }

        #endregion
    }
}
