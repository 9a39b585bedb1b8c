using Velledex.CCS.Common.Status;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// To Expose contract for Content Layout
    /// </summary>
    public interface IContentLayoutResult
    {
        /// <summary>
        /// Status of the content layout, say layout width is greater than containers width etc.
        /// </summary>
        Status Status { get; }

        /// <summary>
        /// List of ItemViewModels
        /// </summary>
        ICollection<IItemViewModel> ItemList { get; }
    }
}
