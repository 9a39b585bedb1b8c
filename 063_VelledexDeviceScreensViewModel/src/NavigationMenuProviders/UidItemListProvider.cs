/*
 * Turns the items yielded by a UID source into a flat list of IUidBase objects for display. All
 * three entry points keep only items whose Status reports success. When the menu source type is
 * Menu, they also drop items whose data is a group, page or edit display. GetUidItemList reads
 * from an IUid directly, the async variant runs a layout content's GetItems on the thread pool,
 * and GetUidItemListFromLayout first fetches content from a layout typed as
 * IUidLayout<IUidLayoutContent>. Each method throws on a null argument but catches any later
 * exception, logs it under the DeviceScreen category and returns the list built so far.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.NavigationMenuProviders
{
    /// <summary>
    /// This is the class that filters the items present in the uidLayout, to be shown
    /// in a desired Layout format
    /// </summary>
    public class UidItemListProvider : IUidItemListProvider
    {
        #region Private Fields

        /// <summary>
        /// To store the logger object
        /// </summary>
        private readonly ILogger m_Logger;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// constructor to initialise the provider
        /// </summary>
        /// <param name="logger">instance of the logger</param>
        public UidItemListProvider(ILogger logger)
        {
            // The logger is required here because every catch block below logs through it without
            // a null check.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.m_Logger = logger;
        }

        #endregion Constructor

        #region IUidItemListProvider Implementation

        /// <summary>
        /// Gets the uidItems depending on the uidLayout
        /// </summary>
        /// <param name="uid">IUid objects <see cref="IUid"/></param>
        /// <param name="menuSourceType">Menu source type parameter for fetching the uidItems <see cref="MenuSourceType"/></param>
        /// <param name="layoutFormat"> format in which the uid should be rendered<see cref="LayoutFormat"/></param>
        /// <returns>Filtered Uid Item list <see cref="IEnumerable{IUidBase}"/></returns>
        public IEnumerable<IUidBase> GetUidItemList(IUid uid, MenuSourceType menuSourceType, LayoutFormat layoutFormat)
        {
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }

            // The list is created before the try block so that the catch path still has a list to
            // return, which is empty if GetItems itself threw.
            var uidItemsList = new List<IUidBase>();

            try
            {
                var resultList = uid.GetItems();

                // Menu mode keeps only successful leaf items. For example, with a successful plain
                // item, a failed plain item and a successful group, Menu returns just the first
                // one, while any other source type returns the first item and the group.
                if (menuSourceType == MenuSourceType.Menu)
                {
                    uidItemsList.AddRange
                        (resultList.ItemsList.Where(a => a.Status.IsSuccessful && !(a.Data is IUidGroup || a.Data is IUidPage || a.Data is IUidEditDisplay))
                        .Select(a => a.Data));
                }
                else
                {
                    uidItemsList.AddRange
                    (resultList.ItemsList.Where(a => a.Status.IsSuccessful)
                    .Select(a => a.Data));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged rather than rethrown, so callers cannot tell a failure
                // from a source that simply had no qualifying items.
                var logEntry = new LogEntry("An exception occurred while retrieiving the UidBase Item list",
                    new List<string>() { "DeviceScreen" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.m_Logger.Log(logEntry);
            }

            return uidItemsList;
        }

        /// <summary>
        /// UidItemList provider
        /// </summary>
        /// <param name="uidLayout">Uid Layout </param>
        /// <param name="menuSourceType">Menu source type</param>
        /// <returns>Uid Item list</returns>
        public async Task<IEnumerable<IUidBase>> GetUidItemListFromLayoutAsync(IUidLayoutContent uidLayout, MenuSourceType menuSourceType)
        {
            if (uidLayout == null)
            {
                throw new ArgumentNullException(nameof(uidLayout));
            }

            var uidItemsList = new List<IUidBase>();

            try
            {
                // Task.Run moves the synchronous GetItems call off the caller's thread.
                // ConfigureAwait(false) lets the filtering below continue on a pool thread instead
                // of the captured context.
                var layoutContent = await Task.Run(() => uidLayout.GetItems()).ConfigureAwait(false);

                if (menuSourceType == MenuSourceType.Menu)
                {
                    foreach (var item in layoutContent.ItemsList)
                    {
                        // This is the same exclusion rule the LINQ-based methods apply, written as
                        // a loop, so the two paths must be kept in step if the excluded types
                        // change.
                        var isValidItem = !(item.Data is IUidGroup || item.Data is IUidPage || item.Data is IUidEditDisplay);

                        if (item.Status.IsSuccessful && isValidItem)
                        {
                            uidItemsList.Add(item.Data);
                        }
                    }
                }
                else
                {
                    foreach (var item in layoutContent.ItemsList)
                    {
                        if (item.Status.IsSuccessful)
                        {
                            uidItemsList.Add(item.Data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while retrieiving the Item list from the UidLayoutContent",
                    new List<string>() { "DeviceScreen" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.m_Logger.Log(logEntry);
            }

            return uidItemsList;
        }

        /// <summary>
        /// UidItemList provider
        /// </summary>
        /// <param name="uidLayout">Uid Layout Object</param>
        /// <param name="menuSourceType">Menu source type</param>
        /// <returns>Uid Item list</returns>
        public virtual IEnumerable<IUidBase> GetUidItemListFromLayout(IUidLayout uidLayout, MenuSourceType menuSourceType)
        {
            // The method is virtual, so a derived provider can override how a layout is resolved,
            // but this null check only runs in this implementation.
            if (uidLayout == null)
            {
                throw new ArgumentNullException(nameof(uidLayout));
            }

            var uidItemsList = new List<IUidBase>();

            try
            {
                // A layout that is not an IUidLayout<IUidLayoutContent> skips the whole block and
                // yields an empty list with nothing logged.
                if (uidLayout is IUidLayout<IUidLayoutContent> contentLayout)
                {
                    var layoutContent = contentLayout.GetContent();

                    // An unsuccessful content fetch returns the empty list early, and the log
                    // entry carries no exception because none was thrown.
                    if (!layoutContent.Status.IsSuccessful)
                    {
                        var logEntry = new LogEntry("Failed to get items from the UidLayoutContent",
                        new List<string>() { "DeviceScreen" }, TraceEventType.Error);
                        m_Logger.Log(logEntry);
                        return uidItemsList;
                    }

                    // Items come from the content object held in Data, which is only read after
                    // the status check above has passed.
                    var items = layoutContent.Data.GetItems();

                    if (menuSourceType == MenuSourceType.Menu)
                    {
                        uidItemsList.AddRange
                            (items.ItemsList.Where(a => a.Status.IsSuccessful && !(a.Data is IUidGroup || a.Data is IUidPage || a.Data is IUidEditDisplay))
                            .Select(a => a.Data));
                    }
                    else
                    {
                        uidItemsList.AddRange
                        (items.ItemsList.Where(a => a.Status.IsSuccessful)
                        .Select(a => a.Data));
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch also covers exceptions raised by the Where predicates while AddRange
                // enumerates them, so items added before the failure remain in the returned list.
                var logEntry = new LogEntry("An exception occurred while retrieiving the Item list from the UidLayoutContent",
                    new List<string>() { "DeviceScreen" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.m_Logger.Log(logEntry);
            }

            return uidItemsList;
        }

        #endregion IUidItemListProvider Implementation
    }
}
