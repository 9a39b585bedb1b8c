/*
 * Initializes a container's data and then that of its visible children, recording progress in
 * State under a state lock. InitializeDataAsync claims the work by moving an Opened, non-server
 * container to InitializingStarted, runs the overridable OnInitializeDataAsync, then
 * OnPostInitializeDataAsync. That method starts every visible child's initialization concurrently,
 * awaits them all, and sets State back to Opened, or to InitializingFailed on any exception.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel
    {
        public async Task<Status> InitializeDataAsync()
        {
            bool initializeData = false;
            // The check and the transition share one lock, so only one concurrent caller can claim
            // the initialization.
            lock (this._stateLock)
            {
                if (this.State == ItemState.Opened && this.View != ViewDataSource.Server)
                {
                    this.State = ItemState.InitializingStarted;
                    initializeData = true;
                }
                else if (this.View == ViewDataSource.Server)
                {
                    // A server-backed view skips initialization entirely and goes straight to
                    // Running.
                    this.State = ItemState.Running;
                }
            }

            if (!initializeData)
            {
                // Skipped calls, including repeated ones after the state has moved on, still
                // return the same success status.
                return new Status(null, StatusType.Good, true);
            }

            await this.OnInitializeDataAsync().ConfigureAwait(false);
            Status result = await this.OnPostInitializeDataAsync().ConfigureAwait(false);
            return result;
        }

        protected async Task<Status> OnPostInitializeDataAsync()
        {
            try
            {
                lock (this._stateLock)
                {
                    this.State = ItemState.Initializing;
                }

                List<IItemViewModel> visibleItems;
                lock (this._itemListLock)
                {
                    // The visible children are snapshotted under the list lock, so children are
                    // initialized without holding it.
                    visibleItems = this.ItemList.ToList().Where(i => i.Visible == true).ToList();
                }

                ConcurrentBag<Task> tasks = new ConcurrentBag<Task>();

                // Visible children that do not implement the initialization interface are ignored.
                foreach (IItemViewModelDataInitialization item in visibleItems.OfType<IItemViewModelDataInitialization>().ToList())
                {
                    tasks.Add(item.InitializeDataAsync());
                }

                // If any child task faults, WhenAll rethrows here, so one failed child marks the
                // whole container InitializingFailed.
                await Task.WhenAll(tasks).ConfigureAwait(false);
                lock (this._stateLock)
                {
                    this.State = ItemState.Opened;
                }
            }
            catch (Exception ex)
            {
                lock (this._stateLock)
                {
                    this.State = ItemState.InitializingFailed;
                }

                this.Logger.Log(
                    new RendererLogEntry.ContainerLogEntry(
                        $"{this.GetType().Name}-{this.Label} :",
                        $"An exception occurred while processing the InitializeDataAsync... Exception: \n{ex}",
                        TraceEventType.Error));
                // Only the final flag, false here and true on success, distinguishes this failure
                // from success.
                return new Status(null, StatusType.Good, false);
            }

            return new Status(null, StatusType.Good, true);
        }
    }
}
