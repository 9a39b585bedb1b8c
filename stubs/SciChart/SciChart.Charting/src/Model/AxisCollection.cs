// Stand-in for SciChart.Charting.Model's axis collection (SciChart is not served here).
using System.Collections.ObjectModel;
using SciChart.Charting.Visuals.Axes;

namespace SciChart.Charting.Model
{
    /// <summary>The axes of a surface.</summary>
    public class AxisCollection : ObservableCollection<IAxis>
    {
        public IAxis Default => Count > 0 ? this[0] : null;

        /// <summary>The axis with the id, or null.</summary>
        public IAxis GetAxisById(string axisId)
        {
            foreach (var axis in this)
            {
                if (axis.Id == axisId)
                {
                    return axis;
                }
            }

            return null;
        }
    }
}
