/*
 * Defines the page-level compare view model, which adds selection, bulk-edit, read-only and scroll
 * flags to the shared container compare behavior. The constructor starts the page unselected and
 * Uninitialized. Selecting it later runs LoadPageAsync, which delegates to the base
 * InitializeDataAsync. Disposal starts ReleaseResourcesAsync on the thread pool to unsubscribe and
 * clear UniqueError.
 */
#region

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceScreens.Common;
using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.Utilities.Common;

#endregion

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    public class PageContainerCompareViewModel : ContainerCompareViewModel, IPageContainerViewModel
    {
        private bool _isSelected;
        private bool _isForBulkEdit;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Loading starts only when the page becomes selected while still in the Uninitialized
                // state. It runs on a dedicated long-running thread, and the returned task is not
                // kept or awaited here.
                if (_isSelected && ItemState.Uninitialized == State)
                    Task.Factory.StartNew<Task>(LoadPageAsync, TaskCreationOptions.LongRunning);
            }
        }

        public bool IsForBulkEdit
        {
            get { return _isForBulkEdit; }
            set { _isForBulkEdit = value; }
        }

        private bool _isPageScrollEnabled;
        public bool IsPageScrollEnabled
        {
            get { return _isPageScrollEnabled; }
            // Unlike the other plain setters here, this one goes through RaiseAndSetIfChanged, so
            // bindings are notified only when the value actually differs.
            set { RaiseAndSetIfChanged(nameof(IsPageScrollEnabled), ref _isPageScrollEnabled, value); }
        }

        private Task _initializePageTask;

        public Task InitializePageTask
        {
            get { return _initializePageTask; }
            private set { _initializePageTask = value; }
        }

        public PageContainerCompareViewModel(UidModelInfo leftUidModelInfo, ViewModelInfo rightUidModelInfo,
            IContainerCompareViewModelFactory compareViewModelFactory, IParameterCompareViewModelFactory parameterCompareViewModelFactory,
            IUidModelWrapperFactory uidModelWrapperFactory,
            ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, ILogger logger,
            ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider)
            : base(leftUidModelInfo, rightUidModelInfo, compareViewModelFactory, parameterCompareViewModelFactory,
                uidModelWrapperFactory,
                compareItemEqualityChangeNotification, logger, compareRendererBehavior, parameterLabelProvider)
        {
            IsNotificationHidden = true;
            IsLoadingIndicatorDisabled = false;
            IsModified = false;
            // Assigning false here does not start a load, because the setter only loads when the
            // value is true.
            IsSelected = false;
            // Uninitialized is what lets a later selection start loading. Any other state makes
            // selecting the page a plain flag change.
            State = ItemState.Uninitialized;
            IsPageScrollEnabled = true;
        }

        #region IDisposable

        private bool _isDisposed;

        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls no-ops, so resource release is started at
            // most once.
            if (_isDisposed) return;
            // The release task is not awaited, so Dispose and base.Dispose can return before
            // unsubscription completes.
            if (disposing) Task.Run(() => ReleaseResourcesAsync()).ConfigureAwait(false);
            _isDisposed = true;
            base.Dispose(disposing);
        }

        #endregion

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        private Status _status;
        public Status Status
        {
            get { return _status; }
            private set { _status = value; }
        }

        private ViewDataSource _view;
        public ViewDataSource View
        { 
            get { return _view; }
            set { _view = value; }
        }

        private bool _isWriteAsOnePopupAllowed;
        public bool IsWriteAsOnePopupAllowed
        {
            get { return _isWriteAsOnePopupAllowed; }
            set { _isWriteAsOnePopupAllowed = value; }
        }

        public void UpdatePageXSpan(ushort updatedXSpan)
        {
            // The ushort value is stored directly as the page's horizontal span count without
            // range checks.
            XSpanCount = updatedXSpan;
        }

        /// <summary>
        /// Explicit interface members forward to the inherited State and LayoutRule, so callers
        /// holding IItemViewModel see the same values as the base class.
        /// </summary>
        ItemState IItemViewModel.State
        {
            get { return State; }
            set { State = value; }
        }

        ILayoutRule IItemViewModel.LayoutRule
        {
            get { return LayoutRule; }
            set { LayoutRule = value;}
        }

        /// <summary>
        /// Because this returns a Task, StartNew&lt;Task&gt; in the IsSelected setter yields a
        /// Task&lt;Task&gt;. The outer task completes once this method returns its task, not when
        /// initialization finishes.
        /// </summary>
        private async Task LoadPageAsync()
        {
            await InitializeDataAsync();
        }

        private async Task ReleaseResourcesAsync()
        {
            // Unsubscribing runs before UniqueError is cleared. The null-conditional call skips
            // clearing when UniqueError is null.
            await UnsubscribeAsync();
            UniqueError?.Clear();
        }
    }
}
