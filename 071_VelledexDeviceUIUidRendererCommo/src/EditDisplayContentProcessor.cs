/*
 * Turns edit/display content already attached to a layout content info into a flat list of item
 * view models. ExtractItemsAsync fetches the edit parameters and then the display parameters on
 * background tasks, skips null and table entries, and builds each view model through
 * CreateRenderItem, which copies view, layout, behavior and callback settings from the layout
 * info. Edit items follow the layout's read-only flag, while display items are always read-only.
 * The layout info's content reference is set to null whether processing succeeds or fails.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Processes already loaded <see cref="IUidEditDisplayContent"/>. Used only for displaying the already deserialized Device UIs.
    /// </summary>
    public class EditDisplayContentProcessor : ContentProcessor
    {
        /// <summary>
        /// Constructs a new instance of <see cref="EditDisplayContentProcessor"/>.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> to use.</param>
        public EditDisplayContentProcessor(ILogger logger, bool isForBulkEdit = false)
            : base(logger, isForBulkEdit)
        {
        }

        /// <summary>
        /// Processes the content info provided by <paramref name="layoutContentInfo"/> and provides the processed content result.
        /// </summary>
        /// <param name="layoutContentInfo">The <see cref="IRendererLayoutContentInfo"/> containing the content to process.</param>
        /// <param name="uidBase">Not used by this processor.</param>
        public override async Task<IContentLayoutResult> ExtractItemsAsync(IRendererLayoutContentInfo layoutContentInfo, IUidBase uidBase)
        {
            // This check sits outside the try block, so a null argument throws to the caller
            // instead of becoming a failed result.
            if (layoutContentInfo == null)
            {
                throw new ArgumentNullException(nameof(layoutContentInfo));
            }

            IContentLayoutResult result = null;
            ICollection<IItemViewModel> viewModels = new ItemCollection<IItemViewModel>();
            try
            {
                // Content of any other type yields null here, and the method then returns a
                // successful, empty result; a layout info that is not an ILayoutContentInfo throws
                // on the cast and ends up as a failed result.
                IUidEditDisplayContent editDisplayContent = ((ILayoutContentInfo)layoutContentInfo).UidContent as IUidEditDisplayContent;
                if (editDisplayContent != null)
                {
                    // Edit parameters are awaited before display parameters, so edit items always
                    // precede display items in the returned list.
                    var parameterFetch = await PopulateContentParameters(editDisplayContent);
                    // A failed or null edit fetch adds no edit items but does not stop the display
                    // fetch below.
                    if (parameterFetch != null && parameterFetch.Status.IsSuccessful)
                    {
                        var editItems = new List<IUidBase>();
                        editItems.AddRange(parameterFetch.ItemsList.Select(item => item.Data));
                        foreach (var uidBaseItem in editItems)
                        {
                            // Tables are not rendered by this processor and are dropped along with
                            // null entries.
                            if (uidBaseItem == null || uidBaseItem is IUidTable)
                            {
                                continue;
                            }

                            var viewModel = CreateRenderItem(layoutContentInfo, uidBaseItem, layoutContentInfo.IsReadOnly);
                            viewModels.Add(viewModel);
                        }
                    }

                    var displayFetch = await PopulateDisplayParameters(editDisplayContent);
                    if (displayFetch != null && displayFetch.Status.IsSuccessful)
                    {
                        var displayItems = new List<IUidBase>();
                        displayItems.AddRange(displayFetch.ItemsList.Select(item => item.Data));
                        foreach (var uidBaseItem in displayItems)
                        {
                            if (uidBaseItem == null || uidBaseItem is IUidTable)
                            {
                                continue;
                            }

                            // Display parameters are forced read-only regardless of the layout's
                            // IsReadOnly setting.
                            var viewModel = CreateRenderItem(layoutContentInfo, uidBaseItem, true);
                            viewModels.Add(viewModel);
                        }
                    }
                }

                // Success is reported even when one or both fetches failed, as long as nothing
                // threw.
                result = new ContentLayoutResult(new Status(null, StatusType.Local, true), viewModels);
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry($"An Exception occurred while processing the PopulateItems! \n\tException {e}."));
                // On failure the item collection is null, so callers must check the status before
                // reading items.
                result = new ContentLayoutResult(new Status(null, StatusType.Local, false), null);
            }
            finally
            {
                ((ILayoutContentInfo)layoutContentInfo).UidContent = null;
            }

            return result;
        }

        private IItemViewModel CreateRenderItem(IRendererLayoutContentInfo content, IUidBase item, bool isReadOnly)
        {
            // When the factory returns null, that null is returned without any of the settings
            // below being applied.
            var itemViewModel = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(item);
            if (itemViewModel == null)
            {
                return itemViewModel;
            }

            itemViewModel.IsReadOnly = isReadOnly;
            itemViewModel.View = content.View;
            itemViewModel.IsWriteAsOnePopupAllowed = content.IsWriteAsOnePopupAllowed;
            itemViewModel.LayoutRule = content.LayoutRule;
            // Comes from the bulk-edit flag passed to the constructor, not from the layout info.
            itemViewModel.IsForBulkEdit = IsForBulkEdit;

            // The error callback, change notification and behavior are applied only to view models
            // that implement the matching interface.
            if (itemViewModel is IItemErrorCallback errorModel)
            {
                errorModel.SetErrorNotificationCallback(((ILayoutContentInfo)content).ItemErrorCallback);
            }

            if (itemViewModel is IParameterChangeNotification updateValueModel)
            {
                updateValueModel.ParameterChangeNotificationCallback = ((ILayoutContentInfo)content).ParameterChangeNotificationCallback;
            }

            if (itemViewModel is IItemBehavior behaviorModel)
            {
                behaviorModel.UpdateBehavior(content.RendererBehavior);
            }

            return itemViewModel;
        }

        private Task<ResultList<IUidParameter>> PopulateContentParameters(IUidEditDisplayContent content)
        {
            // StartNew runs the synchronous getter on a thread-pool thread; an exception it throws
            // surfaces at the await and is caught in ExtractItemsAsync.
            return Task.Factory.StartNew(() => content.GetEditParameterList());
        }

        private Task<ResultList<IUidParameter>> PopulateDisplayParameters(IUidEditDisplayContent content)
        {
            return Task.Factory.StartNew(() => content.GetDisplayParameterList());
        }
    }
}
