/*
 * Turns the content of a renderer layout into a list of item view models. The content's items are
 * fetched without blocking the caller, and each non-null item is mapped to a view model: tables
 * and some menu children become table subwindows, and the rest come from the shared factory. Each
 * view model then gets the layout's flags, callbacks and behavior. Group and menu containers have
 * their children filled in concurrently, and any failure is logged and returned as an unsuccessful
 * result rather than thrown.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;


namespace Velledex.DeviceUI.UidRenderer.Common
{
    public class RendererLayoutContentProcessor : ContentProcessor
    {
        /// <summary>
        /// Used only when items are wrapped in a TableItemSubwindow.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        public RendererLayoutContentProcessor(
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isForBulkEdit = false )
            : base( logger, isForBulkEdit )
        {
            this.eventAggregator = eventAggregator;
        }

        protected async Task<ICollection<IUidBase>> GetItemsAsync(
            IRendererLayoutContentInfo layoutContentInfo )
        {
            // Content that is not an IUidLayoutContent, including null content, yields this empty
            // list rather than an error.
            var itemsList = new List<IUidBase>();

            var itemsContent = layoutContentInfo.UidContent as IUidLayoutContent;
            if ( itemsContent != null )
            {
                var result = await GetItems( itemsContent );
                if ( result != null && result.Status.IsSuccessful )
                {
                    itemsList.AddRange( result.ItemsList.Select( x => x.Data ) );
                }
                else
                {
                    // A null or unsuccessful result ends the whole extraction; ExtractItemsAsync
                    // catches this and returns a failed result with no view models.
                    throw new Exception( "Unable to get the Items from the Content" );
                }
            }

            return itemsList;
        }

        private async Task<ResultList<IUidBase>> GetItems(
            IUidLayoutContent uidLayoutContent )
        {
            // Wraps the synchronous GetItems in a task so the caller can await it instead of
            // blocking on the content lookup.
            return await Task.Factory.StartNew( () => uidLayoutContent.GetItems() );
        }

        public override async Task<IContentLayoutResult> ExtractItemsAsync(
            IRendererLayoutContentInfo layoutContentInfo,
            IUidBase uidBase )
        {
            IContentLayoutResult contentLayoutResult = null;

            // Thrown outside the try block, so a null argument reaches the caller as an exception
            // instead of a failed result.
            if ( layoutContentInfo == null )
            {
                throw new ArgumentNullException( "layoutContentInfo" );
            }

            ICollection<IItemViewModel> itemViewModels = new ItemCollection<IItemViewModel>();

            try
            {
                var items = await GetItemsAsync( layoutContentInfo );

                var tasks = new List<Task>();
                foreach ( var item in items )
                {
                    // A view model is chosen in priority order: tables first, then chart, graph,
                    // grid or image items inside a menu, then the general factory.
                    IItemViewModel itemViewModel = null;

                    if ( item == null )
                    {
                        // Null entries are logged and skipped, so one bad item does not fail the
                        // rest of the layout.
                        Logger.Log( new LogEntry( "uidItem is null!", TraceEventType.Warning ) );
                        continue;
                    }

                    if ( item is IUidTable )
                    {
                        itemViewModel = new TableItemSubwindow( item, eventAggregator, Logger );
                        // Tables always get their own table layout rule and ignore the rule
                        // supplied by the layout info.
                        itemViewModel.LayoutRule = new LayoutRules.TableLayoutRule();
                    }
                    else if ( uidBase is IUidMenu &&
                              ( item is IUidChart ||
                                item is IUidGraph ||
                                item is IUidGrid ||
                                item is IUidImage ) )
                    {
                        // When the parent is a menu, these item kinds are also hosted in a table
                        // subwindow, but they keep the layout info's rule.
                        itemViewModel = new TableItemSubwindow( item, eventAggregator, Logger );
                        itemViewModel.LayoutRule = layoutContentInfo.LayoutRule;
                    }
                    else
                    {
                        itemViewModel = UidRendererServiceLocator.Instance
                                                                  .MainItemViewModelFactory
                                                                  .CreateItemViewModel( item );
                        // The factory may return null for item kinds it cannot handle; such items
                        // are dropped below without a log entry.
                        if ( itemViewModel != null )
                        {
                            itemViewModel.LayoutRule = layoutContentInfo.LayoutRule;
                        }
                    }

                    if ( itemViewModel == null )
                    {
                        continue;
                    }

                    itemViewModel.IsReadOnly = layoutContentInfo.IsReadOnly;
                    itemViewModel.View = layoutContentInfo.View;
                    itemViewModel.IsWriteAsOnePopupAllowed = layoutContentInfo.IsWriteAsOnePopupAllowed;
                    itemViewModel.IsForBulkEdit = IsForBulkEdit;

                    if ( itemViewModel is IItemErrorCallback )
                    {
                        ( itemViewModel as IItemErrorCallback ).SetErrorNotificationCallback(
                            layoutContentInfo.ItemErrorCallback );
                    }

                    if ( itemViewModel is IContainSubWindowCallback )
                    {
                        ( itemViewModel as IContainSubWindowCallback ).SubWindowLaunchNotificationCallback =
                            layoutContentInfo.SubWindowLaunchNotificationCallback;
                    }

                    if ( itemViewModel is IUipLaunchCallback )
                    {
                        ( itemViewModel as IUipLaunchCallback ).UipLaunchNotificationCallback =
                            layoutContentInfo.UipLaunchNotificationCallback;
                    }

                    // The layout manager is created only after the error, sub-window and UIP
                    // callbacks have been attached.
                    if ( itemViewModel is IContainerLayout )
                    {
                        ( itemViewModel as IContainerLayout ).CreateLayoutManager();
                    }

                    if ( itemViewModel is IParameterChangeNotification )
                    {
                        ( itemViewModel as IParameterChangeNotification ).ParameterChangeNotificationCallback =
                            layoutContentInfo.ParameterChangeNotificationCallback;
                    }

                    if ( itemViewModel is IItemBehavior )
                    {
                        ( itemViewModel as IItemBehavior ).UpdateBehavior( layoutContentInfo.RendererBehavior );
                    }

                    itemViewModels.Add( itemViewModel );

                    // Container children are loaded concurrently; the container is already in the
                    // list, so the list keeps item order while its children are still loading.
                    if ( itemViewModel is IGroupViewModel ||
                         itemViewModel is IMenuContainerViewModel )
                    {
                        tasks.Add( this.PopulateContainerItemsAsync( itemViewModel as IContainerViewModel ) );
                    }
                }

                if ( tasks.Count > 0 )
                {
                    // If any population task faults, awaiting WhenAll rethrows, and the catch
                    // turns the whole call into a failed result.
                    await Task.WhenAll( tasks );
                }

                // On success the status flag is true and the list holds every view model that was
                // created, in item order.
                contentLayoutResult = new ContentLayoutResult( new Status( null, StatusType.Exception, true ),
                    itemViewModels );
            }
            catch ( Exception ex )
            {
                Logger.Log(
                    new LogEntry(
                        string.Format( "An Exception occurred while processing the PopulateItems! \n\tException {0}.",
                            ex ) ) );
                contentLayoutResult = new ContentLayoutResult( new Status( null, StatusType.Exception, false ),
                    null );
            }
            finally
            {
                // The content is always cleared, even after a failure, so a second call with the
                // same info finds null content and returns an empty list.
                layoutContentInfo.UidContent = null;
            }

            return contentLayoutResult;
        }
    }
}
