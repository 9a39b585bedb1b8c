/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.Compare.View.Elements
{
    /// <summary>
    /// CompareItemListView
    /// </summary>
    public partial class CompareItemListView : UserControl
    {
        #region Methods

        /// <summary>
        /// CompareItemListView
        /// </summary>
        public CompareItemListView()
        {
            // Loads the compiled XAML. Without this call the control stays empty.
            InitializeComponent();
        }

        #endregion
    }
}
