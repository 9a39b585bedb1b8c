namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// UID CONTAINER 
    /// </summary>
    public interface IUidContainerModel
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns>GetItems value</returns>
        Task<IEnumerable<IUidBase>> GetItems();

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <returns>returns the Uid content</returns>
        Task<IUidContent> GetContent();
    }
}
