/*
 * Turns the UIDs of a table layout into item view models for the renderer. ExtractItemsAsync loads
 * the UIDs through the base class's GetItemsAsync and picks a view model for each UID by its kind.
 * It then copies the layout's settings and optional callbacks onto each view model and returns
 * them in a ContentLayoutResult whose status flags success. Any exception while loading or
 * building the items ends in a failed result with no item collection.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    public class TableLayoutContentProcessor : RendererLayoutContentProcessor
    {
        /// <summary>
        /// Kept so that each TableItemSubwindow gets the same aggregator that was handed to the
        /// base class.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// isForBulkEdit goes to the base class, and its IsForBulkEdit value is then stamped on
        /// every item this processor builds.
        /// </summary>
        public TableLayoutContentProcessor(ILogger logger, IEventAggregator eventAggregator,  bool isForBulkEdit = false)
            : base( logger,  eventAggregator, isForBulkEdit)
        {
            this._eventAggregator = eventAggregator;
        }

        public override async Task<IContentLayoutResult> ExtractItemsAsync(IRendererLayoutContentInfo layoutContentInfo, IUidBase uidBase)
        {
            // Checked outside the try block, so a null argument reaches the caller as an exception
            // instead of becoming a failed result.
            if (layoutContentInfo == null)
            {
                throw new ArgumentNullException("layoutContentInfo");
            }

            ContentLayoutResult result = null;
            // Filled in the order GetItemsAsync yields UIDs, and only with UIDs that pass the
            // filters below.
            ICollection<IItemViewModel> itemCollection = new ItemCollection<IItemViewModel>();

            try
            {
                    var collection = await this.GetItemsAsync(layoutContentInfo);

                    foreach (var uid in collection)
                    {
                        if (uid == null)
                        {
                            continue;
                        }

                        IItemViewModel itemViewModel = null;

                        // Chart, graph, grid, image and table UIDs open in their own subwindow.
                        // The order of these tests matters: a UID that implements one of these
                        // interfaces and also IUidGroup lands here, not in the skip branch.
                        if (uid is IUidChart || uid is IUidGraph || uid is IUidGrid || uid is IUidImage || uid is IUidTable)
                        {
                            itemViewModel = new TableItemSubwindow(uid, this._eventAggregator, Logger);
                        }
                        else if (uid is IUidGroup || uid is IUidPage)
                        {
                            // Groups and pages are dropped and do not appear as items in the
                            // result.
                            continue;
                        }
                        else
                        {
                            // Every other kind comes from the shared factory, so
                            // UidRendererServiceLocator.Initialize must have run first. If the
                            // factory returns null, the UID is skipped below.
                            itemViewModel = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(uid);
                        }

                        if (itemViewModel == null)
                        {
                            continue;
                        }

                        itemViewModel.IsReadOnly = layoutContentInfo.IsReadOnly;
                        itemViewModel.View = layoutContentInfo.View;
                        itemViewModel.IsWriteAsOnePopupAllowed = layoutContentInfo.IsWriteAsOnePopupAllowed;
                        itemViewModel.LayoutRule = layoutContentInfo.LayoutRule;
                        itemViewModel.IsForBulkEdit = this.IsForBulkEdit;

                        // Each capability is wired only if the item implements its interface, so
                        // an item may get none, some or all of these hooks. The error callback is
                        // read through a cast to ILayoutContentInfo; if layoutContentInfo does not
                        // implement it, the cast throws and the catch turns the whole call into a
                        // failed result.
                        if (itemViewModel is IItemErrorCallback)
                        {
                            (itemViewModel as IItemErrorCallback).SetErrorNotificationCallback(((ILayoutContentInfo)layoutContentInfo).ItemErrorCallback);
                        }

                        if (itemViewModel is IContainSubWindowCallback)
                        {
                            (itemViewModel as IContainSubWindowCallback).SubWindowLaunchNotificationCallback = layoutContentInfo.SubWindowLaunchNotificationCallback;
                        }

                        if (itemViewModel is IUipLaunchCallback)
                        {
                            (itemViewModel as IUipLaunchCallback).UipLaunchNotificationCallback = layoutContentInfo.UipLaunchNotificationCallback;
                        }

                        // Containers create their layout manager here, after the settings above
                        // have been assigned.
                        if (itemViewModel is IContainerLayout)
                        {
                            (itemViewModel as IContainerLayout).CreateLayoutManager();
                        }

                        if (itemViewModel is IItemBehavior)
                        {
                            (itemViewModel as IItemBehavior).UpdateBehavior(layoutContentInfo.RendererBehavior);
                        }

                        itemCollection.Add(itemViewModel);
                    }

                // A true status marks success. An empty collection, or one where every UID was
                // filtered out, still succeeds with an empty item list.
                result = new ContentLayoutResult(
                    new Status(null, StatusType.Processing, true),
                    itemCollection
                    );
            }
            catch (Exception exception)
            {
                // Log an error with an exception if one occurs
                Logger.Log(new LogEntry($"An Exception occurred while processing the Table PopulateItems! \n\tException {exception}."));

                // Indicate that we were not successful in extracting the page result
                result = new ContentLayoutResult(
                    new Status(null, StatusType.Processing, false),
                    null
                    );
            }

            return result;
        }
    }
}
