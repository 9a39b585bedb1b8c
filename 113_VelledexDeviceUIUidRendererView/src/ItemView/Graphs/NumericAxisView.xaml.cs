/*
 * Creates a SciChart numeric axis bound to an axis view model, with permanent auto-ranging forced
 * on for the two primary axis ids.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Visuals.Axes;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs
{
    public partial class NumericAxisView
    {
        #region Constructors and Destructors

        public NumericAxisView(IAxisViewModel axisViewModel)
        {
            this.InitializeComponent();
            this.DataContext = axisViewModel;

            // The check runs after InitializeComponent and is exact and case-sensitive: "XPrimary"
            // is switched to AutoRange.Always, and any other id keeps its prior AutoRange.
            if (this.Id.Equals("YPrimary") || this.Id.Equals("XPrimary"))
            {
                this.AutoRange = AutoRange.Always;
            }
        }

        #endregion
    }
}
