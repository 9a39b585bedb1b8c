/*
 * Part of ContainerViewModel that decides whether the container may close by polling its children,
 * lazily loads the items under its first content-layout child, and unsubscribes content-layout
 * children. CanClose and EnsureContentLayoutViewModelItemsAreAllUnsubscribed both recurse through
 * nested containers in ItemList. GetItemsAsync works only while CurrentDepth is below MaxDepth and
 * the content-layout child is not yet subscribed. It fetches that child's content through the
 * client, stores it in the child's UidRepository, and builds view models for the listed children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Args;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using FastShowTable = Velledex.DeviceUI.UidRenderer.Common.Components.FastShowTable;
using IPublishing = Velledex.CCS.Common.Subscription.Interfaces.IPublishing;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    ///     This abstract class provides shared methods for IContainerViewModel
    /// </summary>
    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel
    {
        public async Task<bool> CanClose()
        {
            // Loops over a copy, so changes to ItemList while children are awaited do not disturb
            // the enumeration.
            foreach (var item in ItemList.ToList())
            {
                var complexItemViewModel = item as IComplexItemViewModel;
                // The first child that refuses ends the check with false. An item implementing
                // both interfaces is asked twice.
                if (complexItemViewModel != null && await complexItemViewModel.CanClose() == false)
                {
                    return false;
                }

                var containerViewModel = item as IContainerViewModel;
                if (containerViewModel != null && await containerViewModel.CanClose() == false)
                {
                    return false;
                }
            }

            // An empty ItemList, or one with no complex or container children, allows closing.
            return true;
        }

        public async Task<GetItemsResult> GetItemsAsync()
        {
            // Only the first content-layout child is considered; any later ones are ignored here.
            var currentItemChild = ItemList.FirstOrDefault(q => q is IContentLayoutViewModel);

            if (currentItemChild != null)
            {
                // Once CurrentDepth reaches MaxDepth, the method falls through to an empty result.
                if (MaxDepth > CurrentDepth)
                {
                    var contentViewModel = currentItemChild as IContentLayoutViewModel;

                    if (contentViewModel == null)
                    {
                        return new GetItemsResult();
                    }

                    // An already subscribed child also yields an empty result at the end of the
                    // method.
                    if (!contentViewModel.IsSubscribed)
                    {
                        // The protocol comes from the parent's context and turns the child's Path
                        // string into the path used for the fetch and for the repository key.
                        var currentProtocol = ((ItemViewModel)contentViewModel.Parent).Context.CCSClientObject
                            .ProtocolManager.Current;

                        var test = contentViewModel.Path;
                        var path = currentProtocol.Parse(test);
                        var subscribeToModelResult = await
                            contentViewModel.Context.CCSClientObject.Uids.GetUidContentAsync(path);

                        // Any non-success result gives an empty GetItemsResult.
                        if (subscribeToModelResult.Result is SuccessResult)
                        {
                            IRendererLayoutContentInfo submenuUidInfo;

                            lock (contentViewModel.Context.UidRepository) // Lock needed as we are about to modify the content.
                            {
                                contentViewModel.Context.UidRepository.AddModel(path, subscribeToModelResult.Results);
                                submenuUidInfo =
                                    contentViewModel.Context.RendererProvider.GetLayoutInfo(
                                        subscribeToModelResult.Results, contentViewModel.EnableDisplaySwap);
                            }

                            var parentModelContainer = submenuUidInfo.Parent as UidModel;
                            var returnvalue = new GetItemsResult();
                            // The context's itemList is replaced with a one-element list only when
                            // the layout's parent is a UidModel; otherwise it is left as it was.
                            if (parentModelContainer != null)
                            {
                                contentViewModel.Context.itemList = new List<UidModel>();
                                contentViewModel.Context.itemList.Add(parentModelContainer);
                            }

                            // Items are built for the content-layout child before its listed
                            // children are converted below.
                            await contentViewModel.Context.RendererProvider.BuildItemsAsync(submenuUidInfo,
                                contentViewModel);

                            // i is the position among listed children and ListingChildIndices[i]
                            // is the model index; for indices [3, 5], child 3 gets position 0 and
                            // child 5 gets position 1.
                            for (var i = 0; i < submenuUidInfo.ListingChildIndices.Count; i++)
                            {
                                var child =
                                    submenuUidInfo.GetChildFromIndex(submenuUidInfo.ListingChildIndices[i]) as IUidModel;

                                var newItemViewModel = await contentViewModel.Context.RendererProvider.GetViewModel(this,
                                    submenuUidInfo, child, i, submenuUidInfo.ListingChildIndices[i], false);
                                // Children for which no view model is produced are skipped, so the
                                // result can hold fewer entries than ListingChildIndices.
                                if (newItemViewModel != null)
                                {
                                    returnvalue.Add(newItemViewModel);
                                }
                            }

                            return returnvalue;
                        }

                        return new GetItemsResult();
                    }
                }
            }

            return new GetItemsResult();
        }

        /// <summary>
        /// Calls UnSubscribe on all [ContainerViewModels]
        /// ItemList and ItemList has any IContentLayoutViewModel item that is still subscribed.
        /// </summary>
        public void EnsureContentLayoutViewModelItemsAreAllUnsubscribed()
        {
            // Unsubscribe all child ContentLayout view models.
            foreach (var viewModel in ItemList)
            {
                // Nested containers are handled first, then the item itself is unsubscribed if it
                // is a subscribed content layout.
                var containerViewModel = viewModel as IContainerViewModel;
                if (null != containerViewModel)
                {
                    containerViewModel.EnsureContentLayoutViewModelItemsAreAllUnsubscribed();
                }

                // Make sure the ContentLayout view models are unsubscribed.
                var contentLayoutViewModel = viewModel as IContentLayoutViewModel;
                if ((null != contentLayoutViewModel) && (contentLayoutViewModel.IsSubscribed))
                {
                    contentLayoutViewModel.Unsubscribe();
                }
            }
        }
    }
}
