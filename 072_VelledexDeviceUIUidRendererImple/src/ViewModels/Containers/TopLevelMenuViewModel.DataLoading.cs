/*
 * Loads the display data of a top-level menu item and reacts when its subscription ends.
 * LoadDataAsync reads the node's child items, and LoadBaseDataAsync reads the base node directly.
 * Both store Content, Label, Help and Status, and on failure set State to Error and raise the
 * ErrorLoading flag. Both run synchronously and return an already completed task. CalculateSize
 * raises the column span to the layout rule's minimum before the base sizing runs.
 * NotifySubscriptionGone logs the end of the subscription and then publishes an unsubscribe event
 * and flags a subscribing error, unless the inner status reports an invalid subscription id.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Events;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// This class is responsible for displaying one child item on a form that is a top level menu.  
    /// </summary>
    /// <seealso cref="ItemViewModel" />
    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, System.IDisposable,
        IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem, IActionStateNotification,
        IItemViewModelDataInitialization, ISubscribable, IItemBehavior
    {
        #region Implements

        /// <summary>
        /// Picks the first child item from UidNode.GetItems whose Data is either layout kind and
        /// reads its content. Status is overwritten at each step, so it ends up holding the last
        /// result read.
        /// </summary>
        protected Task LoadDataAsync()
        {
            IUidLayout<IUidLayoutContent> layout = null;
            IUidLayout<IUidEditDisplayContent> editDisplayLayout = null;
            ResultList<IUidBase> resultList = UidNode.GetItems();
            SingleResult<IUidBase> singleResult;
            Status = resultList.Status;
            
            // This check and the empty-list check below only mark the error and do not return, so
            // execution still reaches the search.
            if (!resultList.Status.IsSuccessful)
            {
                State = ItemState.Error;
                SetErrorState(ErrorState.ErrorLoading, true);
            }

            // With an empty list, Find matches nothing and returns null, so the method returns at
            // the null check after the search.
            if (!resultList.ItemsList.Any())
            {
                State = ItemState.Error;
                SetErrorState(ErrorState.ErrorLoading, true);
            }

            // Find returns the first matching item or null, so any later layout items are ignored.
            singleResult = resultList.ItemsList.Find(item => item.Data is IUidLayout<IUidLayoutContent> || item.Data is IUidLayout<IUidEditDisplayContent>);
            if (singleResult == null)
            {
                return Task.CompletedTask;
            }

            Status = singleResult.Status;
            // The as-cast yields null when the data is the edit-display kind, which leaves this
            // block skipped.
            layout = singleResult.Data as IUidLayout<IUidLayoutContent>;
            if (layout != null)
            {
                SingleResult<IUidLayoutContent> layoutContent = layout.GetContent();
                Status = layoutContent.Status;
                if (layoutContent == null || !layoutContent.Status.IsSuccessful)
                {
                    State = ItemState.Error;
                    SetErrorState(ErrorState.ErrorLoading, true);
                    return Task.CompletedTask;
                }

                Content = layoutContent.Data;
                // ExtractData is given string.Empty as the fallback value for label and help.
                Label = ExtractData(((IUidLayoutContent)Content).GetLabel(), string.Empty);
                Help = ExtractData(((IUidLayoutContent)Content).GetHelp(), string.Empty);
            }

            // The two casts are tested independently. If Data implemented both interfaces, the
            // edit-display content would replace the layout content, because this block runs
            // second.
            editDisplayLayout = singleResult.Data as IUidLayout<IUidEditDisplayContent>;
            if (editDisplayLayout != null)
            {
                SingleResult<IUidEditDisplayContent> editDisplayContent = editDisplayLayout.GetContent();
                Status = editDisplayContent.Status;
                if (editDisplayContent == null || !editDisplayContent.Status.IsSuccessful)
                {
                    State = ItemState.Error;
                    SetErrorState(ErrorState.ErrorLoading, true);
                    return Task.CompletedTask;
                }

                Content = editDisplayContent.Data;
                Label = ExtractData(((IUidEditDisplayContent)Content).GetLabel(), string.Empty);
                Help = ExtractData(((IUidEditDisplayContent)Content).GetHelp(), string.Empty);
            }
            else if (layout == null)
            {
                // Reached only when neither cast succeeded. This path also logs the error, unlike
                // the content-failure paths above.
                State = ItemState.Error;
                SetErrorState(ErrorState.ErrorLoading, true);
                Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry("Error on TopLevelMenuViewModel:LoadData()- UID Layout is null", TraceEventType.Error));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the content from UidBaseNode itself instead of from its children. The layout kind
        /// is tested first, so a node implementing both interfaces is treated as layout content.
        /// </summary>
        protected Task LoadBaseDataAsync()
        {
            if (UidBaseNode is IUidLayout<IUidLayoutContent>)
            {
                SingleResult<IUidLayoutContent> LayoutContentResult = (UidBaseNode as IUidLayout<IUidLayoutContent>).GetContent();
                Status = LayoutContentResult.Status;
                // The null-conditional treats a null result and null Data the same way: both log,
                // mark the error and return.
                if (LayoutContentResult?.Data == null)
                {
                    Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry($"[{GetType().Name}] Error on LoadBaseData(): Null Content", new List<string>() { nameof(LoadBaseDataAsync) }, TraceEventType.Error));
                    State = ItemState.Error;
                    SetErrorState(ErrorState.ErrorLoading, true);
                    return Task.CompletedTask;
                }

                Content = LayoutContentResult.Data;
                SingleResult<string> label = ((IUidLayoutContent)Content).GetLabel();
                Label = ExtractData(label, string.Empty);
                SingleResult<string> help = ((IUidLayoutContent)Content).GetHelp();
                Help = ExtractData(help, string.Empty);
            }
            else if (UidBaseNode is IUidLayout<IUidEditDisplayContent>)
            {
                // Mirrors the layout branch, using edit-display content instead.
                SingleResult<IUidEditDisplayContent> DisplayContentResult = (UidBaseNode as IUidLayout<IUidEditDisplayContent>).GetContent();
                Status = DisplayContentResult.Status;
                if (DisplayContentResult?.Data == null)
                {
                    Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry($"[{GetType().Name}] Error on LoadBaseData(): Null Content", new List<string>() { nameof(LoadBaseDataAsync) }, TraceEventType.Information));
                    State = ItemState.Error;
                    SetErrorState(ErrorState.ErrorLoading, true);
                    return Task.CompletedTask;
                }

                Content = DisplayContentResult.Data;
                SingleResult<string> label = ((IUidEditDisplayContent)Content).GetLabel();
                Label = ExtractData(label, string.Empty);
                SingleResult<string> help = ((IUidEditDisplayContent)Content).GetHelp();
                Help = ExtractData(help, string.Empty);
            }
            else
            {
                // Reached when the base node is neither layout kind. Here only the error flag is
                // set and State is left unchanged.
                SetErrorState(ErrorState.ErrorLoading, true);
                Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry("Error on LoadData(): UID Layout is null", new List<string>() { nameof(LoadBaseDataAsync) }, TraceEventType.Error));
            }

            return Task.CompletedTask;
        }

        public override void CalculateSize()
        {
            // Without a layout rule the method returns before base.CalculateSize, so no sizing
            // happens at all.
            if (LayoutRule == null)
            {
                return;
            }

            // Raises the span to at least the rule's minimum. For example, a span of 2 with a
            // minimum of 4 becomes 4, while a span of 6 stays 6.
            XSpanCount = XSpanCount < LayoutRule.MinimumNumberOfColumnsVisible
                ? LayoutRule.MinimumNumberOfColumnsVisible
                : XSpanCount;

            base.CalculateSize();
        }

        public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
        {
            // A null result is only logged, and state is left untouched.
            if (subGoneResult == null)
            {
                Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry($"\"{Label}\" - TopLevelMenu receives notify subscription gone but subscription gone result is NULL. There's something wrong here.", new List<string>() { nameof(NotifySubscriptionGone) }, TraceEventType.Error));
                return;
            }

            RendererLogEntry.TopLevelContainerLogEntry newLogEntry =
                new RendererLogEntry.TopLevelContainerLogEntry($"TopLevelMenu receives notify subscription gone.\nLabel: {Label}\nSubscription Id: {subGoneResult.SubscriptionId}", new List<string>() { nameof(NotifySubscriptionGone) }, TraceEventType.Error);
            // Attaches the full status to the log entry so its inner statuses are recorded.
            newLogEntry.ExtendedProperties.Add("SubscriptionGoneStatus", subGoneResult.Status);
            Logger.Log(newLogEntry);

            // Find the inner status that carries an information model status code.
            var subGoneStatus = subGoneResult.Status.InnerStatuses.Any() ? subGoneResult.Status.InnerStatuses.FirstOrDefault(status => status.StatusData is InformationModelStatus) : null;

            // If no inner status carries an information-model code, resultCode is null, the
            // comparison below is false, and processing continues.
            InformationModelStatus? resultCode = (InformationModelStatus?)subGoneStatus?.StatusData;
            // For an invalid subscription id the method stops after logging, without unsubscribing
            // or changing state.
            if (resultCode == InformationModelStatus.SubscriptionIdNotValid)
            {
                return;
            }

            // Publishes this item's subscription id as an unsubscribe event before recording the
            // failure status and raising the ErrorSubscribing flag.
            _eventAggregator.GetEvent<UnsubscribeEvent>().Publish(_subscriptionId);
            Status = subGoneResult.Status;
            State = ItemState.Error;
            SetErrorState(ErrorState.ErrorSubscribing, true);
        }
        #endregion
    }
}
