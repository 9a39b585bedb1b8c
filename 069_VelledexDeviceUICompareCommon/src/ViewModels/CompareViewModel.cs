/*
 * Provides the abstract base for a compare item view model that pairs a left and a right value. It
 * keeps layout data: the span counts and a layout rule, from which CalculateSize derives minimum
 * and maximum height and width, recomputed whenever a different rule is assigned. It tracks an
 * error state and forwards changes to a parent callback, or logs a warning when no callback is set
 * and the item is not disposed. Loading data, subscriptions, copying between sides and handling
 * child error notifications are left to derived classes.
 */
namespace Velledex.DeviceUI.Compare.Common.ViewModels
{
    #region Using Directives

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceUI.Compare.Common.LogEntry;
    using Velledex.DeviceUI.Compare.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Resources;
    using Velledex.Utilities.Common.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    #endregion

    public abstract class CompareViewModel : BaseViewModel, ICompareViewModel, IItemViewModelDataInitialization, ICompareCopyable, IDisposable, ISubscribable, IItemSize, ILayoutItem, IErrorHandling, IErrorNotification, IItemErrorCallback
    {
        private string label;
        private ItemState state;
        private ushort xSpan;
        private ushort ySpan;
        private ILayoutRule rule;
        private bool isLeftEqualToRight;
        private uint index;
        /// <summary>
        /// Lock used when State is written, as in the constructor; it is protected so derived
        /// classes can guard their own state changes with it.
        /// </summary>
        protected object StateLockObject = new object();
        private uint minHeight;
        private uint minWidth;
        private uint maxHeight;
        private uint maxWidth;
        private LayoutFormat layoutFormat;

        protected CompareViewModel(
            ICompareRendererBehavior compareRendererBehavior,
            ILogger logger)
            : base(logger)
        {
            // The logger is passed to the base constructor before this check runs.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            // Defaults give a one-by-one item with no label and no errors, treated as equal on
            // both sides until a derived class decides otherwise.
            Label = string.Empty;
            XSpanCount = 1;
            YSpanCount = 1;
            IsLeftEqualToRight = true;
            resources = new ErrorMessage();
            allErrorStates = new Dictionary<IItemViewModel, ErrorState>();
            UniqueError = new List<string>();
            // The item starts in Error until a derived class moves it to another state, such as
            // after data initialization.
            lock (StateLockObject)
            {
                State = ItemState.Error;
            }
        }

        /// <summary>
        /// Setting the span counts does not raise PropertyChanged and does not resize the item; the
        /// sizes follow only from the next CalculateSize call.
        /// </summary>
        public ushort XSpanCount
        {
            get => xSpan;
            protected set => xSpan = value;
        }
        public ushort YSpanCount
        {
            get => ySpan;
            protected set => ySpan = value;
        }

        public abstract Task CopyToLeftAsync();

        public abstract Task CopyToRightAsync();

        public abstract Task<Status> InitializeDataAsync();

        public abstract Task<Status> InitiateSubscriptionAsync();

        public abstract Task<Status> UnsubscribeAsync();

        public abstract void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T source);

        /// <summary>
        /// The base implementation returns null rather than a Task, so a comparison result comes
        /// only from an override.
        /// </summary>
        public virtual Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync(
            IEnumerable<ICompareViewModel> itemCollection)
        {
            return null;
        }

        public virtual Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync()
        {
            return null;
        }

        /// <summary>
        /// Guards the four size fields so CalculateSize writes them as one group.
        /// </summary>
        private readonly object lockMinLayout = new object();

        public uint MinHeight
        {
            get
            {
                return minHeight;
            }
            protected set
            {
                minHeight = value;
            }
        }

        public uint MinWidth
        {
            get
            {
                    return minWidth;
            }
            protected set
            {
                minWidth = value;
            }
        }

        public uint MaxHeight
        {
            get
            {
                return maxHeight;
            }
            protected set
            {
                    maxHeight = value;
            }
        }

        public uint MaxWidth
        {
            get
            {
                    return maxWidth;
            }
            protected set
            {
                    maxWidth = value;
            }
        }

        public Velledex.DeviceUI.UidRenderer.Interfaces.LayoutFormat LayoutFormat
        {
            get
            {
                return layoutFormat;
            }

            set
            {
                layoutFormat = value;
                OnPropertyChanged("LayoutFormat");
            }
        }

        /// <summary>
        /// Calculates and assigns the MinimumWidth/MinimumHeight/MaximumWidth/MaximumHeight based on the inputs.
        /// </summary>
        public virtual void CalculateSize()
        {
            // Example: YSpanCount 2 and MinimumFieldHeight 30 give MinHeight 60, and a
            // MaximumSpanMultiplier of 3 gives MaxHeight 180; the maximum is always built from the
            // minimum, so their ratio equals the multiplier. Convert.ToUInt32 throws
            // OverflowException when a product is negative or exceeds the uint range.
            lock (lockMinLayout)
            {
                MinHeight = Convert.ToUInt32(YSpanCount * LayoutRule.MinimumFieldHeight);
                MaxHeight = Convert.ToUInt32(MinHeight * LayoutRule.MaximumSpanMultiplier);
                MinWidth = Convert.ToUInt32(XSpanCount * LayoutRule.MinimumColumnWidthSpan);
                MaxWidth = Convert.ToUInt32(MinWidth * LayoutRule.MaximumSpanMultiplier);
            }
        }

