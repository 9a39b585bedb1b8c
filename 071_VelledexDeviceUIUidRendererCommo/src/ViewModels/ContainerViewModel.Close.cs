using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;


namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Abstract ContainerViewModel
    /// </summary>
    public abstract partial class ContainerViewModel : ItemViewModel,
        IContainerViewModel
    {
        /// <summary>
        /// Update Renderer Behavior
        /// </summary>
        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            RendererBehavior = rendererBehavior;
        }

        /// <summary>
        /// This is a virtual method that needs to be overridden by classes which require to take part in cleanup on PopOut/Close
        /// </summary>
        public virtual void Close()
        {
            if (ItemList != null)
            {
                // Iterate over a copy so that closing a child can change ItemList without breaking
                // this loop.
                foreach (var item in ItemList.ToList())
                {
                    // An item can be both complex and a container; it then starts its exit actions
                    // and is also closed.
                    if (item is IComplexItemViewModel complexChild)
                    {
                        complexChild.InvokeExitActionsAsync();
                    }

                    //Close all containers
                    if (item is IContainerViewModel child) child.Close();
                }
            }
        }

        private void DisposeUi(DoWorkEventArgs obj)
        {
            DisposeContentProcessor();
        }

        private async Task LoadContainerDataAsync()
        {
            await LoadDataAsync();
        }

        private async Task ExecuteAsync()
        {
            await LoadDataAsync();
        }

        private async Task ReleaseContainerAsync()
        {
            // Each step is awaited before the next, so unsubscribing finishes before UI items and
            // children are released.
            await UnsubscribeAsync();

            await ReleaseUiItemsAsync();

            // Nulling after dispose makes a second release skip the layout model.
            if (ContainerLayoutHeirarchy != null)
            {
                ContainerLayoutHeirarchy.Dispose();
                ContainerLayoutHeirarchy = null;
            }

            if (ItemList != null)
            {
                var index = 0;
                // Each pass takes the first item not yet tried, since removing it shifts the rest down
                // to that index.
                while (ItemList.Count > index)
                {
                    var item = ItemList[index];
                    // Dispose sits in finally, so the item is disposed even when removing it
                    // throws.
                    try
                    {
                        try
                        {
                            ItemList.Remove(item);
                        }
                        catch (Exception)
                        {
                            // Skipped only while it stays in place: a handler may throw after the removal.
                            if (ItemList.Count > index && ItemList[index] == item)
                            {
                                index++;
                            }
                        }
                    }
                    finally
                    {
                        item?.Dispose();
                    }
                }
            }

            if (ItemList != null)
            {
                ItemList.Clear();
            }
        }
    }
}
