/*
 * Abstract base view model for one rendered item: it holds display flags and grid spans, derives
 * minimum and maximum sizes from a layout rule, unwraps service results, and passes error states
 * up to a parent callback. Most setters go through RaiseAndSetIfChanged. A change to XSpanCount or
 * YSpanCount queues a background CalculateSize, while setting LayoutRule recomputes sizes at once
 * under a lock. Errors reach a parent only after SetErrorNotificationCallback or ErrorCallback has
 * supplied one. Dispose drops the rule, resources, callback and error collections, after which
 * CalculateSize and GetErrorMessage do nothing useful.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;

    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Resources;
    using Velledex.Utilities.Common;
    using Velledex.Utilities.Common.ViewModels;

    public abstract partial class ItemViewModel : BaseViewModel, IItemViewModel, IItemErrorCallback, IErrorNotification
    {
        /// <summary>
        /// Guards only the LayoutRule getter and setter; every other field is read and written
        /// without a lock.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Starts as a fresh LayoutRule, so LayoutRule is non-null from construction until Dispose
        /// sets it to null.
        /// </summary>
        private ILayoutRule layoutRule = new LayoutRule();
        private ItemState state;
        private Status status;
        private bool isForBulkEdit;
        private bool isReadOnly;
        private ViewDataSource viewDataSource;
        private bool isWriteAsOnePopupAllowed;
        private ushort xSpanCount;
        private ushort ySpanCount;
        private uint minHeight;
        private uint minWidth;
        private uint maxHeight;
        private uint maxWidth;
        private bool isDisposed;
        private IResources resources;
        private ComplexItemActionState complexItemActionState;
        private ErrorState errorState;
        private IItemErrorCallback errorCallback;
        private Dictionary<IItemViewModel, ErrorState> errorMap;
        private IList<string> uniqueError;

        private object lockError = new object();

        public ItemState State
        {
            get
            {
                return this.state;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.State), ref this.state, value);
            }
        }

        public Status Status
        {
            get
            {
                return this.status;
            }

            // Plain assignment, unlike most setters here, so a change to Status raises no
            // property-change notification.
            set
            {
                this.status = value;
            }
        }

        public bool IsForBulkEdit
        {
            get
            {
                return this.isForBulkEdit;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.IsForBulkEdit), ref this.isForBulkEdit, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.IsReadOnly), ref this.isReadOnly, value);
            }
        }

        public ViewDataSource View
        {
            get
            {
                return this.viewDataSource;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.View), ref this.viewDataSource, value);
            }
        }

        public bool IsWriteAsOnePopupAllowed
        {
            get
            {
                return this.isWriteAsOnePopupAllowed;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.IsWriteAsOnePopupAllowed), ref this.isWriteAsOnePopupAllowed, value);
            }
        }

        public ushort XSpanCount
        {
            get
            {
                return this.xSpanCount;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.XSpanCount), ref this.xSpanCount, value);
            }
        }

        public ushort YSpanCount
        {
            get
            {
                return this.ySpanCount;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.YSpanCount), ref this.ySpanCount, value);
            }
        }

        public ILayoutRule LayoutRule
        {
            get
            {
                lock (lockObject)
                {
                    return layoutRule;
                }
            }

            set
            {
                lock (lockObject)
                {
                    // An equal rule returns early, so sizes are recomputed only when the rule
                    // really changes.
                    if (layoutRule.Equals(value))
                    {
                        return;
                    }

                    layoutRule = value;
                    // CalculateSize reads LayoutRule through the getter, which takes lockObject
                    // again on the same thread; C# monitors are re-entrant, so this does not
                    // deadlock.
                    this.CalculateSize();
                }
            }
        }

        public uint MinHeight
        {
            get
            {
                return this.minHeight;
            }

            // The size bounds have protected setters and raise no notification; CalculateSize or a
            // derived class writes them.
            protected set
            {
                this.minHeight = value;
            }
        }

        public uint MinWidth
        {
            get
            {
                return this.minWidth;
            }

            protected set
            {
                this.minWidth = value;
            }
        }

        public uint MaxHeight
        {
            get
            {
                return this.maxHeight;
            }

            protected set
            {
                this.maxHeight = value;
            }
        }

        public uint MaxWidth
        {
            get
            {
                return this.maxWidth;
            }

            protected set
            {
                this.maxWidth = value;
            }
        }

        protected ItemViewModel(ILogger logger)
            : base(logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // The span fields start at 0, so setting them to 1 counts as a change and goes through
            // RaiseAndSetIfChanged.
            this.State = ItemState.Uninitialized;
            this.XSpanCount = 1;
            this.YSpanCount = 1;
            this.Status = null;
            // GetErrorMessage looks up its text in this resource object.
            this.resources = new ErrorMessage();
            this.errorMap = new Dictionary<IItemViewModel, ErrorState>();

            this.UniqueError = new List<string>();
        }

        /// <summary>
        /// Returns result.Data whenever result is non-null, whether or not its status is
        /// successful; for example, a failed result carrying 5 still yields 5. Only a null result
        /// is logged and gives default(T). Any exception, such as a null Status on a non-null
        /// result, is logged at Information level and also gives default(T).
        /// </summary>
        protected T ExtractData<T>(SingleResult<T> result)
        {
            var data = default(T);

            try
            {
                if (result?.Status.IsSuccessful == true)
                {
                    data = result.Data;
                }
                else if (result != null)
                {
                    data = result.Data;
                }
                else
                {
                    var message = "[" + this.GetType().Name + "] Data: -- NULL";
                    Logger.Log(new LogEntry(message, TraceEventType.Information));
                    data = default(T);
                    return data;
                }
            }
            catch (Exception ex)
            {
                var message = $"[{GetType().Name}] Exception ExtractData: {ex}";
                Logger.Log(new LogEntry(message, TraceEventType.Information));
                data = default(T);
            }

            return data;
        }

        /// <summary>
        /// Unlike the overload above, only a successful result yields Data; a null or unsuccessful
        /// result yields defaultValue cast to T. The cast is an unboxing for value types, so T long
        /// with defaultValue the boxed int 0 throws InvalidCastException, which is caught and
        /// logged and gives 0L. A null defaultValue with a value-type T fails the same way.
        /// </summary>
        protected T ExtractData<T>(SingleResult<T> result, object defaultValue)
        {
            var data = default(T);

            try
            {
                if (result?.Status.IsSuccessful == true)
                {
                    data = (T)result.Data;
                }
                else if (result == null)
                {
                    string message = $"[{GetType().Name}] Data: -- NULL";
                    Logger.Log(new LogEntry(message, TraceEventType.Information));
                    data = (T)defaultValue;
                }
                else
                {
                    data = (T)defaultValue;
                }
            }
            catch (Exception ex)
            {
                var message = $"[{GetType().Name}] Exception ExtractData: {ex}";
                Logger.Log(new LogEntry(message, TraceEventType.Information));
                data = default(T);
            }

            return data;
        }

        /// <summary>
        /// With no rule, for example after Dispose, sizes stay as they are.
        /// </summary>
        public virtual void CalculateSize()
        {
            if (this.LayoutRule == null)
            {
                return;
            }

            // Example: YSpanCount 2 and MinimumFieldHeight 30 give MinHeight 60; a
            // MaximumSpanMultiplier of 1.5 then gives MaxHeight 90. MaxHeight is built from
            // MinHeight, so the order of these two lines matters. Convert.ToUInt32 throws
            // OverflowException on a negative or over-range product and rounds a fractional one to
            // the nearest whole number.
            this.MinHeight = Convert.ToUInt32(this.YSpanCount * this.LayoutRule.MinimumFieldHeight);
            this.MaxHeight = Convert.ToUInt32(this.MinHeight * this.LayoutRule.MaximumSpanMultiplier);
            this.MinWidth = Convert.ToUInt32(this.XSpanCount * this.LayoutRule.MinimumColumnWidthSpan);
            // MaxWidth comes from XSpanCount and the canvas column span directly, not from
            // MinWidth.
            this.MaxWidth = Convert.ToUInt32(this.XSpanCount * this.LayoutRule.MinimumCanvasColumnWidthSpan);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                this.errorCallback = null;
                this.layoutRule = null;
                this.resources = null;

                if (this.errorMap != null)
                {
                    this.errorMap.Clear();
                    this.errorMap = null;
                }

                // Goes through the UniqueError property, so clearing it raises a change
                // notification.
                if (this.UniqueError != null)
                {
                    this.UniqueError.Clear();
                    this.UniqueError = null;
                }
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// The first non-null callback wins: later calls are ignored while one is set, and a null
        /// argument is only logged as an error. The ErrorCallback setter, by contrast, replaces the
        /// callback unconditionally.
        /// </summary>
        public void SetErrorNotificationCallback(IItemErrorCallback cb)
        {
            if (this.errorCallback != null)
            {
                return;
            }

            if (cb == null)
            {
                Logger.Log(new LogEntry("parentErrorCallback is null!", TraceEventType.Error));
                return;
            }

            this.errorCallback = cb;
        }

        public ComplexItemActionState ComplexItemActionState
        {
            get
            {
                return this.complexItemActionState;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.ComplexItemActionState), ref this.complexItemActionState, value);
            }
        }

        public ErrorState ErrorState
        {
            get
            {
                return this.errorState;
            }

            protected set
            {
                this.RaiseAndSetIfChanged(nameof(this.ErrorState), ref this.errorState, value);
            }
        }

        public IItemErrorCallback ErrorCallback
        {
            get
            {
                return this.errorCallback;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.ErrorCallback), ref this.errorCallback, value);
            }
        }

        public IList<string> UniqueError
        {
            get
            {
                return this.uniqueError;
            }

            set
            {
                this.RaiseAndSetIfChanged(nameof(this.UniqueError), ref this.uniqueError, value);
            }
        }

        /// <summary>
        /// Empty by default; an item that acts as a parent overrides this to receive the error
        /// states its children send through SetErrorState.
        /// </summary>
        public virtual void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T source)
        {
        }

        /// <summary>
        /// With willNotify false, the state is stored but the parent is not notified.
        /// </summary>
        public virtual void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
            // With willNotify false, the state is stored even when unchanged and nothing reaches
            // the parent.
            if (willNotify == false)
            {
                this.ErrorState = errorState;
                return;
            }

            // An unchanged state sends nothing, so a parent hears about each transition only once.
            if (this.ErrorState == errorState)
            {
                return;
            }

            this.ErrorState = errorState;

            // Dispose nulls the callback, so a missing callback is expected after disposal and
            // stays silent; before disposal it is logged as a warning.
            if (ErrorCallback == null)
            {
                if (this.isDisposed == true)
                {
                    return;
                }

                Logger.Log(new LogEntry("ErrorCallback is null", new List<string> { "SetErrorState" }, TraceEventType.Warning));
                return;
            }

            // The parent receives a one-element list and this item as the source.
            ErrorCallback.OnErrorNotify(new List<ErrorState>() { errorState }, this);
        }

        public string GetErrorMessage(ErrorState errorState)
        {
            var message = string.Empty;

            if (this.resources != null)
            {
                // The resource key is the enum member's name as produced by ToString; without
                // resources, such as after Dispose, an empty string is returned.
                message = this.resources.GetString(errorState.ToString());
            }

            return message;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Span changes recompute sizes as queued background work with an empty completion
            // handler, so MinHeight and the other bounds may still hold old values when the span
            // setter returns.
            if (propertyName == nameof(XSpanCount) || propertyName == nameof(YSpanCount))
            {
                this.QueueWork(null, new Action<DoWorkEventArgs>(args =>
                {
                    CalculateSize();
                }), new Action<RunWorkerCompletedEventArgs>(args => { }));
            }
        }
    }
}
