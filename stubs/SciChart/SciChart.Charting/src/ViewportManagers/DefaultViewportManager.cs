// Stand-in for SciChart.Charting.ViewportManagers (SciChart is not served here): the viewport
// manager decides the visible ranges of a surface's axes when they auto-range.
using SciChart.Charting.Services;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace SciChart.Charting.ViewportManagers
{
    /// <summary>Decides the axes' visible ranges of the surface it is attached to.</summary>
    public interface IViewportManager
    {
        void AttachSciChartSurface(ISciChartSurface scs);
        void DetachSciChartSurface();
    }

    /// <summary>
    /// Keeps each axis at the range it is given: the X range from the axis's data extent (its
    /// VisibleRange when it has none), the Y range likewise.
    /// </summary>
    public class DefaultViewportManager : IViewportManager
    {
        protected ISciChartSurface SciChartSurface { get; private set; }

        public virtual void AttachSciChartSurface(ISciChartSurface scs)
        {
            SciChartSurface = scs;
        }

        public virtual void DetachSciChartSurface()
        {
            SciChartSurface = null;
        }

        /// <summary>The range to show on an X axis that auto-ranges.</summary>
        protected virtual IRange OnCalculateNewXRange(IAxis xAxis)
        {
            return xAxis?.GetMaximumRange() ?? xAxis?.VisibleRange;
        }

        /// <summary>The range to show on a Y axis that auto-ranges.</summary>
        protected virtual IRange OnCalculateNewYRange(IAxis yAxis, RenderPassInfo renderPassInfo)
        {
            return yAxis?.GetMaximumRange() ?? yAxis?.VisibleRange;
        }

        /// <summary>Applies the calculated ranges to the axes of the attached surface that auto-range.</summary>
        public void UpdateAxes()
        {
            if (SciChartSurface == null)
            {
                return;
            }

            if (SciChartSurface.XAxis != null && SciChartSurface.XAxis.AutoRange != AutoRange.Never)
            {
                var range = OnCalculateNewXRange(SciChartSurface.XAxis);
                if (range != null)
                {
                    SciChartSurface.XAxis.VisibleRange = range;
                }
            }

            foreach (var yAxis in SciChartSurface.YAxes)
            {
                if (yAxis.AutoRange == AutoRange.Never)
                {
                    continue;
                }

                var range = OnCalculateNewYRange(yAxis, new RenderPassInfo());
                if (range != null)
                {
                    yAxis.VisibleRange = range;
                }
            }
        }
    }
}
