/*
 * Loads the container's layout data on a background task and runs exit actions on its child items.
 * The layout path picks its loader by checking which layout content type UidNode implements. Exit
 * actions are awaited one item at a time, in list order.
 */
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels {
    using Velledex.CCS.Async;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceUI.UidRenderer.Common.Actions;
    using Velledex.DeviceUI.UidRenderer.Common.Data;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;
    using System;
    using System.Linq;

    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel, IItemViewModel, IDisposable, IContainSubWindowCallback, IParameterChangeNotification, IItemViewModelDataInitialization, ISubscribable, IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem, IUipLaunchCallback, IEquatable<ContainerViewModel>, IParameterValueChangeNotificationCallback, IItemBehavior {
        /// <summary>
        /// A null UidNode is logged and ends in the ErrorRetrievingData state. A node matching
        /// neither layout type loads nothing and leaves State unchanged.
        /// </summary>
        public override async Task LoadLayoutAsync() {
            if (this.UidNode == null) {
                this.Logger.Log(new LogEntry("Error on LoadData(): UID Layout is null"));
                this.State = ItemState.ErrorRetrievingData;
                return;
            }

            var layout = this.UidNode as IUidLayout<IUidLayoutContent>;
            if (layout != null) {
                await Task.Factory.StartNew(() => this.LoadData(layout));
            }

            // This is checked separately rather than as an else, so a node implementing both
            // layout types loads twice, content first.
            var editDisplayLayout = this.UidNode as IUidLayout<IUidEditDisplayContent>;
            if (editDisplayLayout != null) {
                await Task.Factory.StartNew(() => this.LoadData(editDisplayLayout));
            }
        }

        protected async Task InvokeContainerViewModelExitActions() {
            // The loop walks a copy, so ItemList may change while exit actions are awaited.
            foreach (var item in this.ItemList.ToList()) {
                var config = item as IComplexItemViewModel;
                if (config != null) {
                    await config.InvokeExitActionsAsync();
                }
                // An item implementing both interfaces gets both calls, complex item first.
                var container = item as IContainerViewModel;
                if (container != null) {
                    await container.InvokeExitActions();
                }
            }
        }
    }
}
