using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// Default axis view model. This class contains the attributes related to graph axis.
    /// </summary>
    public class DefaultGraphAxisViewModel : IAxisViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IEquatable<DefaultGraphAxisViewModel>
    {
        #region Private Member
        private IAttributeViewModel _maxVal;
        private IAttributeViewModel _minVal;
        private IAttributeViewModel _viewMinVal;
        private IAttributeViewModel _viewMaxVal;
        private IAttributeViewModel _axisLabel;
        private IAttributeViewModel _axisHelp;
        private IAttributeViewModel _axisUnits;
        private IAttributeViewModel _scaling;
        private IAttributeViewModel _itemId;
        private double _ticksSpacing;
        private IMinMaxChangeCallback _minMaxChangeCallback;
        private string _id;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultGraphAxisViewModel"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public DefaultGraphAxisViewModel(string id)
        {
            // Range and item attributes start as null data. Label, help and units start as empty
            // strings and scaling starts as linear, so a new axis has usable text and a defined
            // scale before any data is applied.
            this.MinimumValue = new DefaultAttributeViewModel("MinimumValue", null);
            this.MaximumValue = new DefaultAttributeViewModel("MaximumValue", null);
            this.ViewMin = new DefaultAttributeViewModel("ViewMin", null);
            this.ViewMax = new DefaultAttributeViewModel("ViewMax", null);
            this.Label = new DefaultAttributeViewModel("Label", string.Empty);
            this.Help = new DefaultAttributeViewModel("Help", string.Empty);
            this.Units = new DefaultAttributeViewModel("Units", string.Empty);
            this.Scaling = new DefaultAttributeViewModel("Scaling", ScalingEnum.Linear);
            this.ItemId = new DefaultAttributeViewModel("ItemId", null);
            // The id is stored as given. It plays no part in Equals, so two axes with different
            // ids can still compare equal.
            this.Id = id;
        }
        #endregion

        #region Public Properties, Methods, Events
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Initiate subscription.
        /// </summary>
        public Task<Status> InitiateSubscriptionAsync()
        {
            // Subscription, unsubscription and data setup complete at once with a new Status.
            // Callers can await them like other view models, but no device data is read or
            // released.
            return Task.FromResult(new Status());
        }

        /// <summary>
        /// Unsubscribes this instance.
        /// </summary>
        public Task<Status> UnsubscribeAsync()
        {
            return Task.FromResult(new Status());
        }

        /// <summary>
        /// Initialize Data.
        /// </summary>
        public Task<Status> InitializeDataAsync()
        {
            return Task.FromResult(new Status());
        }

        /// <summary>
        /// Gets or sets the maximum attribute model view.
        /// </summary>
        public IAttributeViewModel MaximumValue
        {
            set
            {
                _maxVal = value;
            }
            get
            {
                return _maxVal;
            }
        }

        /// <summary>
        /// Gets or sets the minimum attribute model view.
        /// </summary>
        public IAttributeViewModel MinimumValue
        {
            get
            {
                return _minVal;
            }
            set
            {
                _minVal = value;
            }
        }

        /// <summary>
        /// Gets or sets the view maximum attribute model.
        /// </summary>
        public IAttributeViewModel ViewMax
        {
            get
            {
                return _viewMaxVal;
            }
            set
            {
                _viewMaxVal = value;
            }
        }

        /// <summary>
        /// Gets or sets the view minimum attribute model.
        /// </summary>
        public IAttributeViewModel ViewMin
        {
            get
            {
                return _viewMinVal;
            }
            set
            {
                _viewMinVal = value;
            }
        }

        /// <summary>
        /// Gets or sets the label attribute model view.
        /// </summary>
        public IAttributeViewModel Label
        {
            get
            {
                return _axisLabel;
            }
            set
            {
                _axisLabel = value;
            }
        }

        /// <summary>
        /// Gets or sets the help attribute model view.
        /// </summary>
        public IAttributeViewModel Help
        {
            get
            {
                return _axisHelp;
            }
            set
            {
                _axisHelp = value;
            }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        public IAttributeViewModel Units
        {
            get
            {
                return _axisUnits;
            }
            set
            {
                _axisUnits = value;
            }
        }

        /// <summary>
        /// Gets or sets the scaling.
        /// </summary>
        public IAttributeViewModel Scaling
        {
            get
            {
                return _scaling;
            }
            set
            {
                _scaling = value;
            }
        }

        /// <summary>
        /// Gets or sets the item attribute model view.
        /// </summary>
        public IAttributeViewModel ItemId
        {
            get
            {
                return _itemId;
            }
            set
            {
                _itemId = value;
            }
        }

        /// <summary>
        /// Gets or sets the ticks spacing.
        /// </summary>
        public double TickMarks
        {
            get
            {
                return _ticksSpacing;
            }
            set
            {
                _ticksSpacing = value;
            }
        }

        /// <summary>
        /// Gets or sets the min maximum change call back.
        /// </summary>
        public IMinMaxChangeCallback MinMaxChangeCallback
        {
            get
            {
                return _minMaxChangeCallback;
            }
            set
            {
                _minMaxChangeCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// A default axis has no node to read its limits from: they stay as set.
        /// </summary>
        public void UpdateLimitData()
        {
        }

        /// <summary>
        /// Updates the view range asynchronous.
        /// </summary>
        public Task UpdateViewRangeAsync(double viewMin, double viewMax)
        {
            // The requested view range is not stored. ViewMin and ViewMax keep their current
            // attributes after this call.
            return Task.CompletedTask;
        }

        /// <summary>
        /// This method is used to define the equality condition for Equals and == operators
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(DefaultGraphAxisViewModel other)
        {
            // A null argument is never equal. This also keeps the null test in the == operator
            // from recursing, because this line compares through the overloaded operator.
            if (other == null)
            {
                return false;
            }

            bool check = false;
            // Units are compared by text only when both sides have a units attribute. Otherwise
            // both must be null, or the same instance, for the check to pass.
            if (Units != null && other.Units != null)
            {
                // The Data of each units attribute is passed. Its text is taken only when the
                // data matches one of the unit types in GetUnitText.
                var unit = GetUnitText(Units.Data);
                var otherUnit = GetUnitText(other.Units.Data);

                // GetUnitText never returns null on the path shown here, so calling Equals on its
                // result does not throw.
                check = unit.Equals(otherUnit);
            }
            else
            {
                check = Units == other.Units;
            }

            // When units match and both sides have a label, the label data alone decides the
            // result and help is not compared. Label.Data must not be null here, or this call
            // throws.
            if (check && Label != null && other.Label != null)
            {
                return Label.Data.Equals(other.Label.Data);
            }

            // This step is reached when units differ or a label is missing. It compares help data
            // only when the label references match, for example when both are null.
            if (Label == other.Label && Help != null && other.Help != null)
            {
                return Help.Data.Equals(other.Help.Data);
            }

            // This is the fallback when no earlier branch returned. The result is true only when
            // the help references match, such as both null.
            return Help == other.Help;
        }

        /// <summary>
        /// method to get unit text
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        private object GetUnitText(Object units)
        {
            // Each known unit type gives its Value as the comparison key. Undescribed units are
            // turned into a string so they compare by text.
            switch (units)
            {
                case UndescribedUnits _:
                    return ((UndescribedUnits)units).Value.ToString();
                case TimeValueUnits _:
                    return ((TimeValueUnits)units).Value;
                case ArithmeticUnits _:
                    return ((ArithmeticUnits)units).Value;
                // Null input and any unrecognised type both give an empty string. Two such values
                // therefore count as equal units.
                case var _ when units == null:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// This function returns the hashcode for current instance.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from object identity, not from the fields that Equals compares.
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// This function checks whether comparing objects are equal or not.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a DefaultGraphAxisViewModel, including null, is not equal.
            // Matching objects go on to the typed Equals.
            var other = obj as DefaultGraphAxisViewModel;
            if (other != null)
            {
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// This comparison operator is used to compare whether an instance is equal to the other instance or not.
        /// </summary>
        /// <param name="axisVm1"></param>
        /// <param name="axisVm2"></param>
        /// <returns></returns>
        public static bool operator ==(DefaultGraphAxisViewModel axisVm1, DefaultGraphAxisViewModel axisVm2)
        {
            // The casts to object stop this test from calling the overloaded operator again. Two
            // nulls are equal and exactly one null is not.
            if (((object)axisVm1) == null || ((object)axisVm2) == null)
                return Object.Equals(axisVm1, axisVm2);

            return axisVm1.Equals(axisVm2);
        }

        /// <summary>
        /// This comparison operator is used to compare whether an instance is not equal to the other instance or not.
        /// </summary>
        /// <param name="axisVm1"></param>
        /// <param name="axisVm2"></param>
        /// <returns></returns>
        public static bool operator !=(DefaultGraphAxisViewModel axisVm1, DefaultGraphAxisViewModel axisVm2)
        {
            // This mirrors the == operator: it uses the same null handling and then negates the
            // typed Equals result.
            if (((object)axisVm1) == null || ((object)axisVm2) == null)
                return !Object.Equals(axisVm1, axisVm2);

            return !(axisVm1.Equals(axisVm2));
        }
        #endregion
    }
}
