using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    ///     View model class for a ComplexItem.
    /// </summary>
    public abstract class ComplexItemViewModel : ItemViewModel, IComplexItemViewModel, IActionStateNotification, IPublishing<PublishContentResult, SubscribeToModelGoneResult>
    {
        private string label = string.Empty;

        private bool validity;

        private bool visibility;

        private AttributeHandlingEnum handling;

        private HeightAndWidthEnum chartWidthEnum;

        private HeightAndWidthEnum chartHeightEnum;

        private List<ErrorState> _CurrentActionsErrorListHolder;

        private Dictionary<IItemViewModel, List<ErrorState>> _CurrentActionsErrorDictionaryHolder;

        /// <summary>
        ///     The <see cref="IActionNotificationService" /> that will handle notification dispatch.
        /// </summary>
        protected IActionNotificationService HostActionNotificationService;

        private bool disposed;

        /// <summary>
        /// Object used to lock when changing the collected error states.
        /// </summary>
        private object _lockerForCurrentActionState = new object();

        /// <summary>
        ///     Base constructor.
        /// </summary>
        /// <param name="hostActionNotificationService">The <see cref="IActionNotificationService" /> that will handle
        /// notification dispatch.</param>
        /// <param name="logger">Application specific logger.</param>
        /// <exception cref="ArgumentNullException">Thrown when the hostActionNotificationService is null.</exception>
        protected ComplexItemViewModel(IActionNotificationService hostActionNotificationService, ILogger logger) : base(logger)
        {
            // The notification service is required; a null value throws here, so
            // HostActionNotificationService is never null after construction.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }

            // Items start visible; Validity and Handling keep their default values until a derived
            // class sets them.
            Visibility = true;
            HostActionNotificationService = hostActionNotificationService;
            _CurrentActionsErrorDictionaryHolder = new Dictionary<IItemViewModel, List<ErrorState>>();
            _CurrentActionsErrorListHolder = new List<ErrorState>();
        }

        /// <inheritdoc />
        public abstract Task InvokeInitActionsAsync();

        /// <inheritdoc />
        public abstract Task InvokeRefreshActionsAsync(bool isCallFromInit);

        /// <inheritdoc />
        public abstract Task InvokeExitActionsAsync();

        /// <inheritdoc />
        public abstract Task<bool> CanClose();

        /// <inheritdoc />
        public string Label
        {
            get
            {
                return label;
            }

            protected set
            {
                RaiseAndSetIfChanged(nameof(Label), ref label, value);
            }
        }

        private string help;

        /// <summary>
        ///     The associated help text.
        /// </summary>
        public string Help
        {
            get
            {
                return help;
            }

            protected set
            {
                RaiseAndSetIfChanged(nameof(Help), ref help, value);
            }
        }

        public bool Validity
        {
            get
            {
                return validity;
            }

            protected set
            {
                RaiseAndSetIfChanged(nameof(Validity), ref validity, value);
            }
        }

        public bool Visibility
        {
            get
            {
                return visibility;
            }

            protected set
            {
                RaiseAndSetIfChanged(nameof(Visibility), ref visibility, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the UI interaction with a UI component is Allowed, Denied or a Notification dialog should 
        /// be displayed for the user to confirm a user interaction.
        /// </summary>
        public AttributeHandlingEnum Handling
        {
            get
            {
                return this.handling;
            }

            protected set
            {
                this.RaiseAndSetIfChanged(nameof(Handling), ref this.handling, value);
            }
        }

        /// <summary>
        /// Gets or sets the chart width.
        /// </summary>
        public HeightAndWidthEnum ChartWidthEnum
        {
            get => chartWidthEnum;

            set => chartWidthEnum = value;
        }

        /// <summary>
        /// Gets or sets the chart height.
        /// </summary>
        public HeightAndWidthEnum ChartHeightEnum
        {
            get => chartHeightEnum;

            set => chartHeightEnum = value;
        }

        /// <summary>
        /// Does nothing here; derived items override it to react when their subscription is gone.
        /// </summary>
        public virtual void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
        {
            return;
        }

        /// <summary>
        /// Does nothing here; derived items override it to take published content.
        /// </summary>
        public virtual void Publish(PublishContentResult publishResult)
        {
            return;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the base dispose runs only once.
            if (disposed)
            {
                return;
            }

            // Set before the base dispose so that a later OnErrorNotify does not log the
            // missing-callback warning.
            disposed = true;
            base.Dispose(disposing);
        }

        public override void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
            // ErrorState is stored even when it is None; None is forwarded only to clear this item's
            // own earlier error.
            ErrorState = errorState;

            if (errorState == ErrorState.NoError && !_CurrentActionsErrorDictionaryHolder.ContainsKey(this))
            {
                return;
            }

            // This item's own error goes through the same path as a child's, stored under this
            // item itself, so it is merged with the children's states.
            var state = new List<ErrorState>()
            {
                errorState
            };
            OnErrorNotify(state, this);
        }

        /// <summary>
        /// Called to by dependants to notify error state
        /// </summary>
        /// <param name="errorStates">Error state passed.</param>
        /// <param name="s">The sender.</param>
        /// <exception cref="ArgumentException">If s is not IItemViewModel</exception>
        public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
        {
            // The sender is the dictionary key, so it must be an IItemViewModel; any other type
            // throws before anything is logged or changed.
            var viewModel = s as IItemViewModel;

            if (viewModel == null)
            {
                throw new ArgumentException("s is not of type IItemViewModel!");
            }

            var errorMsg = new UidRendererLogEntry("\"" + Label + "\" ComplexItem was notified with an error. Will bubble up error through callback.", new List<string>() { "OnErrorNotify" }, TraceEventType.Error);
            this.Logger.Log(errorMsg);

            // The lock covers the per-sender update, the merge and the callback, so concurrent
            // reports from children cannot interleave with the rebuild of the combined list.
            lock (_lockerForCurrentActionState)
            {
                // Copied to a list so the caller's sequence is enumerated once and can be edited
                // here without touching the caller's collection.
                var errorStateList = errorStates.ToList();

                // now we check the ones we will report on
                if (errorStateList.Contains(ErrorState.NoError))
                {
                    errorStateList.Remove(ErrorState.NoError);
                }

                // Each sender holds at most one entry, and a later report replaces its earlier
                // states rather than adding to them, so repeated reports from one child do not
                // accumulate.
                if (_CurrentActionsErrorDictionaryHolder.ContainsKey(viewModel))
                {
                    if (errorStateList.Count >= 1)
                    {
                        _CurrentActionsErrorDictionaryHolder[viewModel].Clear();
                        _CurrentActionsErrorDictionaryHolder[viewModel].AddRange(errorStateList);
                    }
                    else
                    {
                        // A report carrying only ErrorState.NoError, or nothing, clears that sender's
                        // entry; this is how a child signals recovery.
                        _CurrentActionsErrorDictionaryHolder.Remove(viewModel);
                    }
                }
                else if (errorStateList.Count > 0)
                {
                    _CurrentActionsErrorDictionaryHolder.Add(viewModel, errorStateList);
                }

                // now find the final set of error states to report
                _CurrentActionsErrorListHolder.Clear();
                var enumerators = _CurrentActionsErrorDictionaryHolder.Values.GetEnumerator();
                var allValuesInTheDictionaryErrors = new List<ErrorState>();
                try
                {
                    while (enumerators.MoveNext())
                    {
                        var current = enumerators.Current;
                        allValuesInTheDictionaryErrors.AddRange(current);
                    }
                }
                finally
                {
                    enumerators.Dispose();
                }

                // States reported by several children collapse to one each; for example, children
                // reporting {A, B} and {B} pass {A, B} upward.
                _CurrentActionsErrorListHolder = allValuesInTheDictionaryErrors.Distinct().ToList();

                // With no parent callback the merged list is kept but not forwarded; the warning
                // is skipped once disposed, when a missing callback is expected.
                if (this.ErrorCallback == null)
                {
                    if (!disposed)
                    {
                        var warningMsg = new UidRendererLogEntry("ErrorCallback is null", new List<string>() { "OnErrorNotify" }, TraceEventType.Warning);
                        this.Logger.Log(warningMsg);
                    }

                    return;
                }

                // Forwards the merged set of all children with this item as sender, so the parent
                // keys it under this item and replaces it on each later report.
                ErrorCallback.OnErrorNotify(_CurrentActionsErrorListHolder, this);
            }
        }

        /// <summary>
        /// Receives a state update of an invoked action.
        /// </summary>
        /// <param name="actionId">Action Id of the invoked action.</param>
        /// <param name="actionState">The state of the Action.</param>
        /// <param name="actionType">The type of the Action.</param>
        /// <param name="clientState"></param>
        public virtual void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
            // Does nothing here; derived items override it to track the state of their invoked
            // actions.
            return;
        }

        public override void CalculateSize()
        {
            // The minimum height is the span rows times the minimum field height, less one
            // vertical margin; for example 3 rows of 30 with a margin of 10 give 80.
            // Convert.ToUInt32 throws if the result is negative or out of range.
            MinHeight = Convert.ToUInt32((YSpanCount * LayoutRule.MinimumFieldHeight) - LayoutRule.ComplexItemVerticalMargin);
            // The maximum height scales the minimum height by the span multiplier, so it is zero
            // whenever the minimum height is zero.
            MaxHeight = Convert.ToUInt32(MinHeight * LayoutRule.MaximumSpanMultiplier);

            // The minimum width uses the nested-group column width and the maximum width uses the
            // canvas column width, both multiplied by the column span count.
            MinWidth = Convert.ToUInt32(XSpanCount) * Convert.ToUInt32(LayoutRule.MinimumGroupWithinGroupColumnWidthSpan);
            MaxWidth = Convert.ToUInt32(XSpanCount * LayoutRule.MinimumCanvasColumnWidthSpan);
        }

    }
}
