/*
 * Creates a SciChart logarithmic axis bound to an axis view model, and turns on permanent
 * auto-ranging when the axis is one of the two primary axes.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Visuals.Axes;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class LogarithmicNumericAxisView
    {
        #region Constructors and Destructors

        public LogarithmicNumericAxisView(IAxisViewModel axisViewModel)
        {
            this.InitializeComponent();
            this.DataContext = axisViewModel;

            // Id is read only after the markup has loaded, with an exact, case-sensitive match:
            // "YPrimary" gets AutoRange.Always, while "yprimary" or any other id keeps its
            // existing setting.
            if (this.Id.Equals("YPrimary") || this.Id.Equals("XPrimary"))
            {
                this.AutoRange = AutoRange.Always;
            }
        }

        #endregion
    }
}
