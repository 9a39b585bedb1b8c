/*
 * Code-behind for the grid view; the constructor only loads its XAML content.
 */
namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Grid {
    /// <summary>
    /// GridView.xaml 的交互逻辑
    /// </summary>
    public partial class GridView {
        public GridView() {
            InitializeComponent();
        }
    }
}
