using System;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts
{
    /// <summary>Class representing TickMarksViewModelFactory.</summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Common.Interfaces.ITickMarksViewModelFactory" />
    public class TickMarksViewModelFactory : ITickMarksViewModelFactory
    {
        /// <summary>
        /// Supplies the major tick count, which may differ from any fixed default.
        /// </summary>
        private readonly ITickMarksCountOverrideService tickMarksCountOverrideService;

        /// <summary>Initializes a new instance of the <see cref="TickMarksViewModelFactory" /> class.</summary>
        /// <param name="tickMarksCountOverrideService">The tick marks count override service.</param>
        /// <exception cref="ArgumentNullException">tickMarksCountOverrideService is null.</exception>
        public TickMarksViewModelFactory(ITickMarksCountOverrideService tickMarksCountOverrideService)
        {
            // Rejecting null here keeps Create from failing later at chart creation.
            if (tickMarksCountOverrideService == null)
            {
                throw new ArgumentNullException(nameof(tickMarksCountOverrideService));
            }

            this.tickMarksCountOverrideService = tickMarksCountOverrideService;
        }

        /// <summary>Creates the TickMarksViewModel.</summary>
        /// <returns>returns a TickMarksViewModel</returns>
        public ITickMarksViewModel Create()
        {
            // The major count is read from the override service on every call, so a change there
            // affects only charts created afterwards. The other two arguments are the same for
            // every chart.
            return new TickMarksViewModel(tickMarksCountOverrideService.GetMajorTickMarksCount(), 2, 5);
        }
    }
}
