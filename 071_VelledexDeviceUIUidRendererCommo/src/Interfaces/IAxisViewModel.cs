using System;
using System.Threading.Tasks;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Graph Axis ViewModel
    /// </summary>
    public interface IAxisViewModel : 
        IDisposable, 
        ISubscribable,
        IItemViewModelDataInitialization
    {
        /// <summary>
        /// Gets or sets the maximum for this axis.
        /// </summary>
        IAttributeViewModel MaximumValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum for this axis.
        /// </summary>
        IAttributeViewModel MinimumValue { get; set; }

        /// <summary>
        /// Gets or sets the viewmax for this axis.
        /// </summary>
        IAttributeViewModel ViewMax { get; set; }

        /// <summary>
        /// Gets or sets the viewmin for this axis.
        /// </summary>
        IAttributeViewModel ViewMin { get; set; }

        /// <summary>
        /// Gets or sets the label for this axis.
        /// </summary>
        IAttributeViewModel Label { get; set; }

        /// <summary>
        /// Gets or sets the help for this axis.
        /// </summary>
        IAttributeViewModel Help { get; set; }

        /// <summary>
        /// Gets or sets the units for this axis.
        /// </summary>
        IAttributeViewModel Units { get; set; }

        /// <summary>
        /// Gets or sets the scaling for this axis.
        /// </summary>
        IAttributeViewModel Scaling { get; set; }

        /// <summary>
        /// Gets or sets the itemid for this axis.
        /// </summary>
        IAttributeViewModel ItemId { get; set; }

        /// <summary>
        /// Gets or sets the tickmarks.
        /// Tickmarks are calculated based on scaling for log axes, otherwise it equals viewrange/numberOfDisplayedValues
        /// </summary>
        double TickMarks { get; set; }

        /// <summary>
        /// Callback for notifying changes to Min and Max.
        /// </summary>
        IMinMaxChangeCallback MinMaxChangeCallback { get; set; }

        /// <summary>
        /// Gets or sets the axis id.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Updates the axis when min and max is updated
        /// </summary>
        /// <returns>a Task</returns>
        Task UpdateViewRangeAsync(double viewMin, double viewMax);

        /// <summary>
        /// Reads the axis limits (minimum and maximum) again.
        /// </summary>
        void UpdateLimitData();
    }
}
