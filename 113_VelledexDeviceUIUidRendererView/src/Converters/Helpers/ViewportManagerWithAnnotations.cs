using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using SciChart.Charting.Services;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Converters.Helpers
{
    /// <summary>
    /// Customizes the DefaultViewportManager so that the annotations of an axis are included in its calculated range
    /// when the surface has no renderable series.
    /// </summary>
    public class ViewportManagerWithAnnotations : DefaultViewportManager
    {
        /// <summary>
        /// Holds reference to Current Sci Chart Surface
        /// </summary>
        private ISciChartSurface surface;

        /// <summary>
        /// The semaphore.
        /// </summary>
        private readonly object semaphore = new object();

        /// <summary>
        /// Keeps reference of boolean value
        /// </summary>
        private bool OverrideAxisVisibleRange;

        /// <summary>
        /// Attach Sci Chart to view port manager
        /// </summary>
        /// <param name="scs">ISciChartSurface</param>
        public override void AttachSciChartSurface(ISciChartSurface scs)
        {
            // The surface is stored before the base attach so range callbacks triggered from it
            // can read the annotations.
            this.surface = scs;
            lock (this.semaphore)
            {
                // Overriding starts enabled on every attach, even if it was disabled for a
                // previous surface.
                OverrideAxisVisibleRange = true;
            }
            base.AttachSciChartSurface(scs);
        }

        /// <summary>
        /// Enable method to override Range for Annotations
        /// </summary>
        public void EnableOverrideAxisVisibleRangeForAnnotations()
        {
            lock (semaphore)
            {
                OverrideAxisVisibleRange = true;
            }
        }

        /// <summary>
        /// Dissable method to override Range for Annotations
        /// </summary>
        public void DisableOverrideAxisVisibleRangeForAnnotations()
        {
            lock (semaphore)
            {
                OverrideAxisVisibleRange = false;
            }
        }

        /// <summary>
        /// Method To caliculate New X Range
        /// </summary>
        /// <param name="xAxis">XAxis</param>
        /// <returns>X Range</returns>
        protected override IRange OnCalculateNewXRange(IAxis xAxis)
        {
            var range = base.OnCalculateNewXRange(xAxis);
            return this.OnCalculateRangeImpl(xAxis, range);
        }

        /// <summary>
        /// Method To caliculate New Y Range
        /// </summary>
        /// <param name="yAxis">YAxis</param>
        /// <param name="renderPassInfo">RenderPassInfo</param>
        /// <returns>Y Range</returns>
        protected override IRange OnCalculateNewYRange(IAxis yAxis, RenderPassInfo renderPassInfo)
        {
            var range = base.OnCalculateNewYRange(yAxis, renderPassInfo);
            return this.OnCalculateRangeImpl(yAxis, range);
        }

        /// <summary>
        /// Method To caliculate New Range
        /// </summary>
        /// <param name="axis">Axis</param>
        /// <param name="rangeIn">Range</param>
        /// <returns>Range</returns>
        private IRange OnCalculateRangeImpl(IAxis axis, IRange rangeIn)
        {
            bool lastOverrideAxisVisibleRange;
            // The out flag is true only when at least one annotation belongs to this axis.
            var rangeAnnotations = this.CalculateMaxRange(axis, out lastOverrideAxisVisibleRange);

            lock (this.semaphore)
            {
                // Both conditions must hold; the lock keeps the enable and disable calls from
                // racing this read.
                lastOverrideAxisVisibleRange = lastOverrideAxisVisibleRange && this.OverrideAxisVisibleRange;
            }

            // Annotations only widen the range when there are no series; with series the base
            // range is kept as is.
            if (lastOverrideAxisVisibleRange && this.surface.RenderableSeries.Count == 0)
            {
                rangeIn = rangeIn.Union(rangeAnnotations);
                // Growth is applied after the union so annotations at the edges are not drawn on
                // the axis border.
                rangeIn = rangeIn.GrowBy(axis.GrowBy.Min.ToDouble(), axis.GrowBy.Max.ToDouble());
            }

            return rangeIn;
        }

        /// <summary>
        /// Calculate annotations by max range
        /// </summary>
        /// <param name="axis">IAxis</param>
        /// <param name="lastOverrideAxisVisibleRange">Boolean</param>
        /// <returns>IRange</returns>
        private IRange CalculateMaxRange(IAxis axis, out bool lastOverrideAxisVisibleRange)
        {
            // The range starts at zero to a tiny positive maximum, so zero is always included and
            // the range is never zero width; annotations at 5 and 10 give 0 to 10.
            double newXMin = 0;
            double newXMax = 1e-06;

            lastOverrideAxisVisibleRange = false;

            foreach (var annotation in this.surface.Annotations)
            {
                // Annotations bound to another axis id are skipped, so each axis only grows to fit
                // its own annotations.
                if (axis.IsXAxis && annotation.XAxisId != axis.Id)
                {
                    continue;
                }

                if (!axis.IsXAxis && annotation.YAxisId != axis.Id)
                {
                    continue;
                }

                if (axis.IsXAxis)
                {
                    // Only the X1 or Y1 anchor is used; a second anchor point lying outside the
                    // range is not taken into account.
                    var x1 = annotation.X1.ToDouble();
                    newXMax = System.Math.Max(x1, newXMax);
                    newXMin = System.Math.Min(x1, newXMin);
                }
                else if (!axis.IsXAxis)
                {
                    var y1 = annotation.Y1.ToDouble();
                    newXMax = System.Math.Max(y1, newXMax);
                    newXMin = System.Math.Min(y1, newXMin);
                }

                lastOverrideAxisVisibleRange = true;
            }

            return new DoubleRange(newXMin, newXMax);
        }
    }
}
