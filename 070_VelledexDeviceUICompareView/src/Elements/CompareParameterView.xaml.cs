/*
 * Code-behind for a WPF user control. All of its layout and bindings live in its XAML.
 */
using System.Windows.Controls;

namespace Velledex.DeviceUI.Compare.View.Elements
{
    /// <summary>
    /// CompareParameterView
    /// </summary>
    public partial class CompareParameterView : UserControl
    {
        #region Methods

        /// <summary>
        /// CompareParameterView
        /// </summary>
        public CompareParameterView()
        {
            // Builds the visual tree from the XAML before the control is displayed.
            InitializeComponent();
        }
        #endregion
    }
}
