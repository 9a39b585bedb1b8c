using Velledex.CCS.Client.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// To expose the generic methods excepted to be implemented by all containers.
    /// </summary>
    public interface IContainerViewModel : IItemViewModel, IContainSubWindowCallback, IParameterChangeNotification
    {
        /// <summary>
        /// List of ItemViewModels contained in this group.
        /// These include; Parameters, ActionUis, ContainerViews, ComplexItemViewModels
        /// </summary>
        ItemCollection<IItemViewModel> ItemList { get; }

        /// <summary>
        /// Label for the IContainerViewModels.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Hover Text string for the IContainerViewModels
        /// </summary>
        string Help { get; }

        /// <summary>
        /// Method to get the list of all the childs of a container.
        /// Invokes and fills the ItemCollection list thereby holding all the child nodes of a container.
        /// Implementation is basically Util's IRendererUtil.GetItemsFromNode which involves abstract factory for factory Creation and then invokes respective containers Get Items.
        /// </summary>
        /// <returns> The result of the get async items </returns>
        Task<GetItemsResult> GetItemsAsync();
                
        /// <summary>
        /// Method process layout
        /// </summary>
        /// <param name="itemCollection">
        /// </param>
        /// <returns>
        /// processlayout async
        /// </returns>
        Task<ProcessLayoutResult> ProcessLayoutAsync(ICollection<IItemViewModel> itemCollection);

        /// <summary>
        /// Method to release the items managed within ui.
        /// </summary>
        /// <returns></returns>
        Task ReleaseUiItemsAsync();

        /// <summary>
        /// LayoutManager property
        /// </summary>
        ILayoutManager<ILayoutItem> LayoutManager { get; set; }

        /// <summary>
        /// These two methods read and replace the container's displayed content.
        /// </summary>
        IUidContent GetUidContent();
        /// <summary>
        /// This updates content asynchronously. Callers should await it before reading
        /// GetUidContent.
        /// </summary>
        Task UpdateContentAsync(IUidContent uidContent);

        /// <summary>
        /// Instruct a container to close. Should also close all its child subwindows
        /// and close self.
        /// </summary>
        void Close();

        /// <summary>
        /// Perform an exit while managing edit state
        /// </summary>
        /// <returns></returns>
        Task<bool> CanClose();

        /// <summary>
        /// Invokes the exit actions of the container
        /// </summary>
        /// <returns></returns>
        Task InvokeExitActions();

        /// <summary>
        /// Replaces ItemList with the given items.
        /// </summary>
        void UpdateItemList(ICollection<IItemViewModel> newItemCollection);

        /// <summary>
        /// updates the content proceesor with a new processor to support multiple processor strategies
        /// </summary>
        /// <param name="newContentProcessor"></param>
        void UpdateContentProcessor(ILayoutContentProcessor newContentProcessor);
    }    
}
