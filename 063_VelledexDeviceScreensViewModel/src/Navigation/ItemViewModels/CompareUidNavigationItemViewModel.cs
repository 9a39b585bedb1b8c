/*
 * Navigation tree item that shows a set of UID layouts in the compare layout format. It holds a
 * non-empty layout list and exposes its first entry as the UID node. When it is selected, it tells
 * the Shell to refresh the selected UID and publishes a navigation change to EditDevice.
 * Initialization does not build children: it only reports whether any existing child can be
 * selected. SetSelectedMenuAsync logs the children of the root item and then leaves the actual
 * selection to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    public class CompareUidNavigationItemViewModel : NavigationItemViewModel, ICompareRendererLayout
    {
        /// <summary>
        /// After the constructor runs, this list always holds at least two entries, because a
        /// single layout is added twice: passing [A] gives [A, A].
        /// </summary>
        private List<IUidLayout> _uidLayoutCollection = new List<IUidLayout>();
        /// <summary>
        /// Set once to the first layout passed in; GetUidNode returns it.
        /// </summary>
        private readonly IUidLayout _uid;
        private readonly IUidItemListProvider _uidItemListProvider;
        private readonly ICompareNavigationItemViewModelFactory _compareNavigationItemViewModelFactory;
        private string _blockTypeIndexInfo;
        /// <summary>
        /// Not null-checked, although SendRefreshRendererAsync calls GetEvent on it.
        /// </summary>
        private readonly Velledex.Utilities.Common.Interfaces.IEventAggregator _eventAggregator;
        private bool _isUnimplementedView;
        /// <summary>
        /// Each instance gets its own new Guid, so two items with the same path still have
        /// different values.
        /// </summary>
        private readonly System.Guid _navigationMenuGuid;

        /// <summary>
        /// The constructor sets this to false, and nothing in this class sets it again.
        /// </summary>
        public bool IsUnimplementedView { get=>_isUnimplementedView; private set => _isUnimplementedView = value; }

        public string BlockTypeIndexInfo
        {
            get => _blockTypeIndexInfo;
            // The setter has no equality check, so it raises PropertyChanged on every assignment,
            // even when the value is unchanged.
            set
            {
                _blockTypeIndexInfo = value;
                OnPropertyChanged(nameof(BlockTypeIndexInfo));
            }
        }

        public System.Guid NavigationMenuGuid => _navigationMenuGuid;

        public CompareUidNavigationItemViewModel(string label, string navigationItemPath, string blockTypeIndexInfo, IEnumerable<IUidLayout> uidLayoutCollection, IUidItemListProvider uidItemListProvider, ICompareNavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, INavigationMenuItemListBuilder navigationMenuItemListBuilder, string help, Velledex.Utilities.Common.Interfaces.IEventAggregator eventAggregator)
          : base(label, navigationItemPath, logger, errorHandler,messenger, saveCancelServices, nodeModelHandler, navigationMenuItemListBuilder, help)
        {
            // Both checks run before the list is filled, so the First call below can never fail on
            // an empty sequence.
            if (uidLayoutCollection == null) throw new System.ArgumentNullException(nameof(uidLayoutCollection));
            if (!uidLayoutCollection.Any()) throw new System.ArgumentException("uidLayoutCollection does not contain any IUidLayout items!");
            _eventAggregator = eventAggregator;
            _blockTypeIndexInfo = blockTypeIndexInfo;
            _uidLayoutCollection.AddRange(uidLayoutCollection);
            _uid = _uidLayoutCollection.First();
            _uidItemListProvider = uidItemListProvider ?? throw new System.ArgumentNullException(nameof(uidItemListProvider));
            _compareNavigationItemViewModelFactory = navigationItemViewModelFactory ?? throw new System.ArgumentNullException(nameof(navigationItemViewModelFactory));
            _navigationMenuGuid = System.Guid.NewGuid();
            // When exactly one layout is given, it is added again. The same object then fills both
            // entries.
            if (_uidLayoutCollection.Count() == 1)
            {
                var firstUidLayoutCollection = _uidLayoutCollection.FirstOrDefault();
                _uidLayoutCollection.Add(firstUidLayoutCollection);
            }
            IsUnimplementedView = false;
            // Because this is true, SelectFirstSelectableMenu takes its self-select branch and
            // does not descend into children.
            CanBeSelected = true;
        }


        /// <summary>
        /// Gets the label of the root menu this item belongs to: the first part of its navigation item path.
        /// </summary>
        private string RootMenuLabel
        {
            // Takes the first backslash-separated segment: "Root\\A\\B" gives "Root". A path with
            // no backslash returns the whole path.
            get { return this.NavigationItemPath.Split('\\')[0]; }
        }

        public override async Task<Status> InitializeItemsAsync()
        {
            return await CreateUidMenuItemAsync();
        }

        /// <summary>
        /// Contains no await, so it finishes synchronously. It returns Success with this item as
        /// the source as soon as one child can be selected. An empty or all-unselectable list gives
        /// Fail "No uids.", and a null Children list gives an Exception status.
        /// </summary>
        private async Task<Status> CreateUidMenuItemAsync()
        {
            Status result;
            if (Children != null)
            {

                foreach (var child in Children)
                {
                    if (child.CanBeSelected)
                    {
                        result = new Status(this, StatusType.Success);
                        return result;
                    }
                }

                result = new Status("No uids.", StatusType.Fail, false);
            }
            else
            {
                result = new Status(new System.InvalidOperationException($"{nameof(Children)} == null."), StatusType.Exception, false);
            }
            return result;
        }

        protected override async Task SendRefreshRendererAsync()
        {
            // Does nothing unless all three hold. This keeps unselected or unselectable items from
            // driving the renderer.
            if (IsSelected && CanBeSelected && Messenger != null)
            {
                await Messenger.Send(MessengerName.Shell, MessageType.RefreshSelectedUid, this);
                // Published only after the Shell message has been awaited, so subscribers see the
                // change after the refresh request has been sent.
                _eventAggregator.GetEvent<NavigationSelectionChangedEvent>().Publish(Interfaces.DeviceMenu.EditDevice);
            }
        }

        /// <summary>
        /// Select the first child item.
        /// </summary>
        /// <returns>true if the method was able to find a selectable item.</returns>
        public override bool SelectFirstSelectableMenu()
        {
            bool isNavigationalItemSuccessfullySelected = false;
            int childCount;
            // A selectable item selects itself and reports success without looking at its
            // children.
            if (CanBeSelected)
            {
                IsSelected = true;
                isNavigationalItemSuccessfullySelected = true;
            }
            else
            {
                IsExpanded = true;
                if (Children == null || Children.Count <= 0)
                {
                    // Initialization is started without being awaited, and the method then retries
                    // on this same item if Children is non-null.
                    InitializeItemsAsync();
                    if (Children != null)
                    {
                        isNavigationalItemSuccessfullySelected = SelectFirstSelectableMenu();
                    }
                }
                else
                {
                    // Only the first child is tried; any later children are not consulted when it
                    // fails.
                    isNavigationalItemSuccessfullySelected = Children.First().SelectFirstSelectableMenu();
                }
            }
            // A null Children list is logged as a count of 0.
            childCount = Children?.Count ?? 0;
            Logger.Log(new NavigationControlLogEntry($"Navigation Item \"{NavigationItemPath}\" do the SelectFirstSelectableMenu()" +
            $"\nCanBeSelected: {CanBeSelected} " +
            $"\nIsExpanded: {IsExpanded} " +
            $"\nChildCount: {childCount}" +
            $"\nIs NavigationalItem Successfully Selected: {isNavigationalItemSuccessfullySelected}",
            new List<string>() { $"NavigationalItem : \"{NavigationItemPath}\"", "Compare" }));
            return isNavigationalItemSuccessfullySelected;
        }


        public override async Task<bool> SetSelectedMenuAsync(string navigationItemPath)
        {
            // The diagnostic dump runs only for the root item, whose label equals the first
            // segment of its own path.
            if (Label == RootMenuLabel)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                {
                    int index = 0;
                    const string entryPrefix = "//";
                    foreach (var child in Children.ToList())
                    {
                        ++index;
                        sb.Append(string.Format("{0}Index: {1}:", entryPrefix, index));
                        {
                            sb.Append(string.Format("Kind: {0}|Path:{1}", child.NavigationItemKind, child.NavigationItemPath));
                        }
                        // Each child adds an entry such as "//Index: 1:Kind:
                        // K|Path:P==True\n---\n". True marks the child whose path matches the
                        // requested one.
                        sb.Append(string.Format("=={0}\n---\n", navigationItemPath == child.NavigationItemPath ? "True" : "False"));
                    }
                }
                Logger.Log(new NavigationControlLogEntry(string.Format(
                    "Find for navigationItemPath={0}\n" +
                    sb.ToString(), navigationItemPath)));
            }
            // Whether the selection succeeds is decided by the base class for every item, root or
            // not.
            return await base.SetSelectedMenuAsync(navigationItemPath);
        }

        public LayoutFormat GetMenuLayoutFormat()
        {
            return LayoutFormat.Compare;
        }

        /// <summary>
        /// Returns the single stored first layout, not the duplicated list.
        /// </summary>
        public IUidBase GetUidNode()
        {
            return _uid;
        }


        protected override MessengerName GetMessengerMemberName()
        {
            return MessengerName.CompareControl;
        }

        #region RefreshSelectedUidMessenger

        /// <summary>
        /// Sends the same refresh message as SendRefreshRendererAsync but without its selection
        /// checks. ConfigureAwait(false) lets the continuation run off the captured context.
        /// </summary>
        private ConfiguredTaskAwaitable RefreshSelectedUidMessengerSend()
        {
            return Messenger.Send(MessengerName.Shell, MessageType.RefreshSelectedUid, this).ConfigureAwait(false);
        }

        #endregion

    }
}