        public ErrorState ErrorState
        {
            get { return errorState; }
            protected set
            {
                errorState = value; OnPropertyChanged("ErrorState");
            }
        }

        public IList<string> UniqueError
        {
            get { return uniqueErrors; }
            protected set
            {
                uniqueErrors = value; OnPropertyChanged("UniqueError");
            }
        }

        /// <summary>
        /// Returns a string corresponding to the passed ErrorState flag.
        /// </summary>
        public string GetErrorMessage(ErrorState errorState)
        {
            string message = string.Empty;
            if (resources != null)
            {
                // The lookup key is the enum's ToString name, so resource entries must match the
                // ErrorState member names.
                message = resources.GetString(errorState.ToString());
            }
            return message;
        }


        public IItemErrorCallback ErrorCallback
        {
            get { return parentErrorCallback; }
            protected set
            {
                parentErrorCallback = value; OnPropertyChanged("ErrorCallback");
            }
        }

        /// <summary>
        /// Notifying calls send only one state per call, as a one-element list with this item as
        /// the source.
        /// </summary>
        public virtual void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
            // With willNotify false the new state is stored and the call returns without
            // notifying the parent.
            if (!willNotify)
            {
                ErrorState = errorState;
                return;
            }
            // An unchanged state is neither re-raised through PropertyChanged nor reported to the
            // parent.
            if (errorState == ErrorState)
                return;
            ErrorState = errorState;
            if (ErrorCallback != null)
            {
                ErrorCallback.OnErrorNotify(new List<ErrorState>() { errorState }, this);
            }
            else if (!isDisposed)
            {
                // Once disposed, the missing callback is no longer logged.
                Logger.Log(new CompareLogEntry("ErrorCallback is null", new List<string> { "SetErrorState" }, TraceEventType.Warning));
            }
        }


        /// <summary>
        /// Sets the callback for className viewmodel .that will be used to send notification of any errors that this atom is in a faulted state.
        /// </summary>
        public void SetErrorNotificationCallback(IItemErrorCallback cb)
        {
            // Only the first non-null callback is kept; later calls return without replacing it.
            if (parentErrorCallback != null)
            {
                return;
            }
            if (cb == null)
            {
                // A null callback is logged and ignored, leaving the item without a parent to
                // notify.
                Logger.Log(new CompareLogEntry("parentErrorCallback is null!", new List<string> { "SetErrorNotificationCallback}()" }, TraceEventType.Error));
                return;
            }
            // The field is written directly, so no ErrorCallback PropertyChanged event is raised
            // here.
            parentErrorCallback = cb;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The isDisposed flag makes repeated Dispose calls do nothing.
            if (isDisposed)
                return;
            if (disposing)
            {
                // Any exception from clearing is swallowed so disposal always reaches the lines
                // that null the table and set the flag.
                try
                {
                    if (allErrorStates != null)
                    {
                        allErrorStates.Clear();
                    }
                }
                catch
                {
                }
            }
            // The table is dropped on both the disposing and the non-disposing path.
            allErrorStates = null;
            isDisposed = true;
        }

        public string Label
        {
            get { return label; }
            protected set
            {
                label = value; OnPropertyChanged("Label");
            }
        }

        public ItemState State
        {
            get { return state; }
            // State has a public setter, so parents and derived classes can move the item between
            // states, each change raising PropertyChanged.
            set
            {
                state = value; OnPropertyChanged("State");
            }
        }

        public ILayoutRule LayoutRule
        {
            get { return rule; }
            set
            {
                // Assigning a rule that Equals the current one skips the resize; when no rule is
                // held yet, any value is assigned and CalculateSize runs at once.
                if (rule != null && rule.Equals(value))
                    return;
                rule = value;
                this.CalculateSize();
            }
        }

        public uint Index
        {
            get { return index; }
            // Index changes raise no PropertyChanged event.
            set
            {
                index = value;
            }
        }

        public bool IsLeftEqualToRight
        {
            get { return isLeftEqualToRight; }
            protected set { isLeftEqualToRight = value; OnPropertyChanged("IsLeftEqualToRight"); }
        }

        private bool isDisposed;

        /// <summary>
        /// Key : IItemViewModel, Value : ErrorState.
        /// </summary>
        private Dictionary<IItemViewModel, ErrorState> allErrorStates;

        ErrorState errorState;

        IList<string> uniqueErrors;

        IItemErrorCallback parentErrorCallback;

        /// <summary>
        /// Set once in the constructor to an ErrorMessage instance that GetErrorMessage reads.
        /// </summary>
        private readonly IResources resources;

        /// <summary>
        /// Plain flag with a public setter; nothing in this class reads or writes it.
        /// </summary>
        public bool FactoryProtectedItemsFound { get; set; }
    }
}
