/*
 * Builds side-by-side comparison navigation entries by walking two parallel UID trees and pairing
 * their items by position. Each public method takes a collection whose first two elements are the
 * two sides to compare. It expands each side into a flat list of child items through the item list
 * provider and keeps only the item kinds that can be navigated to. It then hands each matching
 * pair, with the left item's label and help text, to the view model factory. Failures while
 * building are logged rather than thrown, so callers get whatever items were built before the
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ListBuilders
{
    /// <summary>
    ///     This class provides methods for building list of Navigation item view model from IUidBase list or Uid list.
    /// </summary>
    public class CompareNavigationMenuItemListBuilder : ICompareNavigationMenuItemListBuilder
    {
        #region Instance Fields

        /// <summary>
        /// Expands a UID or a layout into its child items for one side of the comparison; both
        /// methods call it once per side.
        /// </summary>
        private readonly IUidItemListProvider _uidItemListProvider;
        /// <summary>
        /// Creates the view model for each pair; it may return null, and such results are left out
        /// of the returned list.
        /// </summary>
        private readonly ICompareNavigationItemViewModelFactory _navigationItemViewModelFactory;
        /// <summary>
        /// Receives error entries tagged "DeviceScreen" for exceptions caught while building lists.
        /// </summary>
        private readonly ILogger _logger;

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="CompareNavigationMenuItemListBuilder" /> class.
        /// </summary>
        /// <param name="uidItemListProvider">The UID item list provider.</param>
        /// <param name="navigationItemViewModelFactory">The navigation item view model factory.</param>
        /// <param name="logger">The logger.</param>
        public CompareNavigationMenuItemListBuilder(
            IUidItemListProvider uidItemListProvider,
            ICompareNavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger)
        {
            // All three dependencies are required, so a builder that exists always has non-null
            // collaborators.
            if (uidItemListProvider == null)
            {
                throw new ArgumentNullException("uidItemListProvider");
            }

            if (navigationItemViewModelFactory == null)
            {
                throw new ArgumentNullException("navigationItemViewModelFactory");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _navigationItemViewModelFactory = navigationItemViewModelFactory;
            _uidItemListProvider = uidItemListProvider;
            _logger = logger;
        }

        #endregion

        #region Public Interface

        /// <summary>
        ///     Method to build a list of INavigationItemViewModel instances using the specified list of uids
        /// </summary>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="uidCollection">The uid collection.</param>
        /// <param name="menuSourceType">termed MenuSourceType whether its a Menu/Favorites.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="saveCancelServices">The save cancel services.</param>
        /// <param name="nodeModelHandler">The Navigation Menu Window Model handler.</param>
        /// <returns>List of view models.</returns>
        public IEnumerable<INavigationItemViewModel> GetNavigationItemListFromUidAsync(
            string navigationItemPath,
            IEnumerable<IUid> uidCollection,
            MenuSourceType menuSourceType,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler)
        {
            // These checks run outside the try block, so bad arguments reach the caller as
            // exceptions instead of being logged. A null or empty path is rejected because each
            // item path is built by appending a label to it.
            if (string.IsNullOrEmpty(navigationItemPath))
            {
                throw new ArgumentNullException("navigationItemPath");
            }

            if (uidCollection == null)
            {
                throw new ArgumentNullException("uidCollection");
            }

            // The collection must not be empty. Only its first two elements are read, as the left
            // and right sides.
            if (uidCollection.Any() == false)
            {
                throw new ArgumentException("The uidCollection argument does not contain any IUid item!");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            // Created before the try so that items added before a later failure are still
            // returned.
            var listToReturn = new List<INavigationItemViewModel>();
            try
            {
                // Element 0 is the left side and element 1 is the right side; any further elements
                // are ignored.
                Velledex.CCS.Client.Interfaces.IUid[] uidArray = uidCollection.ToArray();
                IUid uid1 = uidArray[0];
                IUid uid2 = uidArray[1];
                var uidBaseItemList = new List<IUidBase>();

                // For Menu sources the flat item list is used as it is. For any other source type,
                // its first entry is treated as a layout whose content holds the real items.
                IEnumerable<IUidBase> uidList1 = _uidItemListProvider.GetUidItemList(
                    uid1,
                    menuSourceType,
                    LayoutFormat.Flat);
                SingleResult<IUidLayoutContent> contentResult = null;
                if (menuSourceType == MenuSourceType.Menu)
                {
                    uidBaseItemList.AddRange(uidList1);
                }
                else
                {
                    // If getting the content or its items fails, uidBaseItemList stays empty and
                    // no left-side items are produced.
                    contentResult = ((IUidLayout<IUidLayoutContent>)uidList1.ToList().FirstOrDefault()).GetContent();
                    if (contentResult.Status.IsSuccessful)
                    {
                        ResultList<IUidBase> itemsList = contentResult.Data.GetItems();
                        if (itemsList.Status.IsSuccessful)
                        {
                            // Item results that failed are dropped, so positions in this list
                            // count only the successful items.
                            uidBaseItemList = itemsList.ItemsList
                                .Where(itemResult => itemResult.Status.IsSuccessful)
                                .Select(itemResult => itemResult.Data)
                                .ToList();
                        }
                    }
                }

                var uidBaseList = new List<IUidBase>();

                // The right side goes through the same expansion as the left, which reuses
                // contentResult.
                IEnumerable<IUidBase> uidList2 = _uidItemListProvider.GetUidItemList(
                    uid2,
                    menuSourceType,
                    LayoutFormat.Flat);
                if (menuSourceType == MenuSourceType.Menu)
                {
                    uidBaseList.AddRange(uidList2);
                }
                else
                {
                    contentResult = ((IUidLayout<IUidLayoutContent>)uidList2.ToList().FirstOrDefault()).GetContent();
                    if (contentResult.Status.IsSuccessful)
                    {
                        ResultList<IUidBase> itemsList = contentResult.Data.GetItems();
                        if (itemsList.Status.IsSuccessful)
                        {
                            uidBaseList = itemsList.ItemsList
                                .Where(itemResult => itemResult.Status.IsSuccessful)
                                .Select(itemResult => itemResult.Data)
                                .ToList();
                        }
                    }
                }

                if (uidBaseItemList != null && uidBaseList != null)
                {
                    // The loop runs over the left list, and the right item at the same index
                    // becomes its partner.
                    for (int i = 0; i < uidBaseItemList.Count; i++)
                    {
                        IUidBase uid = uidBaseItemList[i];
                        IUidBase partnerUid = uidBaseList[i];
                        // Only windows, dialogs, menus and tables become entries. Other item kinds
                        // are skipped, but their index is still used up, so pairing stays
                        // positional.
                        if ((!(uid is IUidWindow)) && (!(uid is IUidDialog)) && (!(uid is IUidMenu))
                            && (!(uid is IUidTable)))
                        {
                            continue;
                        }

                        // An empty label is used when GetLabel does not succeed, and likewise for
                        // help text below.
                        string menuLabel = string.Empty;

                        SingleResult<string> labelResult = ((IUidLayoutSummary)uid).GetLabel();

                        if (labelResult.Status.IsSuccessful)
                        {
                            menuLabel = labelResult.Data;
                        }

                        string helptext = string.Empty;

                        var helpResult = ((IUidLayoutSummary)uid).GetHelp();

                        if (helpResult.Status.IsSuccessful)
                        {
                            helptext = helpResult.Data;
                        }

                        // The left item always comes first and its partner second; the factory
                        // receives both sides in this order.
                        List<IUidLayout> uids = new List<IUidLayout>() { (IUidLayout)uid, (IUidLayout)partnerUid };

                        // A failure while creating one item is logged, and the loop continues with
                        // the next pair.
                        try
                        {
                            // Appends the label and a backslash to the parent path. For example,
                            // path "Root\" and label "Setup" give "Root\Setup\", so nested menus
                            // form a backslash-separated path.
                            string navigationItemPathToUse = string.Format(@"{0}{1}\", navigationItemPath, menuLabel);
                            INavigationItemViewModel item = _navigationItemViewModelFactory.CreateViewModel(
                                menuLabel,
                                navigationItemPathToUse,
                                string.Empty,
                                uids,
                                errorHandler,
                                messenger,
                                saveCancelServices,
                                nodeModelHandler,
                                helptext);

                            if (item != null)
                            {
                                listToReturn.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            // This is only the per-item failure. The outer catch handles failures
                            // while expanding the two sides.
                            var logEntry = new LogEntry(
                                "An exception occurred while creating the navigation item view model.",
                                new List<string>() { "DeviceScreen" },
                                TraceEventType.Error);

                            logEntry.ExtendedProperties.Add("Exception", ex);
                            _logger.Log(logEntry);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from list expansion or the casts ends the build. The error is
                // logged, and the items built so far are kept.
                var logEntry = new LogEntry(
                    "An exception occurred while building the Navigation Item ViewModel list",
                    new List<string>() { "DeviceScreen" },
                    TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(logEntry);
            }

            // This may be empty when neither side yields a matching item, or partial after a
            // logged failure.
            return listToReturn;
        }

        /// <summary>
        ///     Method to build a list of INavigationItemViewModel instances using the specified list of uids content
        /// </summary>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="uidLayoutCollection">The uid collection.</param>
        /// <param name="menuSourceType">termed MenuSourceType whether its a Menu/Favorites.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="saveCancelServices">The save cancel services.</param>
        /// <param name="nodeModelHandler">The node model handler.</param>
        /// <returns>List of view models.</returns>
        public IEnumerable<INavigationItemViewModel> GetNavigationItemListFromUidContent(
            string navigationItemPath,
            IEnumerable<IUidLayout> uidLayoutCollection,
            MenuSourceType menuSourceType,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler)
        {
            // Unlike the UID variant, navigationItemPath is not checked here, and errorHandler and
            // nodeModelHandler are not checked in either method.
            if (uidLayoutCollection == null)
            {
                throw new ArgumentNullException("uidLayoutCollection");
            }

            if (uidLayoutCollection.Any() == false)
            {
                throw new ArgumentException("The uidLayoutCollection argument does not contain any IUidBase item!");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            var listToReturn = new List<INavigationItemViewModel>();
            try
            {
                // Elements 0 and 1 are the two layouts to compare, taken in the same left/right
                // order as the UID variant.
                Velledex.CCS.Client.Interfaces.IUidLayout[] uidArray = uidLayoutCollection.ToArray();
                IUidLayout uid1 = uidArray[0];
                IUidLayout uid2 = uidArray[1];
                // Expands each layout directly from its content for the given source type; no
                // Menu/Favorites branching happens here.
                List<IUidBase> uidList1 = _uidItemListProvider.GetUidItemListFromLayout(uid1, menuSourceType).ToList();
                List<IUidBase> uidList2 = _uidItemListProvider.GetUidItemListFromLayout(uid2, menuSourceType).ToList();

                // The left list's count sets how many pairs are visited.
                int i = 0;
                int iMax = uidList1.Count();
                for (; i < iMax; i++)
                {
                    IUidBase uid = uidList1[i];
                    IUidBase partnerUid = uidList2[i];
                    // Only layouts become entries, excluding groups, edit displays and pages.
                    // Skipped entries still use up their index in both lists.
                    if ((!(uid is IUidLayout)) || (uid is IUidGroup) || (uid is IUidEditDisplay)
                        || (uid is IUidPage))
                    {
                        continue;
                    }

                    // An empty label is used when GetLabel fails, and empty help text when GetHelp
                    // fails.
                    string menuLabel = string.Empty;

                    SingleResult<string> labelResult = ((IUidLayoutSummary)uid).GetLabel();

                    if (labelResult.Status.IsSuccessful)
                    {
                        menuLabel = labelResult.Data;
                    }

                    string helptext = string.Empty;

                    var helpResult = ((IUidLayoutSummary)uid).GetHelp();

                    if (helpResult.Status.IsSuccessful)
                    {
                        helptext = helpResult.Data;
                    }

                    // The left item comes first and its partner second, as in the UID variant.
                    List<IUidLayout> uids = new List<IUidLayout>() { (IUidLayout)uid, (IUidLayout)partnerUid };

                    // The parent path is passed unchanged here, without the label appended. There
                    // is also no per-item try, so one factory exception stops the loop and the
                    // remaining pairs are not built.
                    INavigationItemViewModel item = _navigationItemViewModelFactory.CreateViewModel(
                        menuLabel,
                        navigationItemPath,
                        string.Empty,
                        uids,
                        errorHandler,
                        messenger,
                        saveCancelServices,
                        nodeModelHandler,
                        helptext);
                    // A null from the factory simply leaves that pair out of the result.
                    if (item != null)
                    {
                        listToReturn.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures from expansion, the casts and the factory alike, and logs
                // them with the exception attached.
                var logEntry = new LogEntry(
                    "An exception occurred while buliding the Navigation Item ViewModel list",
                    new List<string>() { "DeviceScreen" },
                    TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(logEntry);
            }

            // Contains the items created before any failure, in the order of the left list.
            return listToReturn;
        }

        #endregion
    }
}
