/*
 * Holds the compare-side state of a tab control: a list of page view models, the selected page and
 * index, and several flags the view binds to. Selecting a page moves the IsSelected flag from the
 * old page to the new one and copies that page's scroll state into IsPageScrollEnabled. State
 * refreshes, flag resets and XSpan updates are passed on to each page, iterating over a copy of
 * Pages so changes to the list during the loop do not disturb it. Comparison and data
 * initialisation are answered here with OK results and are not passed to the pages.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    public class TabControlViewModel : ContainerCompareViewModel, ITabControlViewModel
    {
        /// <summary>
        /// Starts as an empty list, so the page loops see nothing until Pages is set; the setter
        /// can still assign null, which RefreshState and ResetFlags check for.
        /// </summary>
        private List<IPageContainerViewModel> _pages = new List<IPageContainerViewModel>();
        /// <summary>
        /// Taken only in UpdatePagesXSpanAsync while copying Pages.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Set once Dispose has run, so a later Dispose call returns early without scheduling child
        /// disposal again or calling the base a second time.
        /// </summary>
        private bool _isDisposed;

        public TabControlViewModel(UidModelInfo leftUidModelInfo, ViewModelInfo rightUidModelInfo, IContainerCompareViewModelFactory compareViewModelFactory, IParameterCompareViewModelFactory parameterCompareViewModelFactory, IUidModelWrapperFactory uidModelWrapperFactory, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, ILogger logger, ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider) : base(leftUidModelInfo, rightUidModelInfo, compareViewModelFactory, parameterCompareViewModelFactory, uidModelWrapperFactory, compareItemEqualityChangeNotification, logger, compareRendererBehavior, parameterLabelProvider)
        {
            // Compare mode is on from construction.
            IsCompare = true;
        }

        public List<IPageContainerViewModel> Pages
        {
            get { return _pages; }
            set
            {
                _pages = value;
                // Notifies on every assignment, even when the same list is set again.
                OnPropertyChanged(nameof(Pages));
            }
        }

        /// <summary>
        /// Backing field for SelectedIndex; neither the SelectedIndex setter nor the SelectedPage
        /// setter updates the other's field.
        /// </summary>
        private int _selectList;

        private IPageContainerViewModel _selectedPage;

        private bool _isForBulkEdit;

        public bool IsForBulkEdit
        {
            get
            {
                return _isForBulkEdit;
            }
            set
            {
                _isForBulkEdit = value;
                OnPropertyChanged(nameof(IsForBulkEdit));
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectList;
            }
            set
            {
                _selectList = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        public IPageContainerViewModel SelectedPage
        {
            get
            {
                return _selectedPage;
            }
            // The previous page is deselected before the field changes, so of the pages set here
            // only the current one keeps IsSelected true; assigning null just clears the old page.
            // After the notification the page is cast to IPageLayout, so every page assigned here
            // must implement that interface or the cast throws InvalidCastException. When null is
            // assigned, IsPageScrollEnabled keeps its last value.
            set
            {
                if (_selectedPage != null)
                {
                    _selectedPage.IsSelected = false;
                }

                _selectedPage = value;

                if (_selectedPage != null)
                {
                    _selectedPage.IsSelected = true;
                }

                OnPropertyChanged(nameof(SelectedPage));

                if (_selectedPage != null)
                {
                    IsPageScrollEnabled = ((IPageLayout)_selectedPage).IsPageScrollEnabled;
                }
            }
        }

        /// <summary>
        /// Used to Enable the Tab Header Buttons if their is a Page is scrolling.
        /// Once a page reachs the Top/Bottom of scroll view Page custom control 
        /// will raise the notifcation to change the Tab Control to Invalidate and
        /// recalculate the scroll state this will make sure the Button state will updatefine  
        /// if the page already scrolled to top/down and there is nore scroll in this direction
        /// buttons will be disabled.
        /// </summary>
        private bool _scrolling;

        public bool IsPageScrollEnabled
        {
            get
            {
                return _scrolling;
            }
            set
            {
                RaiseAndSetIfChanged(nameof(IsPageScrollEnabled), ref _scrolling, value);
            }
        }

        /// <summary>
        /// When switching between Compare Values toggle we should be able to identify from the
        /// view to have Compare Value view toggle in case Bulk Paramter.
        /// </summary>
        private bool _isCompare;

        public bool IsCompare
        {
            get
            {
                return _isCompare;
            }
            set
            {
                RaiseAndSetIfChanged(nameof(IsCompare), ref _isCompare, value);
            }
        }

        private Status _status;

        public Status Status
        {
            get
            {
                return _status;
            }
            // Only this class can change Status; Dispose sets it to null.
            private set
            {
                _status = value;
            }
        }

        private bool _isReadOnly;

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
            }
        }

        private ViewDataSource _viewSource;

        public ViewDataSource View
        {
            get
            {
                return _viewSource;
            }
            set
            {
                _viewSource = value;
            }
        }

        private bool _isWriteAsOnePopupAllowed;

        public bool IsWriteAsOnePopupAllowed
        {
            get
            {
                return _isWriteAsOnePopupAllowed;
            }
            set
            {
                _isWriteAsOnePopupAllowed = value;
            }
        }

        /// <summary>
        /// Overriding From the Page Container 
        /// Method not supported for Tab Control.
        /// </summary>
        public override async Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync(IEnumerable<ICompareViewModel> itemCollection)
        {
            // Ignores itemCollection and always reports an OK status with an equality result of
            // true and an empty item list.
            return new CompareSingleResult<ICompareEqualityResult>(new Status(StatusType.OK), new Velledex.DeviceUI.Compare.Common.Data.CompareEqualityResult(true, new List<ICompareViewModel>()));
        }

        public override async Task<Status> InitializeDataAsync()
        {

            // Nothing is loaded here; the caller always gets an OK status.
            return new Status(StatusType.OK);
        }

        public override void RefreshState()
        {
            // The base state is refreshed first, then each page that implements IDynamicItem;
            // other pages are skipped.
            base.RefreshState();

            if (this.Pages == null)
            {
                return;
            }

            foreach (var item in this.Pages.ToList())
            {
                if (item is IDynamicItem dynamicItem)
                {
                    dynamicItem.RefreshState();
                }
            }
        }

        public override void ResetFlags()
        {
            // Same order as RefreshState: base flags first, then each IDynamicItem page.
            base.ResetFlags();

            if (this.Pages == null)
            {
                return;
            }

            foreach (var item in this.Pages.ToList())
            {
                if (item is IDynamicItem dynamicItem)
                {
                    dynamicItem.ResetFlags();
                }
            }
        }

        public Task AddPagesAsync(IEnumerable<ILayoutItem> pages)
        {
            return Task.CompletedTask;
        }

        public Task UpdatePagesXSpanAsync(ushort updatedXSpan)
        {
            List<IPageContainerViewModel> pageCollection;
            // Pages is copied under the lock and the pages are updated outside it, so
            // UpdatePageXSpan calls run without holding the lock. Example: with three pages and
            // updatedXSpan 4, each page gets UpdatePageXSpan(4) and then XSpanCount becomes 4.
            lock (_lockObj)
            {
                pageCollection = Pages.ToList();
            }

            foreach (var item in pageCollection.ToList())
            {
                item.UpdatePageXSpan(updatedXSpan);
            }

            // Assigned after the loop, so XSpanCount changes only if every page update returned
            // without an exception.
            XSpanCount = updatedXSpan;

            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {

                // Child disposal is started on the thread pool and not awaited, so Dispose
                // continues and returns before DisposeChildren completes; Status is cleared right
                // after scheduling.
                Task.Run(async () => await this.DisposeChildren()).ConfigureAwait(false);

                Status = null;
            }

            _isDisposed = true;

            // The base Dispose runs after the flag is set, on both the disposing and non-disposing
            // paths.
            base.Dispose(disposing);
        }

        #region IItemViewModel methods interface implementation

        /// <summary>
        /// Explicit interface members pass State and LayoutRule through to the inherited
        /// properties, so callers using IItemViewModel read and write the same values.
        /// </summary>
        ItemState IItemViewModel.State
        {
            get
            {
                return State;
            }
            set
            {
                State = value;
            }
        }

        ILayoutRule IItemViewModel.LayoutRule
        {
            get
            {
                return LayoutRule;
            }
            set
            {
                LayoutRule = value;
            }
        }

        #endregion IItemViewModel methods interface implementation
    }
}
