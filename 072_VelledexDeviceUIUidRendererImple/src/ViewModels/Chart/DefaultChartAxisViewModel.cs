using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    public class DefaultChartAxisViewModel : BaseViewModel, IAxisViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IDisplayAxisViewModel, IEquatable<DefaultChartAxisViewModel>
    {
        private IAttributeViewModel _minimumValue,_maximumValue, _viewMin, _viewMax, _label,
                            _help, _units, _scaling, _pvAttribute;

        private double _tickMarks;
        private bool _isValueFilled;
        private IMinMaxChangeCallback _minMaxChangeCallback;

        private string _id;

        #region constructor / destructor

        public DefaultChartAxisViewModel(string id)
        {
            // Range and view limits start with null data until a caller fills them. Label, help
            // and units start as empty strings, so Equals can call Data.Equals on them without a
            // null check.
            MinimumValue = new DefaultAttributeViewModel("MinimumValue", null);
            MaximumValue = new DefaultAttributeViewModel("MaximumValue", null);
            ViewMin = new DefaultAttributeViewModel("ViewMin", null);
            ViewMax = new DefaultAttributeViewModel("ViewMax", null);
            Label = new DefaultAttributeViewModel("Label", string.Empty);
            Help = new DefaultAttributeViewModel("Help", string.Empty);
            Units = new DefaultAttributeViewModel("Units", string.Empty);
            Scaling = new DefaultAttributeViewModel("Scaling", ScalingEnum.Undefined);
            // The same id is kept twice, as the ItemId attribute and as the plain Id string;
            // setting one later does not update the other.
            ItemId = new DefaultAttributeViewModel("ItemId", id);
            Id = id;
        }

        public void Dispose()
        {
        }
        #endregion

        #region IAxisViewModel methods

        public Task<Status> InitiateSubscriptionAsync()
        {
            // Completes at once with a new Status; nothing is subscribed.
            return Task.FromResult(new Status());
        }

        public Task<Status> UnsubscribeAsync()
        {
            return Task.FromResult(new Status());
        }

        /// <summary>
        /// No data is loaded; the attributes keep what the constructor or callers set.
        /// </summary>
        public Task<Status> InitializeDataAsync()
        {
            return Task.FromResult(new Status());
        }
        #endregion

        #region Properties

        /// <summary>
        /// Axis maximum
        /// </summary>
        public IAttributeViewModel MaximumValue
        {
            get { return _maximumValue; }
            set { RaiseAndSetIfChanged(ref _maximumValue, value); }
        }

        /// <summary>
        /// Axis minimum
        /// </summary>
        public IAttributeViewModel MinimumValue
        {
            get { return _minimumValue; }
            set { RaiseAndSetIfChanged(ref _minimumValue, value); }
        }

        /// <summary>
        /// View max
        /// </summary>
        public IAttributeViewModel ViewMax
        {
            get { return _viewMax; }
            // Unlike MinimumValue and MaximumValue, this setter raises no change notification, so
            // bindings do not see a replaced attribute.
            set { _viewMax = value; }
        }

        /// <summary>
        /// View min
        /// </summary>
        public IAttributeViewModel ViewMin
        {
            get { return _viewMin; }
            set { _viewMin = value; }
        }

        /// <summary>
        /// Axis label
        /// </summary>
        public IAttributeViewModel Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Axis description
        /// </summary>
        public IAttributeViewModel Help
        {
            get { return _help; }
            set { _help = value; }
        }

        /// <summary>
        /// Axis units
        /// </summary>
        public IAttributeViewModel Units
        {
            get { return _units; }
            set { _units = value; }
        }

        /// <summary>
        /// Axis scaling
        /// </summary>
        public IAttributeViewModel Scaling
        {
            get { return _scaling; }
            set { _scaling = value; }
        }

        /// <summary> Axis id </summary>
        public IAttributeViewModel ItemId
        {
            get => _pvAttribute;
            set => _pvAttribute = value;
        }

        /// <summary>
        /// Axis tick marks.
        /// Set this value to a positive number when auto-calculating axis ranges
        /// in order to ensure that pretty tick marks shall be a multiple of this value
        /// .... default is zero ... which means no AutoTicks will not be applied
        /// also take note that the the axis tick value is NOT the Scaled Unit value
        /// </summary>
        public double TickMarks
        {
            get { return _tickMarks; }
            set { _tickMarks = value; }
        }

        /// <summary>
        /// Axis range filled
        /// Set this value will be true when the axis range is filled by value
        /// Set this value to false to enable auto-range calculation to reevaluate
        /// and set the new axis range
        /// </summary>
        public bool IsValueFilled
        {
            get { return _isValueFilled; }
            set { _isValueFilled = value; }
        }

        /// <summary> Interface to notify the scaled axis name Min Max Property update </summary>
        public IMinMaxChangeCallback MinMaxChangeCallback
        {
            get { return _minMaxChangeCallback; }
            set { _minMaxChangeCallback = value; }
        }

        #endregion

        #region ISubscribable and IChartAxisModel implementation
        public string Id
        {
            get => _id;
            set => _id = value;
        }
        #endregion

        #region IAxisViewModel implementation

        /// <summary>
        /// A default axis has no node to read its limits from: they stay as set.
        /// </summary>
        public void UpdateLimitData()
        {
        }

        /// <summary>
        /// The requested view range is ignored; ViewMin and ViewMax are not updated here.
        /// </summary>
        public Task UpdateViewRangeAsync(double viewMin, double viewMax)
        {
            return Task.CompletedTask;
        }

        #endregion

        #region public interface

        /// <summary>
        /// Callback to the view model after the device min/max has been applied
        /// </summary>
        /// <param name="min">applied min value</param>
        /// <param name="max">applied max value</param>
        public void OnMinMaxChanged(double min, double max)
        {
        }
        #endregion

        #region IEquatable Implementation

        public bool Equals(DefaultChartAxisViewModel other)
        {
            // This goes through the overloaded == operator, which returns before calling Equals
            // when one side is null, so this check does not loop back here.
            if (other == null)
                return false;

            bool unitsEqual;
            // Units are compared by the value GetUnits picks out, but only when both sides have a
            // Units attribute. If either is missing, only the references are compared, so two null
            // Units count as equal.
            if (Units != null && other.Units != null)
                unitsEqual = GetUnits(Units.Data).Equals(GetUnits(other.Units.Data));
            else
                unitsEqual = Units == other.Units;

            // When the units match and both labels exist, the label data alone decides the result
            // and Help is never looked at.
            if (unitsEqual && Label != null && other.Label != null)
                return Label.Data.Equals(other.Label.Data);

            // Reached when the units differ or a label is missing. Help data is compared only when
            // both Label references are the same object, for example both null.
            if (Label == other.Label && Help != null && other.Help != null)
                return Help.Data.Equals(other.Help.Data);

            // Fallback: the result then rests only on whether the Help references are the same
            // object.
            return Help == other.Help;
        }

        /// <summary>
        /// Maps a unit object to a comparable value by its runtime type. Any other type, and null,
        /// gives string.Empty, so two unrecognised units compare as equal.
        /// </summary>
        private object GetUnits(object unit)
        {
            // UndescribedUnits is reduced to its string form, while time and arithmetic units keep
            // their own Value.
            if (unit is UndescribedUnits) return ((UndescribedUnits)unit).Value.ToString();

            if (unit is TimeValueUnits) return ((TimeValueUnits)unit).Value;

            if (unit is ArithmeticUnits) return ((ArithmeticUnits)unit).Value;

            return string.Empty;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as DefaultChartAxisViewModel;
            if (other != null)
                return Equals(other);

            return false;
        }

        /// <summary>
        /// Uses ReferenceEquals rather than == for the null checks, because == here would call this
        /// operator again and recurse without end. Two null references count as equal; one null
        /// side never reaches Equals.
        /// </summary>
        public static bool operator ==(DefaultChartAxisViewModel axisVm1, DefaultChartAxisViewModel axisVm2)
        {
            if (ReferenceEquals(axisVm1, axisVm2))
            {
                return true;
            }
            if (ReferenceEquals(axisVm1, null))
            {
                return false;
            }
            if (ReferenceEquals(axisVm2, null))
            {
                return false;
            }

            return axisVm1.Equals(axisVm2);
        }

        public static bool operator !=(DefaultChartAxisViewModel axisVm1, DefaultChartAxisViewModel axisVm2)
        {
            return !(axisVm1 == axisVm2);
        }
        #endregion
    }
}
