/*
 * Initializes a container's children and rebuilds its layout hierarchy, and also removes the
 * container's own subscription and those of its children. InitializeDataAsync starts every child's
 * initialization at once and waits for all of them. It then has the layout manager build a new
 * hierarchy from the layout items and disposes of the old one. UnsubscribeAsync first unsubscribes
 * the container's own node, publishing an event on success or logging on failure. It then
 * unsubscribes each subscribable child concurrently, and each of the two stages catches and logs
 * its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using SciChart.Charting.ViewportManagers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Events;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Resources.Converters;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System.Diagnostics;
using Velledex.DeviceUI.UidRenderer.Common.UipConfiguration;
using Velledex.DeviceUI.UidRenderer.Interfaces.Converters;
using Velledex.CCS.Common.Actions.ActionResults;
using Velledex.DeviceUI.UidRenderer.Common.ParameterChange;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Data.ModelData.Interfaces;
using Velledex.CCS.Common.Data.ModelData.Items.Tables;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceUI.UidRenderer.Interfaces.ChartView.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces.CreateItem;
using Velledex.CCS.Common.Actions.Interfaces;
using Velledex.CCS.Common.Data.ModelData;
using static Velledex.DeviceUI.UidRenderer.Interfaces.CreateItem.HeadingFormattingRequest;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Base view model representation for all Container items.
    /// </summary>
    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel
    {
        #region Initialization

        public override async Task InitializeDataAsync()
        {
            // With no children or no layout manager, nothing is initialized and the layout is left
            // as it is.
            if (this.ItemList == null || LayoutManager == null)
                return;

            List<Task> asyncTasks = new List<Task>();
            // ToList iterates over a copy of the list, and every child task is started before any
            // is awaited, so the children initialize concurrently.
            this.ItemList?.ToList().ForEach(item => { asyncTasks.Add(item.InitializeDataAsync()); });
            // This waits asynchronously until every child has finished, so the layout below
            // is only rebuilt after all children are initialized. If any child fails, the failure
            // surfaces here as that child's exception.
            await Task.WhenAll(asyncTasks);

            // The layout is rebuilt only when a hierarchy already exists, so a container whose
            // hierarchy is null keeps null.
            if (this.ContainerLayoutHeirarchy != null)
            {
                ILayoutHeirarchyItem previousLayoutHeirarchy = this.ContainerLayoutHeirarchy;
                ILayoutHeirarchyItem layoutHeirarchy;
                // Only children implementing ILayoutItem take part in the layout, and any others
                // are ignored.
                layoutHeirarchy = await LayoutManager?.ProcessItemsAsync(this.ItemList.OfType<ILayoutItem>().ToList());
                this.ContainerLayoutHeirarchy = layoutHeirarchy;
                // The old hierarchy is disposed only after the new one is assigned, so if
                // ProcessItemsAsync throws, the old hierarchy stays in place and is not disposed.
                previousLayoutHeirarchy.Dispose();
            }
        }
        #endregion

        #region Functions
        public override async Task<Status> UnsubscribeAsync()
        {
            try
            {
                // The container's own unsubscribe runs only when its node implements IUidLayout
                // and a subscription id is set.
                if (this.UidNode is IUidLayout subscribable &&
                    this.SubscriptionId != null)
                {
                    StatusResult unsubStatus = subscribable.Unsubscribe(this.SubscriptionId);
                    // A null result is handled the same way as a status that reports no success.
                    if (unsubStatus == null || !unsubStatus.Status.IsSuccessful)
                    {
                        ContainerLogEntry logEntry = new ContainerLogEntry(
                            $"ContainerViewModel, {subscribable.GetType().Name}-{this.Label} :",
                            $"Unsubscribe failed.  SubscriptionId: {this.SubscriptionId} \n",
                            TraceEventType.Error);
                        Logger.Log(logEntry);
                    }
                    else
                    {
                        // The event carrying the id is published only after a successful
                        // unsubscribe.
                        this.EventAggregator.GetEvent<UnsubscribeEvent>().Publish(this.SubscriptionId);
                    }
                }                
            }
            catch (Exception e)
            {
                ContainerLogEntry logEntry = new ContainerLogEntry(
                    $"ContainerViewModel-{this.Label} :",
                    $"An exception occurred while unsubscribing to content... Exception: \n{e}",
                    TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);
            }

            // This is a separate try block, so the children are still unsubscribed even when the
            // container's own unsubscribe threw.
            try
            {
                if (this.ItemList != null)
                {
                    List<Task> unsubItemTasks = new List<Task>();
                    foreach (var item in this.ItemList.ToList())
                    {
                        // Children that do not implement ISubscribable are skipped.
                        if (!(item is ISubscribable subscribableItem))
                            continue;

                        unsubItemTasks.Add(subscribableItem.UnsubscribeAsync());
                    }

                    // Awaiting WhenAll rethrows the first child failure, which the catch below
                    // logs, and code after this await may run off the original context.
                    await Task.WhenAll(unsubItemTasks).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                ContainerLogEntry logEntry = new ContainerLogEntry(
                    $"ContainerViewModel-{this.Label} :",
                    $"An exception occurred while unsubscibring to Items... Exception: \n{e}",
                    TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);
            }

            // This same status is returned whether or not either stage logged an error.
            return new Status(null);
        }
        #endregion
    }
}
