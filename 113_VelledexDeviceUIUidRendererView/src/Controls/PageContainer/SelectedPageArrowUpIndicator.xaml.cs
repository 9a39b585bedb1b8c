/*
 * Code-behind for an upward triangle indicator whose path points are recomputed from the control's
 * size whenever it changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.Controls.PageContainer
{
    /// <summary>
    /// Interaction logic for SelectedPageArrowUpIndicator.xaml
    /// </summary>
    public partial class SelectedPageArrowUpIndicator : UserControl
    {
        public SelectedPageArrowUpIndicator()
        {
            InitializeComponent();
        }

        private void ArrowUpIndicator_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A zero width or height is skipped, so the figure keeps its previous points.
            if(e.NewSize.Height > 0 && e.NewSize.Width > 0)
            {
                IndicatorPathFigure.StartPoint = new Point(0, e.NewSize.Height);
                // The apex sits at the horizontal centre, lowered by the stroke thickness. For a
                // 20 by 10 control with stroke 1, the points are (0,10), (10,1) and (20,10).
                IndicatorSegment1.Point = new Point(e.NewSize.Width / 2, MainPath.StrokeThickness);
                IndicatorSegment2.Point = new Point(e.NewSize.Width, e.NewSize.Height);
            }
        }
    }
}
