using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface <see cref="IGraphViewModel"/>
    /// </summary>
    public interface IGraphViewModel :
        IComplexItemViewModel,
        ISubscribable,
        IItemViewModelDataInitialization,
        IZoomPanNotificationCallback
    {
        /// <summary>
        /// Gets the graph cycle time.
        /// </summary>
        uint CycleTime { get; }

        /// <summary>
        /// Gets or sets the X Axis of the graph.
        /// </summary>
        IAxisViewModel XAxis { get; set; }

        /// <summary>
        /// Gets or sets the collection of Y axis of the graph.
        /// </summary>
        ICollection<IAxisViewModel> YAxes { get; set; }

        /// <summary>
        /// Gets or sets the horizontal axis of the graph.
        /// </summary>
        IAxisViewModel HorizontalAxis { get; set; }

        /// <summary>
        /// Gets the collection of <see cref="WaveformViewModel"/>.
        /// </summary>
        WaveformListViewModel WaveformList { get; }

        /// <summary>
        /// Returns graph content
        /// </summary>
        IUidGraphContent GetLayoutContent();

        /// <summary>
        /// Return true or false to indicate whether the Graph object is/should be receiving Pan or zoom notifications
        /// </summary>
        bool IsPanningOrZoomingEnabled { get; set; }
    }
}
