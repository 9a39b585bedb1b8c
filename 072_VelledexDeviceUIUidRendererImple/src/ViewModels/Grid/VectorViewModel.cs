/*
 * Wraps a vector element of a user-interface definition as a grid view model. The constructor
 * requires an IUidVector, reads its heading and builds one child view model per value: nested
 * elements go through the main factory, and plain values become StringLiteralViewModel instances.
 * The lifecycle runs InitializeDataAsync first, which moves State from Uninitialized through
 * Initializing to ReadyForSubscription while wiring the change callback into children and awaiting
 * their initialization. InitiateSubscriptionAsync then subscribes the children, unless the view is
 * offline, and sets State to Ready. Notify takes edit reports from children and passes changes of
 * IsModified upward.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Grid
{
    public class VectorViewModel : ItemViewModel, IVectorViewModel, IItemViewModel, IDisposable, IParameterChangeNotification, IItemViewModelDataInitialization, ISubscribable, IDynamicItem, IParameterValueChangeNotificationCallback
    {
        #region Private Members

        /// <summary>
        /// Guards the State check-and-set in InitializeDataAsync and every walk over ValueList in
        /// SetSubWindowLaunchNotificationCallback, RefreshState, ResetFlags and Dispose; the
        /// subscribe and unsubscribe paths do not take it.
        /// </summary>
        private readonly object _lockObject = new object();

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Copied into each IParameterChangeNotification child when data initialization starts, so
        /// it must be set before InitializeDataAsync runs; Notify also uses it to report this
        /// vector's modified changes, and Dispose clears it.
        /// </summary>
        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback
        {
            get;
            set;
        }

        public IDataPointParameterValueChangedCallback DataPointParameterValueChangedCallback
        {
            get;
            set;
        }
        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Builds the child list eagerly, so an exception from reading the vector's values is
        /// logged and then escapes the constructor.
        /// </summary>
        public VectorViewModel(IUidBase uid, ILogger logger, OrientationEnum gridOrientation)
            : base(logger)
        {
            if (!(uid is IUidVector))
            {
                throw new ArgumentException("uid is not of type IUidVector!");
            }

            // Starting at Uninitialized lets the first InitializeDataAsync call claim the
            // initialization work.
            State = ItemState.Uninitialized;
            mUidVector = (IUidVector)uid;
            ContainedInOrientation = gridOrientation;
            this.Heading = this.ExtractData<string>(mUidVector.GetHeading());

            // Children copy IsReadOnly and View as they stand during construction;
            // SetSubWindowLaunchNotificationCallback and GetDataInitializeTasks apply these values
            // again later.
            PopulateValueList(logger);
        }

        /// <summary>
        /// Walks a snapshot of the vector's values and turns each one into a child view model,
        /// keeping the original order and leaving out null values and failed creations.
        /// </summary>
        private void PopulateValueList(ILogger logger)
        {
            ObservableCollection<object> valueList = new ObservableCollection<object>();
            try
            {
                // The cast throws InvalidCastException if GetValueList returns something other
                // than ResultList<object>; the catch below logs it and rethrows it.
                foreach (var returnedItem in ((ResultList<object>)mUidVector.GetValueList()).ItemsList.ToList())
                {
                    //***************************************************************************************
                    // Note: This is a work-around to address the fact that we cannot reliably distinguish a
                    // UidString from a UidString vector.  When we recursively construct the item, the item
                    // will be UidString when the original element is a UidString vector.  This means that
                    // we cannot create the desired instance of the vector's ValueItem.
                    // To avoid treating the feeder.id attribute as an UidString, we
                    // must catch the UidString and create a StringLiteralViewModel. Constructing
                    // a StringLiteralViewModel as a sub-element of a ComplexVectorViewModel, which is
                    // the more likely filter input vector configuration, should have a less of an impact
                    // than treating a feeder.id attribute as an UidString in the manner that follows:
                    // <userInterfaceDefinition>
                    //  <attribute name="feeder">
                    //   <attribute name="id">15</attribute>
                    //  </attribute>
                    // </userInterfaceDefinition>
                    //***************************************************************************************
                    object value = this.ExtractData<object>(returnedItem);
                    // Null values are skipped with no placeholder, so ValueList can hold fewer
                    // items than the vector.
                    if (value == null)
                    {
                        continue;
                    }

                    object viewModelItem = null;
                    // Nested elements become full view models that inherit this vector's read-only
                    // flag and data source.
                    if (value is IUidBase)
                    {
                        viewModelItem = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(value as IUidBase);
                        // The factory may return null for an element it cannot handle; such values
                        // are not added, and a warning is logged below.
                        if (viewModelItem != null)
                        {
                            (viewModelItem as IItemViewModel).IsReadOnly = IsReadOnly;
                            (viewModelItem as IItemViewModel).View = this.View;
                            // This is used to populate the elements of a VECTOR<VECTOR<STRING>>, which at this time of Writing is only used for hart client tools.
                            if (viewModelItem is IParameterViewModel)
                            {
                                ((IParameterViewModel)viewModelItem).IsForGrid = true;
                            }
                        }
                    }
                    else
                    {
                        // Any non-element value is shown as its ToString text; for example, the
                        // integer 15 becomes a literal showing "15".
                        viewModelItem = new StringLiteralViewModel(value.ToString(), logger);
                    }

                    if (viewModelItem != null)
                    {
                        valueList.Add(viewModelItem);
                    }
                    else
                    {
                        this.Logger.Log(new LogEntry($"ValueItem is null!", System.Diagnostics.TraceEventType.Warning));
                    }
                }

                // Assigned only after the whole loop succeeds, so if any value throws, mValueList
                // stays null.
                ValueList = valueList;
            }
            catch (Exception e)
            {
                this.Logger.Log(new LogEntry(string.Format("An excepation occurred while getting the Value List! \nException: \n{0}", e), System.Diagnostics.TraceEventType.Error));
                throw;
            }
        }

        /// <summary>
        /// Unlike IsModified, the setter raises no change notification, so replacing the collection
        /// does not notify bindings.
        /// </summary>
        public ObservableCollection<object> ValueList
        {
            get
            {
                return this.mValueList;
            }
            set
            {
                this.mValueList = value;
            }
        }

        public string Heading
        {
            get
            {
                return this.mHeading;
            }
            set
            {
                this.mHeading = value;
            }
        }

        /// <summary>
        /// The orientation of the enclosing grid, as given to the constructor.
        /// </summary>
        public OrientationEnum ContainedInOrientation
        {
            get
            {
                return this.mContainedInOrientation;
            }
            set
            {
                this.mContainedInOrientation = value;
            }
        }

        /// <summary>
        /// Changed by Notify; RaiseAndSetIfChanged is used so that bindings see each change.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return this.mIsModified;
            }
            set
            {
                RaiseAndSetIfChanged(ref this.mIsModified, value);
            }
        }

        #endregion

        #region Implementation of IVectorViewModel

        /// <summary>
        /// Pushes View and IsReadOnly onto every IItemViewModel child and hands the launch callback
        /// to sub-window children; nothing happens once ValueList is null, as it is after Dispose.
        /// </summary>
        public void SetSubWindowLaunchNotificationCallback(ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback)
        {
            lock (_lockObject)
            {
                if (ValueList == null)
                {
                    return;
                }

                foreach (var element in ValueList.ToList())
                {
                    if (element is IItemViewModel)
                    {
                        (element as IItemViewModel).View = this.View;
                        (element as IItemViewModel).IsReadOnly = IsReadOnly;
                        if (element is ISubWindowViewModel)
                        {
                            (element as ISubWindowViewModel).SubWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
                        }
                    }
                }
            }
        }
        
        #endregion

        #region Implementation of IItemViewModelDataInitialization

        /// <summary>
        /// Only the call that finds State at Uninitialized does the work; calls made during or
        /// after initialization return success at once, even if the first call has not finished.
        /// Success is returned whatever the children report.
        /// </summary>
        public async Task<Status> InitializeDataAsync()
        {
            bool isInitializationRequired = false;
            lock (_lockObject)
            {
                if (this.State == ItemState.Uninitialized)
                {
                    this.State = ItemState.Initializing;
                    isInitializationRequired = true;
                }
            }

            if (isInitializationRequired)
            {
                // The lock is released before awaiting, since C# does not allow await inside a
                // lock block; State stays Initializing until every child task completes.
                Status[] results = await Task.WhenAll(GetDataInitializeTasks());
                this.State = ItemState.ReadyForSubscription;
            }

            return new Status(null, StatusType.Success, true);
        }

        /// <summary>
        /// Gives each child the change callback before starting its initialization, so callbacks
        /// raised during initialization reach this vector's listener; the foreach cast throws if an
        /// element is not an IItemViewModel.
        /// </summary>
        private List<Task<Status>> GetDataInitializeTasks()
        {
            List<Task<Status>> tasks = new List<Task<Status>>();
            foreach (IItemViewModel item in this.ValueList.ToList())
            {
                if (item is IParameterChangeNotification)
                {
                    (item as IParameterChangeNotification).ParameterChangeNotificationCallback = this.ParameterChangeNotificationCallback;
                }

                if (item is IItemViewModelDataInitialization)
                {
                    item.IsReadOnly = this.IsReadOnly;
                    tasks.Add((item as IItemViewModelDataInitialization).InitializeDataAsync());
                }
            }

            return tasks;
        }
                
        #endregion

        #region Implementation of ISubscribable

        /// <summary>
        /// When offline, an empty list is returned and State is left unchanged, so
        /// InitiateSubscriptionAsync goes straight to Ready without any child work.
        /// </summary>
        private List<Task<Status>> GetSubscriptionTasks()
        {
            var tasks = new List<Task<Status>>();

            if (this.View == ViewDataSource.Offline)
            {
                return tasks;
            }

            // Set synchronously, before any child subscription starts.
            this.State = ItemState.Subscribing;

            foreach (IItemViewModel item in this.ValueList.ToList())
            {
                if (item is ISubscribable)
                {
                    tasks.Add((item as ISubscribable).InitiateSubscriptionAsync());
                }
            }

            return tasks;
        }

        /// <summary>
        /// Subscribes all children in parallel; with no tasks, Task.WhenAll completes at once, and
        /// success is returned whatever the children report.
        /// </summary>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            var results = await Task.WhenAll(GetSubscriptionTasks());
            this.State = ItemState.Ready;
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>
        /// Offline returns success at once; otherwise State is set to Subscribing, every
        /// ISubscribable child unsubscribes in parallel, and success is returned without checking
        /// their statuses.
        /// </summary>
        public async Task<Status> UnsubscribeAsync()
        {
            var tasks = new List<Task<Status>>();

            if (this.View == ViewDataSource.Offline)
            {
                return new Status(null, StatusType.Success, true);
            }

            this.State = ItemState.Subscribing;

            foreach (IItemViewModel item in this.ValueList.ToList())
            {
                if (item is ISubscribable)
                {
                    tasks.Add((item as ISubscribable).UnsubscribeAsync());
                }
            }

            var results = await Task.WhenAll(tasks);
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>
        /// Forwards to each IDynamicItem child under the lock; this does nothing when ValueList is
        /// null.
        /// </summary>
        public void RefreshState()
        {
            lock (_lockObject)
            {
                if (ValueList != null)
                {
                    foreach (var element in ValueList.ToList())
                    {
                        if (element is IDynamicItem)
                        {
                            (element as IDynamicItem).RefreshState();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same traversal as RefreshState, but forwards ResetFlags to each child.
        /// </summary>
        public void ResetFlags()
        {
            lock (_lockObject)
            {
                if (ValueList != null)
                {
                    foreach (var element in ValueList.ToList())
                    {
                        if (element is IDynamicItem)
                        {
                            (element as IDynamicItem).ResetFlags();
                        }
                    }
                }
            }
        }
        #endregion Implementation of ISubscribable

        #region Implementation of IDisposable

        /// <summary>
        /// A second call returns at once; the first call with disposing true disposes every child
        /// under the lock and then drops the references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mIsDisposed)
            {
                return;
            }

            if (disposing)
            {
                lock (_lockObject)
                {
                    foreach (var element in ValueList.ToList())
                    {
                        (element as IDisposable).Dispose();
                    }

                    // Clear raises a Reset notification on the ObservableCollection before the
                    // reference is dropped; setting it to null makes the later guarded walks do
                    // nothing.
                    ValueList.Clear();
                    ValueList = null;
                }

                // Releases the vector and the upward callback so this object no longer holds them.
                mUidVector = null;
                ParameterChangeNotificationCallback = null;
            }

            // Set the dispose flag to true
            mIsDisposed = true;
            // Call base class implementation.
            base.Dispose(disposing);
        }

        #endregion Implementation of IDisposable

        #region Implementation of IParameterValueChangeNotificationCallback

        /// <summary>
        /// Only changes are forwarded. Traced: IsModified false and a child reports true, so it
        /// becomes true and (child, true) is passed on; a second true report matches neither branch
        /// and is dropped; a later false report sets IsModified to false and passes (child, false).
        /// The non-short-circuit &amp; gives the same result here because both operands are bool.
        /// </summary>
        public void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress)
        {
            // *************************************************************************************************************
            // If the parameter view model is part of a vector, then it cannot transition to edit - in progress on its own.
            // This function is called by the parameter view model then, and does the transition to edit - in progress, if necessary.
            // It also sets the item as been modified.
            // *************************************************************************************************************
            if (!this.IsModified & isEditInProgress)
            {
                this.IsModified = true;
                // With no callback set, IsModified is still updated; only the upward report is
                // skipped.
                if (ParameterChangeNotificationCallback == null)
                {
                    return;
                }

                ParameterChangeNotificationCallback.Notify(parameterViewModel, this.IsModified);
            }
            else if (this.IsModified && !isEditInProgress)
            {
                this.IsModified = false;
                if (ParameterChangeNotificationCallback == null)
                {
                    return;
                }

                ParameterChangeNotificationCallback.Notify(parameterViewModel, this.IsModified);
            }
        }

        #endregion Implementation of IParameterValueChangeNotificationCallback

        #region Private Properties
        #endregion Private Properties

        #region Private Data Members

        private IUidVector mUidVector;

        private ObservableCollection<object> mValueList;

        private string mHeading;

        /// <summary>
        /// Has no access modifier, which makes it private by C# default.
        /// </summary>
        OrientationEnum mContainedInOrientation;

        private bool mIsModified;

        private bool mIsDisposed;
        #endregion
    }
}
